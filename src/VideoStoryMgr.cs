/*
 * Plays a story video named by the "Video" player preference, muting the master mixer while it
 * runs, then credits the level and changes scene. Finish runs either when the player raises OnEnd
 * or when Abort is triggered by one of three input actions. It restores the saved volume, scores
 * stars from the seek position, and loads the main menu with credits after the last level, or the
 * map otherwise.
 */
using UnityEngine;
using UnityEngine.Audio;

public class VideoStoryMgr : MonoBehaviour {

    public AudioMixerGroup MasterGroup;
    public HideOnVr hide;
    public float masterVolume;
    public MediaPlayerFullScreenCtrl videoController;
    public float UserTime;
    private LoadingScreen loading;
    /// <summary>
    /// Set by Abort so Finish logs an abort with the seek position instead of a completion.
    /// </summary>
    private bool aborted;

    // Use this for initialization
    void Start () {
        aborted = false;
        videoController.name = PlayerPrefs.GetString("Video");
        videoController.Video1URL = videoController.name;
        videoController.Video2URL = videoController.name;
        videoController.control.OnEnd += Finish;
        Play();
        videoController.ReloadSubtitles();
        // The current volume is saved before muting so Finish can restore it; -80 dB is the
        // mixer's floor.
        MasterGroup.audioMixer.GetFloat("MasterVolume", out masterVolume);
        MasterGroup.audioMixer.SetFloat("MasterVolume", -80.0f);
        UserTime = 0.0f;
        loading = FindObjectOfType<LoadingScreen>();
    }

    void OnDestroy()
    {
        videoController.control.OnEnd -= Finish;
    }

    void Play()
    {
        videoController.Play();
    }

    void Finish()
    {
        if (hide != null)
        {
            hide.Hide();
        }
        StarsMgr.ManagePointsPerStarInVideo(StoryModeData.Singleton.LastPlayedLevel, videoController.control.GetSeekBarValue());
        MasterGroup.audioMixer.SetFloat("MasterVolume",masterVolume);
        // Unsubscribing here stops OnEnd from calling Finish a second time after an abort has
        // already run it.
        videoController.control.OnEnd -= Finish;
        if(aborted)
        {
            Singletons.LogEvent("Video", "Abort :" + videoController.Video1URL,"At time:" + videoController.control.GetSeekBarValue());
        }
        else
        {
            Singletons.LogEvent("Video", "Completed :" + videoController.Video1URL,string.Empty);
        }
        StoryModeData.Singleton.OnWon();
        // For example, with 10 levels a LastPlayedLevel of 9 is the last one, so it sets
        // ForceToCredits and goes to the main menu.
        if (SetupFiles.LevelsDataBase.levels.Count - 1 == StoryModeData.Singleton.LastPlayedLevel)
        {
            PlayerPrefs.SetInt("ForceToCredits", 1);
            FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
        }
        else
        {
            FindObjectOfType<LoadingScreen>().Load("Map", true);
        }
    }

    public void Abort()
    {
        // Input is ignored while a system window is open.
        if (SystemWindow.GetCurrentWindowNumber() > 0)
        {
            return;
        }
        aborted = true;
        MediaPlayerFullScreenCtrl ctrl = FindObjectOfType<MediaPlayerFullScreenCtrl>();
        if (ctrl != null)
        {
            ctrl.HideSubtitles();
        }
        // Before the loading screen has exited, an abort only sets the flag; Update calls Abort
        // again each frame while the button is held, and disabling the component ends that.
        if (loading.hasExited)
        {
            Finish();
            this.enabled = false;
        }
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS]) != 0.0f 
            || Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_POWERUP]) != 0.0f 
            || Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT]) != 0.0f)
        {
            Abort();
        }
    }
}
