/*
 * Shows one entry. ApplyData stores it, sets the title and the download URL on webURL, and starts
 * downloads of the icon and large image into RawImages. Show drives the animator's "Show" bool.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
public class PubliWindow : MonoBehaviour 
{
	public RawImage Icon;
	public RawImage LargeImage;
	public Text GameTitle;
	public Text DownloadButtonText;
	public WebURL webURL;
	public Animator animator;

	public PubliData Data;


	public void Awake()
	{
		animator = GetComponent<Animator> ();
	}

	public void ApplyData(PubliData data, MonoBehaviour mono)
	{
		Data = data;
		LoadImage(mono, Icon, data.IconURL);
		LoadImage (mono, LargeImage, data.LargeImageURL);
		GameTitle.text = data.GameTitle;
		webURL.URL = data.DownloadURL;
	}

	public void Show(bool yes)
	{
		if (animator != null)
		{
			animator.SetBool("Show", yes);
		}
	}

	public void SetDownloadButtonText(string text)
	{
		DownloadButtonText.text = text;
	}

	private void LoadImage(MonoBehaviour mono, RawImage targetImage, string URL)
	{
		// The coroutine runs on the caller, so it can start even while this window's GameObject is
		// inactive, as PubliPlayer keeps it during playback.
		mono.StartCoroutine (LoadImageCoroutine(targetImage, URL));
	}

	IEnumerator LoadImageCoroutine(RawImage targetImage, string URL)
	{
		WWW www = new WWW(URL);
		yield return www;
		
		// On a download error the RawImage keeps whatever texture it had.
		if (string.IsNullOrEmpty(www.error))
		{
			targetImage.texture = www.textureNonReadable;

		}
		www.Dispose();
	}
}
