/*
 * Builds a side-by-side view of what UICamera renders. When enabled, it clones UICamera into
 * UICamera2, which sees only the LayerString layer, and limits UICamera to the left half of its
 * viewport. UICamera then renders into a render texture that two half-width quads show in front of
 * the clone. While enabled, the Sync coroutine renders the now-disabled UICamera into
 * RenderTextures[0] at the end of each frame. OnDisable restores UICamera's settings and destroys
 * the clone, textures, quads and materials, so each enable rebuilds everything from scratch.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FalseStereoscopicVision : MonoBehaviour
{
	    
	public Camera UICamera;
	public Camera UICamera2;

	public List<RenderTexture> RenderTextures;
	public List<Material> Materials;
	public List<GameObject> RenderPlanes;
	public CameraClearFlags finalFlags = CameraClearFlags.Skybox;
	public CameraClearFlags oldFlags = CameraClearFlags.Skybox;

	public Shader Magic, Magic2, RedCyan;

    public GameSetup setup;
	public float Depth = 10f;
	public string LayerString = "UI2";
/// <summary>
/// Filled from Screen.currentResolution in OnEnable before the texture is created.
/// CreateRenderTexture clamps it to the window, so a 1920x1080 monitor with a 1280x720 window gives
/// a 1280x720 texture.
/// </summary>
private Resolution Resolution = new Resolution();
float lastDepth = 0;
	private void Start()
	{
            this.setup = FindObjectOfType<GameSetup>();
            if (this.setup.data.glassesMode != StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic) this.enabled = false;
        // Disabling a MonoBehaviour does not stop its coroutines, which is why Sync checks enabled
        // itself.
        StartCoroutine (Sync ());
	}
    IEnumerator Sync()
    {
        while (true)
        {
            if (this.enabled)
            {
                UICamera.targetTexture = RenderTextures[0];
                UICamera.Render();
            }
            yield return new WaitForEndOfFrame();
        }
    }
	/// <summary>
	/// Renders once with a transparent white clear so the new texture has defined contents. The
	/// camera's target, clear flags and background are restored afterwards.
	/// </summary>
	RenderTexture CreateRenderTexture(string name)
	{
		int w = Resolution.width;
		int h = Resolution.height;
		w = Mathf.Clamp (w, 1, Screen.width);
		h = Mathf.Clamp (h, 1, Screen.height);
		RenderTexture ret = new RenderTexture (w, h, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
		ret.useMipMap 					= false;
		ret.wrapMode 					= TextureWrapMode.Clamp;
		ret.autoGenerateMips  			= false;
		ret.name 	  					= name;

		CameraClearFlags oldCameraFlags = UICamera.clearFlags;
		Color oldColor = UICamera.backgroundColor;

		UICamera.clearFlags 			= CameraClearFlags.SolidColor;
        UICamera.backgroundColor 		= new Color (1, 1, 1, 0);

		RenderTexture oldTargetTexture = UICamera.targetTexture;

		UICamera.targetTexture 			= ret;
		UICamera.Render();		
		UICamera.targetTexture 			= oldTargetTexture;

		UICamera.backgroundColor = oldColor;
		UICamera.clearFlags = oldCameraFlags;
		return ret;
	}
	
	void OnEnable()
	{
		oldFlags = UICamera.clearFlags;
		// The original depth is stored so OnDisable can restore it after this lowers it.
		lastDepth = UICamera.depth;
		Resolution = Screen.currentResolution;

		UICamera.rect 								= new Rect(0, 0, 1.0f, 1.0f);
		// Instantiate copies the camera's whole GameObject, so the flare layer and first child of
		// the copy are removed below.
		UICamera2 									= Instantiate (UICamera);
		UICamera2.clearFlags 						= finalFlags;
		FlareLayer oldFlareLayer					= UICamera2.GetComponent<FlareLayer>();
		if (oldFlareLayer!=null)Destroy( oldFlareLayer);
		UICamera2.gameObject.tag 					= "SCamera";
		UICamera2.transform.parent 					= UICamera.transform.parent;
		// If UICamera's depth was 0, the clone gets -1 and UICamera then gets -11.
		UICamera2.depth 		    				= UICamera.depth-1;
        if (UICamera2.transform.GetChildCount() > 0) Destroy(UICamera2.transform.GetChild(0).gameObject);

		UICamera.depth 		    					= UICamera2.depth-10;
		UICamera.backgroundColor 					= new Color (0, 0, 0, 0);
		UICamera.clearFlags 						= CameraClearFlags.SolidColor;

        UICamera2.gameObject.layer = LayerMask.NameToLayer(LayerString);
        // The clone draws only this layer, and the quads are moved onto it in SetupEyeMagic.
        UICamera2.cullingMask 						= 1 << LayerMask.NameToLayer(LayerString);

        // Left-half viewport: UICamera fills only the left half of the texture, which the
        // materials' 0.5 horizontal scale samples.
        UICamera.rect 								= new Rect (0, 0, 0.5f, 1);
		RenderTexture tempRT 						= CreateRenderTexture("UI");
		RenderTextures.Add (tempRT);

		SetupEyeMagic (tempRT);

		// UICamera now draws only through the manual Render in Sync.
		UICamera.enabled = false;
		UICamera2.enabled = true;
	}
	void OnDisable()
	{
        // OnDisable also runs when objects are destroyed, at which point either camera may already
        // be gone.
        if (UICamera != null)
        {
            UICamera.clearFlags = oldFlags;
            UICamera.depth = lastDepth;
            UICamera.enabled = true;
            UICamera.rect = new Rect(0, 0, 1.0f, 1.0f);
            UICamera.targetTexture = null;
        }
        if (UICamera2 != null)
        {
            UICamera2.targetTexture = null;
            Destroy(UICamera2.gameObject);
        }

		RemoveResources ();
	}
	/// <summary>
	/// The lists are emptied so that the next OnEnable's texture becomes RenderTextures[0].
	/// </summary>
	void RemoveResources()
	{
		//Destroy RenderTextures
		for (int i = 0; i < RenderTextures.Count; i ++)
		{
			if(RenderTextures[i] != null)
				Destroy(RenderTextures[i]);
		}
		RenderTextures.Clear ();
		RenderTextures.TrimExcess ();
	
		//Destroy RenderPlanes
		for (int i = 0; i < RenderPlanes.Count; i ++)
		{
			if(RenderPlanes[i] != null)
			{
				// The quads' materials are destroyed separately in the loop below.
				RenderPlanes[i].GetComponent<Renderer>().material = null;
				Destroy(RenderPlanes[i]);
			}
		}
		RenderPlanes.Clear ();
		RenderPlanes.TrimExcess ();
		
    
		//Destroy Materials
		for (int i = 0; i < Materials.Count; i ++)
		{
			if(Materials[i] != null)
				Destroy(Materials[i]);
		}
		Materials.Clear ();
		Materials.TrimExcess ();
	}
	
	Material CreateMaterial(string name, Shader shader)
	{
		return new Material(shader){name = name};
	}
	
	/// <summary>
	/// Each pass adds a Magic2 material and a collider-free quad at the same index. The quad is
	/// sized to UICamera2, put on the clone's layer and halved in width.
	/// </summary>
	void SetupEyeMagic(RenderTexture text)
	{
		
		//Materials
		for (int i = 0; i < 2; i ++)
		{
			Materials.Add(CreateMaterial("GamePlayCameraRenderTexture" + i, Magic2));
			int ids = Materials.Count - 1;
			Materials[ids].SetTextureScale("_MainTex", new Vector2(0.5f,1));
			Materials[ids].SetTextureOffset("_MainTex", new Vector2(0,0));
			Materials[ids].mainTexture = RenderTextures[0];


			//CREACION DE EL PLANO
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
			Collider goCollider = go.GetComponent<Collider> ();
			Destroy (goCollider);
			RenderPlanes.Add(go);
			AdjustPlaneToCamera(UICamera2, RenderPlanes[ids]);
			RenderPlanes[ids].GetComponent<Renderer>().material = Materials[ids];
            RenderPlanes[ids].layer = UICamera2.gameObject.layer;

            Vector3 scale = RenderPlanes[ids].transform.localScale ;
			scale.x *= 0.5f;
			RenderPlanes[ids].transform.localScale = scale;
		}
		// The quads sit Depth units in front of the clone, centred on its left and right halves.
		// This replaces the near-plane position set by AdjustPlaneToCamera.
		RenderPlanes[0].transform.position 	= UICamera2.ViewportToWorldPoint(new Vector3(0.25f, 0.5f, Depth));
		RenderPlanes[1].transform.position 	= UICamera2.ViewportToWorldPoint(new Vector3(0.75f, 0.5f, Depth));
	}
	
	/// <summary>
	/// The camera's rotation is zeroed so the world-space span between its viewport corners gives a
	/// plain width and height. The quad's z scale is forced to 1, and the rotation is restored
	/// afterwards.
	/// </summary>
	void AdjustPlaneToCamera(Camera cam, GameObject Plane)
	{
		//SECURITY VARIABLES
		Vector3 savedEulerAngles = cam.transform.rotation.eulerAngles;
		cam.transform.rotation = Quaternion.Euler (Vector3.zero);
		//ANALIZE SCREEN SIZE TO ADJUST THE PLANE
		Vector3 ScreenScale1 = cam.ViewportToWorldPoint (new Vector3 (0, 0, cam.nearClipPlane));
		Vector3 ScreenScale2 = cam.ViewportToWorldPoint (new Vector3 (1, 1, cam.nearClipPlane));
		Vector3 ScreenScale = ScreenScale2 - ScreenScale1;
		ScreenScale.z = 1;
		Plane.transform.parent = cam.transform;
		//Adjust the plane scale to the camera screen dimension
		Plane.transform.localScale = ScreenScale;
		//Adjust the plane in front of the camera
		Plane.transform.localPosition = new Vector3 (0, 0, cam.nearClipPlane + 0.001f);
		cam.transform.rotation = Quaternion.Euler (savedEulerAngles);
	}

}
