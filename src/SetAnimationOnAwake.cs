/*
 * Waits each frame until a main camera exists, then gives its Animation the travel clip. Play,
 * Sample and Stop apply the clip's starting pose and leave the animation stopped.
 */
using System.Collections;
using UnityEngine;

public class SetAnimationOnAwake : MonoBehaviour
{
	public AnimationClip TravelAnimation;

	private void Start()
	{
		base.StartCoroutine(this.waitToCamera());
	}

	private IEnumerator waitToCamera()
	{
		while (Camera.main == null)
		{
			yield return null;
		}
		Animation cameraAnimation = Camera.main.GetComponent<Animation>();
		if (cameraAnimation != null)
		{
			cameraAnimation.clip = this.TravelAnimation;
			cameraAnimation.AddClip(this.TravelAnimation, this.TravelAnimation.name);
			cameraAnimation.Play();
			cameraAnimation.Sample();
			cameraAnimation.Stop();
		}
		yield break;
	}
}
