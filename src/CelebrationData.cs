/*
 * Serializable celebration entry: animator Id and animation name, pre-hashed into AnimationId with
 * Animator.StringToHash.
 */
using UnityEngine;

[System.Serializable]
public class CelebrationData {
    public int Id;
    public string AnimationName;
    public int AnimationId;

    public CelebrationData(int Id, string AnimationName) {
        this.Id = Id;
        this.AnimationName = AnimationName;
        AnimationId = Animator.StringToHash(AnimationName);
    }
}
