/*
 * Relays UI interactions on this object as events: selection raises OnHighLightedEvt, pointer
 * entry raises OnEnterEvt and a button click raises OnPressedEvt, each passing this component and
 * its game object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnHighLighted : MonoBehaviour, IPointerEnterHandler, ISelectHandler, IPointerDownHandler {

    public delegate void OnHighLightedCallback(OnHighLighted mgr, GameObject button);
    public Button button;

    public event OnHighLightedCallback OnHighLightedEvt;
    public event OnHighLightedCallback OnPressedEvt;
    public event OnHighLightedCallback OnEnterEvt;
    // Use this for initialization
    void Awake () {
        button = GetComponent<Button>();
        // Presses are reported only through the Button's onClick, so OnPressedEvt never fires when
        // no Button sits on this object.
        if (button != null)
        {
            button.onClick.AddListener(() =>
            {
                OnPress(button);
            });
        }
    }

    void OnPress(Button button)
    {
        if (OnPressedEvt != null)
        {
            OnPressedEvt(this, gameObject);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnEnterEvt != null)
        {
            OnEnterEvt(this, gameObject);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (OnHighLightedEvt != null)
        {
            OnHighLightedEvt(this, gameObject);
        }
    }
}
