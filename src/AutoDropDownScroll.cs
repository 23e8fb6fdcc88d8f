using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Scrolls a ScrollRect so the gamepad-selected item stays visible, only while the navigation axis
/// for the enabled direction is held.
/// </summary>
public class AutoDropDownScroll : MonoBehaviour {
    public float SCROLL_MARGIN = 0.15f * 4;

    public RectTransform content;

    public ScrollRect sr;

    public void Awake() {
        sr = gameObject.GetComponent<ScrollRect>();
    }

    public void Update() {
        if(sr == null) {
            return;
        }

        EventSystem es = EventSystem.current;

        if(es == null || es.currentSelectedGameObject == null) {
            return;
        }

        if(sr.vertical && Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.Y_AXIS]) == 0) {
            return;
        }

        if(sr.horizontal && Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS]) == 0) {
            return;
        }

        // CALCULAMOS LA POSICION Y TAMAÑO DE LOS ELEMENTOS

        float contentHeight = sr.content.rect.height;
        float viewH = sr.viewport.rect.height;
        float selectedPos = es.currentSelectedGameObject.transform.localPosition.y;

        // POSICIÓN DEL PRINCIPIO Y FINAL DEL ELEMENTO EN PIXELS
        float selectedTop = selectedPos + es.currentSelectedGameObject.GetComponent<RectTransform>().rect.height / 2f;
        float selectedBottom = selectedPos - es.currentSelectedGameObject.GetComponent<RectTransform>().rect.height / 2f;

        // POSICION DEL TAMAÑO DEL ELEMENTO EN PIXELS
        float scrollviewPosTop = (contentHeight - viewH) * sr.normalizedPosition.y - contentHeight;
        float scrollviewPosBottom = scrollviewPosTop + viewH;

        // MARGENES EN UNIDADES NORMALIZADAS
        float marginTop = 1 - es.currentSelectedGameObject.GetComponent<RectTransform>().rect.height / content.rect.height;
        float goTo = 0;

        // MIRAMOS SI EL ELEMENTO SE SALE POR ARRIBA O POR ABAJO Y MOVEMOS ANTES

        if(selectedTop > scrollviewPosBottom) {
            goTo = selectedTop - viewH + es.currentSelectedGameObject.GetComponent<RectTransform>().rect.height * marginTop;
        }
        else if(selectedBottom < scrollviewPosTop) {
            goTo = selectedBottom - es.currentSelectedGameObject.GetComponent<RectTransform>().rect.height * marginTop;
        }
        else {
            return;
        }

        // convertimos la posición en pixels a una unidad normalizada de 0 a 1 donde 0 es el final menos la altura de la vista
        float par = (goTo + contentHeight) / (contentHeight - viewH);
        // Horizontal position is always reset to 0.
        sr.normalizedPosition = new Vector2(0, Mathf.Clamp01(par));
    }
}
