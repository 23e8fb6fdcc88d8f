// Stand-in of the video player plug-in: MediaPlayerFullScreenCtrl (plain: keeps the URLs and volume;
// Play asks its MediaPlayerCtrl to play, which ends on the next frame; subtitles do nothing).
using UnityEngine;

public class MediaPlayerFullScreenCtrl : MonoBehaviour
{
    public string Video1URL;
    public string Video2URL;
    public MediaPlayerCtrl control;
    public float volume = 1f;

    void Awake()
    {
        if (control == null) control = GetComponent<MediaPlayerCtrl>();
        if (control == null) control = gameObject.AddComponent<MediaPlayerCtrl>();
    }

    public void Play()
    {
        control.RequestPlay();
    }

    public void HideSubtitles()
    {
    }

    public void ReloadSubtitles()
    {
    }
}
