/*
 * Plays a clip once each time an object tagged Player or Ball collides with this one. It hears
 * collisions through the ColliderCallbacks event. Start finds or adds the AudioSource and
 * ColliderCallbacks, sets the clip and mixer group, and subscribes; OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(ColliderCallbacks))]
[RequireComponent(typeof(AudioSource))]
public class OnCollideSound : MonoBehaviour {

	public AudioClip sound;
	AudioSource source;
	public AudioMixerGroup group;


	public ColliderCallbacks callback;


	// Use this for initialization
	void Start () {

		source = GetComponent<AudioSource>();

		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}

		// Keeps the source silent until a qualifying collision.
		source.playOnAwake = false;
		source.clip = sound;

		callback = GetComponent<ColliderCallbacks>();

		if (callback == null)
		{
			callback = gameObject.AddComponent<ColliderCallbacks>();
		}

		callback.OnCollisionEnterEvt += Callback_OnCollisionEnterEvt;

		source.outputAudioMixerGroup = group;
	}

	void Callback_OnCollisionEnterEvt(ColliderCallbacks mono, Collision other)
	{
		if (other.gameObject.tag == "Player" || other.gameObject.tag == "Ball")
		{
			// PlayOneShot lets rapid hits overlap instead of restarting the clip.
			source.PlayOneShot(source.clip);	
		}
	}

	void OnDestroy()
	{
		if (callback != null)
		{
			// Unsubscribing stops the callbacks component from calling into this destroyed
			// component.
			callback.OnCollisionEnterEvt -= Callback_OnCollisionEnterEvt;
		}
	}
}
