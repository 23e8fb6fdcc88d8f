/*
 * Serializable super shot configuration: animator Id, animation name with its cached
 * Animator.StringToHash hash, LaunchBallTime, TimeToStartBulletTime and an optional
 * SuperShootToTarget callback that defaults to null.
 */
using UnityEngine;

[System.Serializable]
public class SuperShootData {
    public int Id;
    public string AnimationName;
    public int AnimationId;
    public float LaunchBallTime;
    public float TimeToStartBulletTime;
    public SuperShootToTarget.SuperShootToTargetCallback OnSuperShoot;

    public SuperShootData(int Id, string AnimationName, float LaunchBallTime, float timeToStartBulletTime, SuperShootToTarget.SuperShootToTargetCallback ss = null) {
        this.Id = Id;
        this.AnimationName = AnimationName;
        AnimationId = Animator.StringToHash(AnimationName);
        this.LaunchBallTime = LaunchBallTime;
        TimeToStartBulletTime = timeToStartBulletTime;
        OnSuperShoot = ss;

    }
}
