/*
 * Plays the clip at a random pitch between 0.5 and 1.5 once enough unpaused time has passed while
 * nothing is playing.
 */
using UnityEngine;

public class DronSound : MonoBehaviour
{
	public AudioClip clip;
	public AudioSource source;
	public float timer;
	public float NextTime;
	private bool first = false;

	// Use this for initialization
	void Start ()
	{
		source.clip = clip;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!source.isPlaying && Time.timeScale != 0f)
		{
			if (!first)
			{
				// The integer overload of Range excludes its upper bound, so the delay is 2 or 3
				// seconds. It is chosen only once, and only if the source was idle the first time
				// this is checked.
				NextTime = UnityEngine.Random.Range(2,4);
				first = true;
			}
			timer+=Time.deltaTime;
			if (timer > NextTime)
			{
				source.pitch = UnityEngine.Random.Range(0.5f,1.5f);
				source.Play();
			}
		}
		else
		{
			first = true;
		}
	}
}
