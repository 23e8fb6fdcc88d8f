using UnityEngine;

/// <summary>
/// Fits this plane to the camera view at the near clip plane.
/// </summary>
public class AdjustPlaneToScreenSize : MonoBehaviour 
{
	public float z=0;
	
	public Camera cam;
	
	public float Scale=1.0f;
	
	CameraMgr cameraMgr;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	
	void OnEnable()
	{
		if(cam==null)
		{
			cam = Camera.main;
		}
		
		cameraMgr = cam.GetComponent<CameraMgr>();
		cameraMgr.OnCameraUpdate += AdjustPlaneToScreenSize_OnCameraUpdate;
	}

	// The manager subscribed to is kept, since cam can be pointed at another camera meanwhile.
	void OnDisable()
	{
		if(cameraMgr!=null)
		{
			cameraMgr.OnCameraUpdate -= AdjustPlaneToScreenSize_OnCameraUpdate;
		}
	}

	/// <summary>
	/// Refits on camera updates while the game runs slowed or paused.
	/// </summary>
	void AdjustPlaneToScreenSize_OnCameraUpdate (CameraMgr camera, float time)
	{
		if(Time.timeScale<1)
			LateUpdate();
	}
	
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(cam==null)
		{
			cam = Camera.main;
		}
		
		Vector3 rot = cam.transform.rotation.eulerAngles;
		// Rotation is cleared while measuring so the corner difference gives width and height on
		// world axes, then restored. Example: corners (-2,-1) and (2,1) give a scale of 4 by 2.
		cam.transform.rotation = Quaternion.Euler(Vector3.zero);
		
		Vector3 p1 = cam.ViewportToWorldPoint(new Vector3(0,0,cam.nearClipPlane));
		Vector3 p2 = cam.ViewportToWorldPoint(new Vector3(1,1,cam.nearClipPlane));
		
		Vector3 newScale = (p2-p1);
		newScale.z = 1;
		transform.localScale = newScale*Scale;
		// Just past the near plane so the plane is not clipped.
		transform.localPosition = new Vector3(0,0,cam.nearClipPlane+0.001f);
		
		cam.transform.rotation = Quaternion.Euler(rot);
	}
}
