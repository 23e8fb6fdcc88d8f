/*
 * Finds the ScrollRect on this object at Start and hands it to the assigned AutoDropDownScroll.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScrollDownAssign : MonoBehaviour {
    public ScrollRect sr;

    public AutoDropDownScroll assign;

    void Start() {
        sr = gameObject.GetComponent<ScrollRect>();
        assign.sr = sr;
    }
}
