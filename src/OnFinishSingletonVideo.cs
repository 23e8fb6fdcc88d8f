using UnityEngine;
using static MyInputScript;
/// <summary>
/// Plays the intro video and goes to the main menu when it ends or a skip button is pressed.
/// </summary>
public class OnFinishSingletonVideo : MonoBehaviour {

    bool aborted = false;
    MediaPlayerCtrl mediaControl;
    MediaPlayerFullScreenCtrl video;
    public HideOnVr hide;
	// Use this for initialization
	void Start () 
    {
        video = GameObject.FindObjectOfType<MediaPlayerFullScreenCtrl>();


        mediaControl = GameObject.FindObjectOfType<MediaPlayerCtrl>();
        // LoadMain runs both when the video ends and when it is skipped.
        mediaControl.OnEnd += new MediaPlayerCtrl.VideoEnd(LoadMain);
        aborted = false;
    }

    //Al terminar o abortar el video se registra el evento y se carga el menú principal
    void LoadMain()
    {
		if(hide != null)
		{
			hide.Hide();
		}
        if (aborted)
            Singletons.LogEvent("Video", "Abort :" + video.Video1URL, "At time:" + video.control.GetSeekBarValue().ToString(), 1);
        else
            Singletons.LogEvent("Video", "Completed :" + video.Video1URL, string.Empty, 1);

        // Unsubscribes so the end event cannot load the menu a second time.
        mediaControl.OnEnd -= new MediaPlayerCtrl.VideoEnd(LoadMain);

        FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
    }

    public void Abort()
    {
        // Skipping is ignored while any system window is open.
        if (SystemWindow.GetCurrentWindowNumber() > 0)
            return;

        aborted = true;
        MediaPlayerFullScreenCtrl video = GameObject.FindObjectOfType<MediaPlayerFullScreenCtrl>();
        if (video != null)
            video.HideSubtitles();
        LoadMain();
        
        // Disabled so Update stops calling Abort and the menu is only loaded once.
        enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Any nonzero axis on pass, shoot or power-up (Fire2, Fire1, Fire3 by default) skips, whatever the sign.
        if (Input.GetAxis(InputMap.InputMapping[(int)ACTION.B_PASS]) != 0.0f ||
            Input.GetAxis(InputMap.InputMapping[(int)ACTION.B_SHOOT]) != 0.0f ||
            Input.GetAxis(InputMap.InputMapping[(int)ACTION.B_POWERUP]) != 0.0f )
        {
            Abort();
        }
    }
}
