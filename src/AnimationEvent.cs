/*
 * Forwards an animation event to the overridable OnEvent hook, which does nothing by default.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour {

	public void CallEvent()
    {
        OnEvent();
    }

    public virtual void OnEvent()
    {
    }
}
