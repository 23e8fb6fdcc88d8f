/*
 * Shows and hides a group of animated UI widgets together by setting each Animator's Selected
 * bool, and reports when every widget has reached its Selected or UnSelected state. Show stops the
 * pending wait of the other direction, and starts a wait coroutine for the requested direction
 * only when OnShown or OnHidden has listeners. IsShown, IsHidden and ForceState read or drive the
 * same animators directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIController : MonoBehaviour
{
    public delegate void UICallback(UIController controller);
    public event UICallback OnShown;
    public event UICallback OnHidden;
    public List<Animator> UIAnimators;
    public bool currentState;
    ManagedCoroutine ShowM;
    ManagedCoroutine HideM;
    /// <summary>
    /// The last value passed to Show.
    /// </summary>
    public bool Showing = false;
    public void Awake()
    {
        ShowM = new ManagedCoroutine(ShowCoroutine());
        HideM = new ManagedCoroutine(HideCoroutine());

        // Every widget starts unselected.
        Show(false);
    }
    IEnumerator ShowCoroutine()
    {
        bool allFinished = false;
        while (!allFinished)
        {
            allFinished = true;
            foreach (Animator widget in UIAnimators)
            {
                // Inactive widgets are not waited for, since Unity does not advance animators on
                // inactive objects.
                if (!widget.GetCurrentAnimatorStateInfo(0).IsName("Selected") && widget.gameObject.activeInHierarchy)
                {
                    allFinished = false;
                }
            }
            // Rechecks once per frame until every active widget reports Selected, then raises
            // OnShown.
            yield return new WaitForEndOfFrame();
        }
        if (OnShown != null)
        {
            OnShown(this);
        }
    }

    public bool IsShown()
    {
        // Null animators are skipped and an empty list counts as shown; inactive widgets still
        // count.
        bool allFinished = true;
        foreach (Animator widget in UIAnimators)
        {
            if (widget != null)
            {
                if (!widget.GetCurrentAnimatorStateInfo(0).IsName("Selected"))
                {
                    allFinished = false;
                    break;
                }
            }
        }
        return allFinished;
    }

    public bool IsHidden()
    {
        bool allFinished = true;
        foreach (Animator widget in UIAnimators)
        {
            if (widget != null)
            {
                if (!widget.GetCurrentAnimatorStateInfo(0).IsName("UnSelected"))
                {
                    allFinished = false;
                    break;
                }
            }
        }
        return allFinished;
    }
    IEnumerator HideCoroutine()
    {
        bool allFinished = false;
        while (!allFinished)
        {
            allFinished = true;
            foreach (Animator widget in UIAnimators)
            {
                if (widget != null)
                {
                    // Unlike ShowCoroutine, inactive widgets are also waited for here.
                    if (!widget.GetCurrentAnimatorStateInfo(0).IsName("UnSelected"))
                    {
                        allFinished = false;
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
        if (OnHidden != null)
        {
            OnHidden(this);
        }
    }

    public void RemoveController(string id)
    {
        Animator currentAnim = null;
        foreach (Animator widget in UIAnimators)
        {
            // If several widgets share the name, the last one matched is the one removed.
            if (widget.name == id)
            {
                currentAnim = widget;
            }
        }

        if (currentAnim != null)
        {
            UIAnimators.Remove(currentAnim);
            UIAnimators.TrimExcess();
        }
    }

    public void Show(bool yes)
    {
        Showing = yes;
        foreach (Animator widget in UIAnimators)
        {
            if (widget != null)
            {
                widget.SetBool("Selected", yes);
            }
        }
        // First the other direction's wait is stopped and replaced with a fresh coroutine that has
        // not been started.
        if (yes)
        {
            if (HideM != null) HideM.Stop();
            HideM = new ManagedCoroutine(HideCoroutine());
        }
        else
        {
            if (ShowM != null) ShowM.Stop();
            ShowM = new ManagedCoroutine(ShowCoroutine());
        }

        // The wait for the requested direction is restarted only when its event has listeners, so
        // with no listeners no coroutine runs.
        if (yes && OnShown != null)
        {
            if (ShowM != null) ShowM.Stop();
            ShowM = new ManagedCoroutine(ShowCoroutine());
            StartCoroutine(ShowM.Start());
        }
        else if (!yes && OnHidden != null)
        {
            if (HideM != null) HideM.Stop();
            HideM = new ManagedCoroutine(HideCoroutine());
            StartCoroutine(HideM.Start());
        }
    }

    /// <summary>
    /// Jumps every non-null widget straight to the named state on the given layer, without changing
    /// the Selected bool.
    /// </summary>
    public void ForceState(string state, int layer = 0)
    {
        foreach (Animator widget in UIAnimators)
        {
            if (widget != null)
            {
                widget.Play(state, layer);
            }
        }
    }
}
