using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A list of songs played one after another through the game's AudioCrossFade; each finished song
/// starts the next, wrapping to the first.
/// </summary>
public class MusicPlayList : MonoBehaviour
{
	public List<string> Songs = new List<string>();
	public int currentIndex = -1;

	public bool IsPlaying()
	{
		AudioCrossFade crossFade = FindObjectOfType<AudioCrossFade>();
		return crossFade != null && crossFade.CurrentAudioSource != null && crossFade.CurrentAudioSource.isPlaying;
	}

	public void PlayNextSong()
	{
		if (Songs.Count == 0)
			return;

		++currentIndex;
		if (currentIndex >= Songs.Count)
			currentIndex = 0;

		// A null clip makes PlayAudio load the song by name from the "audios" bundle.
		AssetBundleLoaderMgr.PlayAudio(null, Songs[currentIndex], OnSongFinished);
	}

	/// <summary>
	/// Unsubscribes before chaining, so each finished song starts exactly one next song.
	/// </summary>
	void OnSongFinished(AudioCrossFade mgr)
	{
		mgr.onAudioFinishCallback -= OnSongFinished;
		if (this != null)
		{
			PlayNextSong();
		}
	}
}
