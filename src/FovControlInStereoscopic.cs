/*
 * In Awake, scales the camera's field of view by factor only in eye_magic glasses mode, but scales
 * the sky's y by factor whenever a sky is assigned.
 */
using UnityEngine;

public class FovControlInStereoscopic : MonoBehaviour 
{
	public float factor;
	
	public Camera cam;
	
	public Transform sky;

	void Awake()
	{	
		GameSetup setup = FindObjectOfType<GameSetup>();
		if(cam!=null && setup!=null && setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)		
		{
			cam.fieldOfView*=factor;
		}
		
		if(sky!=null)
		{
			Vector3 scale = sky.localScale;
			scale.y*=factor;
			sky.localScale = scale;	
		}
	}
}
