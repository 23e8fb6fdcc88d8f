/*
 * Splits the main camera's output into side-by-side halves for a stereoscopic mode.
 * CameraCallbacks, attached to a camera, re-raises Unity's pre- and post-render messages as
 * events. SimpleStereoscopic collects the canvases drawn through MainCamera and takes its starting
 * mode from GameSetup data or from InitialMode. In eye_magic mode it clones MainCamera into a
 * disabled, sideways-offset ExtraCamera. After MainCamera renders, its post-render event points
 * the canvases at ExtraCamera, renders it by hand, then points them back.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class CameraCallbacks : MonoBehaviour
{
	public Camera Cam;
	public delegate void delegateCamera(Camera camera, CameraCallbacks callback);

	public event delegateCamera OnPreRenderEvt;
	public event delegateCamera OnPostRenderEvt;
	public event delegateCamera OnRenderImg;
	
	void Awake()
	{
		Cam = GetComponent<Camera>();
	}
	
	void OnPreRender()
	{
		if (OnPreRenderEvt != null) OnPreRenderEvt(Cam, this);
	}
	
	void OnPostRender()
	{
		if (OnPostRenderEvt != null) OnPostRenderEvt(Cam, this);
	}
}


public class SimpleStereoscopic : MonoBehaviour
{
	public Camera MainCamera;
	public Camera ExtraCamera;
	private CameraCallbacks callbacks;
	public GameObject Parent;
	public bool CreateParent;
	GameSetup setup;
	public StereoscopicVision.STEREOSCOPIC_TYPE InitialMode;

    StereoscopicVision.STEREOSCOPIC_TYPE CurrentMode = StereoscopicVision.STEREOSCOPIC_TYPE.NOT_DEFINED;

	public List<Canvas> canvas = new List<Canvas>();
	// Use this for initialization
	void Start () {
		setup = FindObjectOfType<GameSetup> ();
		List<Canvas> canvasBuf = new List<Canvas>(FindObjectsOfType<Canvas>());
		// Only canvases bound to MainCamera at Start are swapped during rendering later.
		for (int i = 0; i < canvasBuf.Count; i++)
		{
			if (canvasBuf[i].worldCamera == MainCamera)
			{
				canvas.Add(canvasBuf[i]);
			}
		}
		SetMode(setup != null ? setup.data.glassesMode : InitialMode);
	}

	void FreeResources()
	{
		if (ExtraCamera != null)
		{
			Destroy (ExtraCamera);
		}

		if (callbacks != null)
		{
			Destroy (callbacks);
		}
	}
	public void SetMode(StereoscopicVision.STEREOSCOPIC_TYPE Mode)
	{
		// Repeating the current mode does nothing; a new mode first destroys the extra camera
		// component and the callbacks component.
		if (Mode != CurrentMode)
		{
			FreeResources();
			switch(Mode)
			{
			case StereoscopicVision.STEREOSCOPIC_TYPE.NONE:
				InitializeNormal();
				break;
            case StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic:
				InitializeEye();
				break;
			}
			// Modes other than NONE and eye_magic only free resources and record the mode.
			CurrentMode = Mode;
		}
	}

	void InitializeNormal()
	{
	}

    void InitializeEye()
    {
		if (!ExtraCamera)
		{
			// The tag is cleared so the clone does not share the original's tag, which Camera.main
			// looks up.
			ExtraCamera = Instantiate<GameObject>(MainCamera.gameObject).GetComponent<Camera>();
			ExtraCamera.tag = "Untagged";

			CameraCallbacks cameraCallbacks = MainCamera.gameObject.AddComponent<CameraCallbacks> ();
			callbacks = cameraCallbacks;
			cameraCallbacks.OnPreRenderEvt += Callbacks_OnPreRenderEvt;
			cameraCallbacks.OnPostRenderEvt += Callbacks_OnPostRenderEvt;
			cameraCallbacks.OnRenderImg += Callbacks_OnRenderImg;

			// Kept disabled so Unity never renders it on its own; it renders only from
			// MainCamera's post-render callback.
			ExtraCamera.enabled = false;
		}

		// With CreateParent, a new parent takes the main camera's old pose, and the cameras sit at
		// +0.5 and -0.5 along its x axis. Otherwise ExtraCamera becomes a child of MainCamera at
		// -1.
		float distance = 1f;

		if (CreateParent)
		{
			Parent = new GameObject ("Camera_Parent");
			Parent.transform.parent = MainCamera.transform.parent;
			
			Parent.transform.localPosition = MainCamera.transform.localPosition;
			Parent.transform.localRotation = MainCamera.transform.localRotation;
			
			MainCamera.transform.parent = Parent.transform;
			MainCamera.transform.localPosition = Vector3.right * distance * 0.5f; 
			MainCamera.transform.localRotation=  Quaternion.identity;
			
			if (ExtraCamera)
			{
				ExtraCamera.transform.parent = Parent.transform;
				ExtraCamera.transform.localPosition = -Vector3.right * distance  * 0.5f;
				ExtraCamera.transform.localRotation = Quaternion.identity;
			}
		}
		else if (ExtraCamera != null)
		{
			ExtraCamera.transform.parent = MainCamera.transform;
			ExtraCamera.transform.localPosition = -Vector3.right * distance;
			ExtraCamera.transform.localRotation = Quaternion.identity;
		}

		// Viewport rects in normalized units: MainCamera fills the left half and ExtraCamera the
		// right half.
		MainCamera.rect = new Rect (0, 0, 0.5f, 1f);
		ExtraCamera.rect = new Rect (0.5f, 0f, 0.5f, 1f);
    }

	void Callbacks_OnRenderImg(Camera camera, CameraCallbacks callback)
	{
	}

	void Callbacks_OnPostRenderEvt (Camera camera, CameraCallbacks callback)
	{
		// Canvases bound to a camera draw through their worldCamera, so retargeting them makes the
		// UI appear in ExtraCamera's half too; restoring them afterwards keeps MainCamera's next
		// frame correct.
		SetCameraToCanvases(ExtraCamera);


		ExtraCamera.Render ();


		SetCameraToCanvases(MainCamera);
	}

	void SetCameraToCanvases(Camera cam)
	{
		for (int i = 0; i < canvas.Count; i++)
		{	
			canvas[i].worldCamera = cam;
		}
	}
	void Callbacks_OnPreRenderEvt (Camera camera, CameraCallbacks callback)
	{
		
	}
	
	void LateUpdate()
	{
	}
}
