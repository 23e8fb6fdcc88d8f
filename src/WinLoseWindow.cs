/*
 * Shows a win or lose result window. Show picks the victory or defeat animator controller, hooks
 * its state callbacks and fills texts, colour and audio, then sets the show flag after the given
 * delay. Once shown, the earned stars fly in one by one. Hide lowers the flag and, on every second
 * call, shows an ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class WinLoseWindow : SystemWindow {
    public Image colorBand;
    public Text winloseText;
    public Text ExplainText;
    public List<GameObject> winGO;
    public List<GameObject> loseGO;

    public LocalizationMgr mgr;

    public Transform toAnimate;
    public RuntimeAnimatorController animatorOnVictory;
    public RuntimeAnimatorController animatorOnDefeat;
    public List<GameObject> stars;

    public AudioClip Won;
    public AudioClip Lost;
    public AudioSource WinLoseAudio;
    /// <summary>
    /// Static, so every window instance shares the count. The first Hide makes it 1; the second
    /// makes it 2, shows an ad and resets it to 0.
    /// </summary>
    static int hideCount = 0;
    
    protected override void Awake()
    {
        base.Awake();
        
        mgr = FindObjectOfType<LocalizationMgr>();
        animator = GetComponent<Animator>();
    }

    public void Show(bool win, string Explaintxt, float waitingTime=1f)
    {
        animator.runtimeAnimatorController = (win) ? animatorOnVictory : animatorOnDefeat;
        // The behaviour is looked up again after the controller changes, and the four state
        // callbacks are registered on the new one; stars stay hidden until StarsAnimation shows
        // them.
        bh = animator.GetBehaviour<BehaviourCallbacks>();


        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].gameObject.SetActive(false);
        }
        if (bh != null)
        {
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHidden);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnEnter"), OnEnter);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnIddle"), OnIddle);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnExit"), OnStartToHide);
        }
        for (int i = 0; i < winGO.Count; i++)
        {
            winGO[i].SetActive(win);
        }
        for (int i = 0; i < loseGO.Count; i++)
        {
            loseGO[i].SetActive(!win);
        }
        colorBand.color = (win) ? Color.blue : Color.red;
        ExplainText.text = Explaintxt;
        winloseText.text = (win) ? mgr.GetLocalizatedKey("YouWin") : mgr.GetLocalizatedKey("YouLose");

        if (WinLoseAudio != null)
        {
            WinLoseAudio.clip= (win) ? Won : Lost;
        }
        // Invoke resolves the name to the private parameterless Show, which plays the chosen clip
        // and raises the show flag after waitingTime seconds.
        Invoke("Show", waitingTime);

    }
    protected override void OnShown()
    {
        
        StartCoroutine(StarsAnimation());
        base.OnEnter();
    }
    IEnumerator StarsAnimation()
    {
        // Only the first LastStarsWon stars are shown; with 2 of 3, stars 0 and 1 fly in and star
        // 2 stays hidden.
        int value = StoryModeData.Singleton.LastStarsWon;
        
        for (int i = 0; i < stars.Count; i++)
        {
            bool active = i < value;
            stars[i].gameObject.SetActive(active);

            Transform oldParent = stars[i].transform.parent;
            // While flying, a star is parented to toAnimate and returns to its slot when it lands;
            // inactive stars keep their slot parent.
            if (active) stars[i].transform.parent = toAnimate;

            if (active)
            {
               // Each star's sound plays at a random pitch between 0.8 and 1.2.
               AudioSource source= stars[i].GetComponentInChildren<AudioSource>();
                if (source != null)
                {
                    source.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                    source.Play();
                }
                Vector3 position = stars[i].transform.position;
                // An active star starts 100 units up and 100 units along negative z from its slot,
                // at 30 times its scale, then moves to the slot's position.
                Vector3 initPosition = (stars[i].transform.position - 100 * Vector3.forward) + Vector3.up * 100;
                stars[i].transform.position = initPosition;
                Vector3 scale = stars[i].transform.localScale;
                stars[i].transform.localScale *= 30;
                Vector3 initialScale = stars[i].transform.localScale;
                
                float time = 0;
               
                do
                {
                    // The factor grows by 2 × deltaTime and is clamped to 1, so each flight lasts
                    // about half a second and the stars land one after another.
                    time += 2 * Time.deltaTime;
                    time = Mathf.Clamp(time, 0, 1);

                    stars[i].transform.position = Vector3.Lerp(initPosition, oldParent.transform.position, time);
                    stars[i].transform.localScale = Vector3.Lerp(initialScale, scale, time);

                    yield return new WaitForEndOfFrame();
                }
                while(time<1);
                stars[i].transform.parent = oldParent;
            }
           
            yield return new WaitForEndOfFrame();
        }
    }

    void Show()
    {
        // WinLoseAudio is optional, as in the public Show.
        if (WinLoseAudio != null) WinLoseAudio.Play();
        animator.SetBool("show", true);
    }
    public void Hide()
    {
        hideCount += 1;
        if (hideCount == 2)
        {
            UnityAdsTest.ShowAds();
            hideCount = 0;
        }
        animator.SetBool("show", false);
    }
}
