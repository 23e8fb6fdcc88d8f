/*
 * Drives a popup button group. Each press toggles the animator's "Shown" bool and raises onOpen or
 * onClose at once. It also arranges for OnOpen or OnClose to run when the "Showing" or "Hidding"
 * state finishes. While the group is open, Update closes it through ForceExit in two cases. The
 * first is when the pointer is not over the button and no listed item is hovered or selected,
 * unless ignoreItems is set. The second is when CloseWhenGroupParentIsSelected is set and
 * selection moves back onto the group button. Only one pending animation wait is kept in onOpened,
 * and it is stopped before being replaced and when the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Button))]
public class ButtonGroup : MonoBehaviour,
IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Button button;

    public List<OnPointEnterAndExit> Pointers;

    /// <summary>
    /// pressed is the requested state. opened turns true only after the showing animation reports
    /// finished.
    /// </summary>
    private bool pressed = false;
    public delegate void ButtonGroupDelegate(ButtonGroup group);
    public event ButtonGroupDelegate onClose;
    public event ButtonGroupDelegate onOpen;
    public Animator animator;

    /// <summary>
    /// True while the pointer is over this button; it changes only while the button is
    /// interactable.
    /// </summary>
    private bool enter;

    public bool ignoreItems;

    public bool CloseWhenGroupParentIsSelected;
    public GameObject SelectedButtonOnOpen;
    public bool opened;
    ManagedCoroutine onOpened;

    public GameObject lastSelection;
    // Use this for initialization
    public void Awake()
    {
        button = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (button.interactable)
        {
            Press();
        }
    }

    void OnDestroy()
    {
        if (onOpened != null)
        {
            onOpened.Stop();
            onOpened = null;
        }
    }

    public void OnOpen(Animator animator, UnityEngine.Object obj)
    {
        if (SelectedButtonOnOpen != null && UnityEngine.EventSystems.EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(SelectedButtonOnOpen);
        }
        opened = true;
    }

    public void OnClose(Animator animator, UnityEngine.Object obj)
    {
        opened = false;
    }

    public void Press()
    {
        pressed = !pressed;

        animator.SetBool("Shown", pressed);

        if (pressed)
        {
            if (onOpened != null)
            {
                onOpened.Stop();
            }
            // The previous wait is stopped first, so at most one open or close callback is tracked
            // at a time.
            onOpened = animator.CallMeWhenFinishStateWaiting(this, 0, "Showing", OnOpen);
        }
        else
        {
            if (onOpened != null)
            {
                onOpened.Stop();

            }

            onOpened = animator.CallMeWhenFinishStateWaiting(this, 0, "Hidding", OnClose);
        }

        // onOpen fires on the press that opens the menu; onClose on the press that closes it.
        if (pressed) { if (onOpen != null) onOpen(this); }
        else if (onClose != null) onClose(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (button.interactable)
        {
            enter = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (button.interactable)
        {
            enter = false;
        }
    }

    /// <summary>
    /// ForceExit closes whatever the current state is, and it raises onClose even if the group was
    /// already closed.
    /// </summary>
    public void ForceExit()
    {
        if (onOpened != null)
        {
            onOpened.Stop();
        }

        onOpened = animator.CallMeWhenFinishStateWaiting(this, 0, "Hidding", OnClose);
        pressed = false;
        animator.SetBool("Shown", pressed);

        if (onClose != null) onClose(this);
    }

    /// <summary>
    /// Returns true if any non-null item is the current selection or reports the pointer inside it.
    /// An empty list returns false.
    /// </summary>
    bool InsideSomeOne()
    {
        foreach (OnPointEnterAndExit i in Pointers)
        {
            if (EventSystem.current != null && i != null &&
                EventSystem.current.currentSelectedGameObject == i.gameObject)
            {
                return true;
            }

            if (i != null && i.enter)
            {
                return true;
            }
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (pressed && InsideSomeOne() == false && enter == false)
        {
            if (ignoreItems == false)
            {
                ForceExit();
            }
        }

        if (pressed &&
            EventSystem.current != null && EventSystem.current != null)
        {
            // This fires when selection has just moved from another object onto the group button
            // itself, and only after the open animation has finished.
            if (lastSelection != null &&
                lastSelection != EventSystem.current.currentSelectedGameObject
                && opened && CloseWhenGroupParentIsSelected &&
                EventSystem.current != null &&
                EventSystem.current.currentSelectedGameObject == this.gameObject)
            {
                ForceExit();
            }

            // The previous selection is tracked only while the group is pressed.
            lastSelection = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        }
    }
}
