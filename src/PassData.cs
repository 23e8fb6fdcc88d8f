/*
 * Serializable pass entry: an index and an nTime value with an animation name, whose
 * Animator.StringToHash hash is cached in AnimationId.
 */
using UnityEngine;

[System.Serializable]
public class PassData {
    public int index;
    public string AnimationName;
    public int AnimationId;
    public float nTime;   

    public PassData(int index, string AnimationName, float nTime) {
        this.index = index;
        this.AnimationName = AnimationName;
        AnimationId = Animator.StringToHash(AnimationName);
        this.nTime = nTime;
    }
}
