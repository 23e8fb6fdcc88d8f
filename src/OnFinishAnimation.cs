/*
 * Loads the "Intro" scene when the animation event fires, after the base handler runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnFinishAnimation : AnimationEvent {

    public AssetBundleLoaderMgr mgr;

    public override void OnEvent()
    {
        base.OnEvent();
        SceneManager.LoadScene("Intro");
    }
}
