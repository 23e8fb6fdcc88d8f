/*
 * Scales a sprite so it fills an orthographic camera's view by width, by height, by the larger of
 * the two ratios, or on both axes, then divides out the parent's scale and applies multiplier.
 * Scaling runs once in Awake, or every frame when InUpdate is set.
 */
using UnityEngine;

public class AutoStretchSprite : MonoBehaviour 
{
	public enum STRETCH_TYPE {ToWidth,ToHeight,ToBigger,Full}
	public Camera cam;	
	public bool InUpdate = false;
	public STRETCH_TYPE type = STRETCH_TYPE.ToWidth;	
	public float multiplier = 1f;
	
	GameSetup setup;
	FalseStereoscopicVision vision;
	
	void Awake () 
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		spriteSize = spriteRenderer.sprite.bounds.size;
		setup = FindObjectOfType<GameSetup>();
		vision = FindObjectOfType<FalseStereoscopicVision>();
		
		if (!InUpdate)
			UpdateScale();
	}
	
	void UpdateScale()
	{				
		// Falls back to the main camera, then to the stereoscopic vision's UI camera; with
		// neither, the scale is left unchanged.
		if (cam==null)
		{		
			cam = Camera.main;
		}		
		if(cam == null)
		{
			cam = vision!=null?vision.UICamera:null;
			if(cam == null)
				return;
		}
		
		// Orthographic size 5 and aspect 16/9 give a 17.78 by 10 view; eye_magic halves the width
		// to 8.89. A 20 by 10 sprite then gets multX 0.89 and MultY 1, so ToBigger picks 1.
		float heightGame = (cam.orthographicSize)*2;
		float multiply = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic?0.5f:1f;

		Vector2 gameSize = new Vector2(cam.aspect*heightGame*multiply,heightGame);			
		Vector2 scale = Vector3.one;
		float multiply2 = 0f;

		if(type!=STRETCH_TYPE.ToHeight)
		{
			multiply2 = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic ? 1 : 1;
		}
		else
		{
			multiply2 = 1f;
		}
		float multX = gameSize.x/spriteSize.x;
		float MultY = multiply2*(gameSize.y/spriteSize.y);
			
			

			
			switch(type)
			{
				case STRETCH_TYPE.Full:
				{
					scale.x*=multX;
					scale.y*=MultY;
					break;
				}
				case STRETCH_TYPE.ToWidth:
				{
					scale*=multX;
					break;
				}
				case STRETCH_TYPE.ToHeight:
				{
					scale*=MultY;
					break;
				}
				case STRETCH_TYPE.ToBigger:
				{
					if(multX>MultY)
						scale *= multX;
					else
						scale*=MultY;
					break;
				}
			}
			if (transform.parent != null)
			{
				scale.x/=transform.parent.lossyScale.x;
				scale.y/=transform.parent.lossyScale.y;
			}
			transform.localScale = scale*multiplier;
		
	}


	Vector2 spriteSize;
	void Update()
	{
		if (InUpdate)
			UpdateScale();
	}
}
