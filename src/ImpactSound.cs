/*
 * Holds an audio clip that OnCollide checks but does not use.
 */
using UnityEngine;

public class ImpactSound : MonoBehaviour
{
	public AudioClip clip;


	void OnCollide (Collider other)
	{
		if (clip) {
		}
	}
}
