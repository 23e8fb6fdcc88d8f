/*
 * Plays one video picked from a server JSON list while the game is paused, then shows a details
 * window and destroys itself. Start begins LoadServerData, and on success a random entry fills
 * publiWindow, the player's end and error events are hooked, the game's time scale is set to 0,
 * and every AudioSource found is paused. In the first state the close button appears only after a
 * countdown. Ending, failing or skipping moves to the second state, which shows the window and
 * hides the video 0.35 s later. A second close waits 1 s, then raises OnFinish with the status,
 * restores time and sound, and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class PubliPlayer : MonoBehaviour
{
	public Camera camera;
	public string ServerFile = "http://ads.example/TestFolder/AnunciosDisponibles.json";
	public enum STATUS
	{
		UNKNOW,
		Failed,
		Finished,
		Skipped,
	}

	public delegate void Callback(PubliPlayer player, STATUS status);
	public event Callback OnFinish = null;

	public STATUS Status = STATUS.UNKNOW;

	public Image VolumenImage;
	public Sprite NoVolumenSprite;
	public Sprite VolumenSprite;

	public MediaPlayerFullScreenCtrl Controller;
	public Button SoundButton;
	public Text RemainingSeconds;
	public Button CloseButton;

	public PubliWindow publiWindow;


	public List<GameObject> VideoObjects = new List<GameObject>();
	public List<AudioSource> Sources = new List<AudioSource>();

	public PubliDataContainer dataContainer;

	bool FirstState = true;

	bool initialized = false;
	float time;

	public float TimerToHideInterface;
	Vector3 lastMouse;
	
	public float lastTimeScale = 1f;

	float timerToHideVideo = 0f;

	float timerToDestroy = 0f;
	void Start()
	{
		// Recorded here so that a failed load, which calls DestroyPubli before PauseAll ever runs,
		// restores the current scale rather than the default 1.
		lastTimeScale = Time.timeScale;
		SetFirstState();
		StartCoroutine (LoadServerData());
		// StartCoroutine runs LoadServerData up to its first yield, so this hides the camera and
		// video objects while the download is pending; a successful load shows them again.
		ShowVideo(false);
	}

	void ShowVideo(bool yes)
	{
		camera.enabled = yes;
		foreach(GameObject obj in VideoObjects)
		{
			obj.SetActive(yes);
		}
	}
	
	public void OnDestroy()
	{
		if (Controller != null && Controller.control != null)
		{
			Controller.control.OnEnd -= VideoEnd;
		}
	}

	public IEnumerator LoadServerData()
	{
		WWW www = new WWW(ServerFile);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			ShowVideo(true);
			PubliDataContainer container = JsonUtility.FromJson<PubliDataContainer>(www.text);
			int totalContent = container.AllContent.Count;
			if (totalContent == 0)
			{
				Status = STATUS.Failed;
				DestroyPubli();
				yield break;
			}
			// Random.Range with ints excludes the upper bound, so any index is valid; an empty
			// list is handled above.
			int IndexSelected = UnityEngine.Random.Range(0, totalContent);
			publiWindow.ApplyData(container.AllContent[IndexSelected], this);
			Controller.Video1URL = container.AllContent[IndexSelected].VideoURL;
			Controller.control.OnEnd += VideoEnd;
			Controller.control.OnVideoError += VideoError;
			// Pausing happens before Play, so the frozen time scale and paused sources cover the
			// whole video.
			PauseAll();
			Controller.enabled = true;
			Controller.Play();
			SetFirstState();
		}
		else
		{
			Status = STATUS.Failed;
			DestroyPubli();
		}
	}

	public void PauseAll()
	{

		// Takes a fresh snapshot so UnPauseAll later resumes exactly the sources paused here.
		GetCurrentAudioSources ();
		PauseSounds (true);
		lastTimeScale = Time.timeScale;
		Time.timeScale = 0f;
	}

	public void UnPauseAll()
	{
		PauseSounds (false);
		// Restores lastTimeScale.
		Time.timeScale = lastTimeScale;
	}
	
	public void GetCurrentAudioSources()
	{
		Sources.Clear ();
		Sources.AddRange(FindObjectsOfType<AudioSource> ());
	}
	
	public void PauseSounds(bool yes)
	{
		foreach(AudioSource source in Sources)
		{
			// A source destroyed between pause and unpause is skipped.
			if (source != null)
			{
				if (yes)
				{
					source.Pause ();
				}
				else
				{
					source.UnPause();
				}
			}
		}
	}

	public void VideoError (MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra) 
	{
		Status = STATUS.Failed;
		SetSecondState();
	}

	public void VideoEnd()
	{
		// Ending above 0.98 of the seek bar counts as watched: ending at 0.99 gives Finished,
		// stopping at 0.5 gives Skipped.
		if (Controller.control.GetSeekBarValue() > 0.98f)
		{
			Status = STATUS.Finished;
		}
		else
		{
			Status = STATUS.Skipped;
		}
		SetSecondState();
	}
	void SetFirstState()
	{
		FirstState = true;
		CloseButton.gameObject.SetActive(false);
		RemainingSeconds.transform.parent.gameObject.SetActive(false);
		SoundButton.gameObject.SetActive(false);
		
		publiWindow.gameObject.SetActive(false);
		publiWindow.Show(false);
		lastMouse = Input.mousePosition;
	}

	void SetSecondState()
	{
		CloseButton.gameObject.SetActive(true);
		RemainingSeconds.transform.parent.gameObject.SetActive(false);
		SoundButton.gameObject.SetActive(false);
		
		publiWindow.gameObject.SetActive(true);
		publiWindow.Show (true);
		timerToHideVideo = 0.35f;
		FirstState = false;
	}

	public void OnPressSoundButton()
	{
		Controller.volume = Controller.volume == 0 ? 1 : 0;
	}

	/// <summary>
	/// The first close during playback stops the video and marks it Skipped; a close in the second
	/// state hides the window and starts the 1 s timer that leads to DestroyPubli.
	/// </summary>
	public void OnCloseVideo()
	{
		if (FirstState)
		{
			Status = STATUS.Skipped;
			Controller.control.Stop();
			SetSecondState();
		}
		else
		{
			publiWindow.Show(false);
			timerToDestroy = 1f;
		}
	}

	protected void DestroyPubli()
	{
		if (OnFinish != null)
		{
			OnFinish(this,Status);
		}
		UnPauseAll();
		Destroy(gameObject);
	}
	/// <summary>
	/// Every timer here uses unscaled time, because the time scale is 0 while the video plays.
	/// </summary>
	void Update()
	{
		if (timerToDestroy > 0)
		{
			timerToDestroy -= Time.unscaledDeltaTime;
			if (timerToDestroy <= 0)
			{
				DestroyPubli();
				timerToDestroy = 0;
			}
		}
		
		if (timerToHideVideo > 0)
		{
			timerToHideVideo -= Time.unscaledDeltaTime;
			if (timerToHideVideo <= 0)
			{
				ShowVideo(false);
				timerToHideVideo = 0;
			}
		}
		
		if (Controller != null && Controller.control != null)
		{
			VolumenImage.overrideSprite = Controller.volume == 0 ? NoVolumenSprite : VolumenSprite;
		}
		else
		{
			VolumenImage.overrideSprite = NoVolumenSprite;
		}
		// Waits until the player reports a nonzero duration in milliseconds. For example, 30000 ms
		// with TimeForRemove 0.25 gives a 7.5 s countdown, shown as 7. Note that the factor comes
		// from the serialized dataContainer field, not from the downloaded container.
		if (!initialized)
		{
			RemainingSeconds.text = string.Empty;
			if (Controller.control.GetDuration() != 0)
			{
				if (dataContainer.TimeForRemove == -1)
				{
					time = Controller.control.GetDuration() / 1000f;
				}
				else
				{
					time = (Controller.control.GetDuration() / 1000f) * dataContainer.TimeForRemove;
				}
				initialized = true;
			}
		}
		else
		{
			
			time -= Time.unscaledDeltaTime;
			time = Mathf.Clamp(time, 0, float.MaxValue);
			RemainingSeconds.text = ((int)time).ToString();
			// Any mouse movement keeps the interface visible for 2 more seconds.
			bool mouseMove = lastMouse != Input.mousePosition;
			lastMouse = Input.mousePosition;
			if (mouseMove)
			{
				TimerToHideInterface = 2f;
			}
			TimerToHideInterface -= Time.unscaledDeltaTime;
			TimerToHideInterface = Mathf.Clamp(0, TimerToHideInterface, float.MaxValue);
			
			// The close button shows in the first state once the countdown reaches 0 while the
			// interface is visible, and in the second state until the destroy timer starts.
			CloseButton.gameObject.SetActive(FirstState && TimerToHideInterface != 0 && time == 0 || !FirstState && timerToDestroy == 0);
			SoundButton.gameObject.SetActive(TimerToHideInterface != 0 && FirstState);
			RemainingSeconds.transform.parent.gameObject.SetActive(FirstState && TimerToHideInterface != 0 && time != 0);
		}
	}
}
