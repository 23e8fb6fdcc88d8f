// Stand-in of the video player plug-in: MediaPlayerCtrl (plain: plays nothing. When it starts or is
// asked to play it raises OnEnd on the next frame; Stop cancels that; seek-bar position and duration
// read 0).
using System.Collections;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR
    {
    }

    public delegate void VideoEnd();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public VideoEnd OnEnd;
    public VideoError OnVideoError;

    bool endPending;

    void Start()
    {
        // The plug-in plays its video as soon as it starts.
        RequestPlay();
    }

    /// <summary>Asks for playback: the (empty) video ends on the next frame.</summary>
    internal void RequestPlay()
    {
        if (endPending) return;
        endPending = true;
        StartCoroutine(EndOnNextFrame());
    }

    IEnumerator EndOnNextFrame()
    {
        yield return null;
        if (!endPending) yield break;
        endPending = false;
        if (OnEnd != null) OnEnd();
    }

    public void Stop()
    {
        endPending = false;
    }

    /// <summary>Playback position as a fraction of the video: always 0, nothing is played.</summary>
    public float GetSeekBarValue()
    {
        return 0f;
    }

    /// <summary>Length of the video in milliseconds: 0, no video is loaded.</summary>
    public int GetDuration()
    {
        return 0;
    }
}
