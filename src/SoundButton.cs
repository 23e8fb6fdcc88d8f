using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Plays the button sound when the button gets the selection. A selection made by code sets
/// ignoreNext first, so that one selection is silent.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundButton : MonoBehaviour, ISelectHandler
{
	public AudioClip clipSound;
	public AudioSource source;
	public bool ignoreNext = false;

	void Awake()
	{
		source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		source.playOnAwake = false;
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (ignoreNext)
		{
			ignoreNext = false;
			return;
		}
		if (clipSound != null)
		{
			source.PlayOneShot(clipSound);
		}
	}
}
