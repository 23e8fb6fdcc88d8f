/*
 * Renders the gameplay view through render textures shown on quads parented to a UI camera, in one
 * of three modes taken from GameSetup data. Plain mode puts one gameplay texture on a full-view
 * quad. Red/cyan adds a second camera offset sideways and mixes both textures in one material.
 * Eye_magic lays both camera textures and a UI texture on four half-width quads side by side.
 * UpdateSettings and SetMode tear down through RemoveResources or CleanLastMode before UpdateType
 * rebuilds. The RenderTextures, Materials and RenderPlanes lists are read by fixed index, so every
 * setup expects them empty on entry, and CommonSetup must fill RenderTextures 0 and 1 before the
 * red/cyan or eye_magic setup runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class StereoscopicVision : MonoBehaviour
{
		/// <summary>
		/// When true, CopyCameraParameters moves both cameras half the stereo distance either side
		/// of a stored reference point; when false only the extra camera is offset in the gameplay
		/// camera's local space.
		/// </summary>
		public bool displaceBothCameras;
		private GameSetup setup;
		/// <summary>
		/// SetMode casts plain ints to these values; UpdateType has no case for COUNT or
		/// NOT_DEFINED, so nothing is built for them.
		/// </summary>
		public enum STEREOSCOPIC_TYPE
		{
				NONE = 0,
				red_cyan_glasses,
				eye_magic,
				COUNT,
				NOT_DEFINED,
		}

		public bool InGame = true;
		/// <summary>
		/// Added to TextureQuality when sizing textures that don't keep full resolution; e.g. a
		/// setting of 0.5 gives a factor of 1.0, so full resolution.
		/// </summary>
		public float MinTextureQuality = 0.5f;
		public float Quality = 1f;
		public float TextureQuality = 1f;
		/// <summary>
		/// Distance in front of the UI camera at which the quads are finally placed; the eye_magic
		/// UI quads sit one unit nearer.
		/// </summary>
		public float Depth = 10f;
		/// <summary>
		/// Sideways gap between the two stereo cameras, also used to shift the right-eye UI quad's
		/// texture in eye_magic mode.
		/// </summary>
		public float StereoscopicDistance = -0.85f;

		/// <summary>
		/// Read once in Awake; later Screen.SetResolution calls in UpdateSettings do not refresh
		/// it, so texture sizes keep following the startup resolution.
		/// </summary>
		Resolution Resolution = new Resolution ();
		public STEREOSCOPIC_TYPE Type;
		public Camera GamePlayCamera;
		public Camera UICamera;
		public Camera ExtraCamera;
		public List<RenderTexture> RenderTextures;
		public List<Material> Materials;
		public List<GameObject> RenderPlanes;
		public Shader Magic;
		public Shader Magic2;
		public Shader RedCyan;
		public STEREOSCOPIC_TYPE LastType;
		public Camera UICamera2;
		/// <summary>
		/// True after enabling and false while disabling; RemoveResources destroys planes at once
		/// only when it is true, otherwise deferred.
		/// </summary>
		bool immediate = true;

		public void Awake ()
		{
				Resolution = Screen.currentResolution;
		}

		public void Start ()
		{
				// Needs a GameSetup in the scene; its data supplies the mode, stereo distance and
				// all quality settings.
				setup = FindObjectOfType<GameSetup> ();
				Type = setup.data.glassesMode;
				// Overwritten inside UpdateSettings from GameQuality.
				Quality = -1f;
				StereoscopicDistance = setup.data.StereoscopicDistance;
				// Builds the current mode; the following Update call gives a disabled UI camera
				// its first manual render.
				UpdateSettings ();
				Update ();
		}

		void OnEnable ()
		{
				immediate = true;
		}

		/// <summary>
		/// Latched on the first displaced call so later calls work around the same starting
		/// position instead of the already-moved camera.
		/// </summary>
		bool takedReference;
		Vector3 reference;
		bool moved;

		public static void SetLayerRecursively (GameObject go, int layerNumber)
		{
				if (go == null)
						return;

				// Passing true includes inactive children, and the root's own Transform is
				// returned as well, so the root object is relabelled too.
				foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
						trans.gameObject.layer = layerNumber;
				}
		}

		void Update ()
		{
				// In eye_magic mode the original UI camera is disabled and drawn into its texture
				// by this manual render each frame.
				if (!UICamera.enabled) {
						UICamera.Render ();
				}
				LastType = Type;
		}

		/// <summary>
		/// Also copies targetTexture, so callers must assign the copy's own target texture after
		/// this call.
		/// </summary>
		void CopyCameraValues (ref Camera CamA, Camera CamB)
		{
				CamA.backgroundColor = CamB.backgroundColor;
				CamA.orthographicSize = CamB.orthographicSize;
				CamA.orthographic = CamB.orthographic;
				CamA.clearFlags = CamB.clearFlags;
				CamA.backgroundColor = CamB.backgroundColor;
				CamA.cullingMask = CamB.cullingMask;
				CamA.fieldOfView = CamB.fieldOfView;
				CamA.nearClipPlane = CamB.nearClipPlane;
				CamA.farClipPlane = CamB.farClipPlane;
				CamA.depth = CamB.depth;
				CamA.renderingPath = CamB.renderingPath;
				CamA.targetTexture = CamB.targetTexture;
				CamA.useOcclusionCulling = CamB.useOcclusionCulling;
				CamA.hdr = CamB.hdr;
		}

		Material CreateMaterial (string name, Shader shader)
		{
				Material mat = new Material (shader);
				mat.name = name;
				return mat;
		}

		Camera CreateExtraCamera ()
		{
				if (GamePlayCamera == null)
						return null;
				// CommonSetup skips children with this name when cloning the gameplay camera's
				// children.
				GameObject Go = new GameObject ("VR_VISION");
				Camera Cam = Go.AddComponent<Camera> ();
				Go.AddComponent<FlareLayer> ();

				// Parented so it follows the gameplay camera; CopyCameraParameters then sets the
				// sideways offset.
				Cam.transform.parent = GamePlayCamera.transform;
				Cam.transform.localPosition = Vector3.zero;
				Cam.transform.localRotation = Quaternion.identity;
				Cam.transform.localScale = Vector3.one;
				Cam.fieldOfView = GamePlayCamera.fieldOfView;
				Skybox Sky = GamePlayCamera.GetComponent<Skybox> ();
				if (Sky != null) {
						Skybox CSky = Go.AddComponent<Skybox> ();
						CSky.material = Sky.material;
				}

				return Cam;
		}

		RenderTexture CreateRenderTexture (string name, bool respetQuality = false)
		{
				// E.g. width 1920 with TextureQuality 0.5 and MinTextureQuality 0.5 gives 1920,
				// while TextureQuality 1 gives 2880, which the clamp below cuts back to
				// Screen.width; respetQuality keeps the stored resolution unscaled.
				int width = !respetQuality ? (int)(Resolution.width * (TextureQuality + MinTextureQuality)) : Resolution.width;
				int height = !respetQuality ? (int)(Resolution.height * (TextureQuality + MinTextureQuality)) : Resolution.height;

				// Keeps each side between 1 pixel and the current screen size.
				width = Mathf.Clamp (width, 1, Screen.width);
				height = Mathf.Clamp (height, 1, Screen.height);
				RenderTexture rt = new RenderTexture (width, height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
				rt.useMipMap = false;
				rt.wrapMode = TextureWrapMode.Clamp;
				rt.autoGenerateMips = false;
				rt.antiAliasing = 1;
				rt.anisoLevel = 0;
				rt.name = name;
				return rt;
		}

		void AdjustCameraRects (Camera CamA, Camera CamB)
		{
				CamA.rect = new Rect (0f, 0f, 0.5f, 1f);
				CamB.rect = new Rect (0.5f, 0f, 0.5f, 1f);
		}

		void RestoreCameraRect (Camera CamA)
		{
				CamA.rect = new Rect (0f, 0f, 1f, 1f);
		}

		void UpdateType ()
		{
				switch (Type) {
				// The clone UICamera2 shows the quads on layer "UI2" while the original, disabled,
				// renders the UI into a texture and is drawn manually from Update.
				case STEREOSCOPIC_TYPE.eye_magic:
						UICamera.rect = new Rect (0f, 0f, 1f, 1f);
						UICamera2 = Instantiate (UICamera);
						UICamera.enabled = false;
						UICamera2.depth = UICamera.depth - 1;
						UICamera2.enabled = true;
						if (UICamera2.transform.GetChildCount () > 0)
								Destroy (UICamera2.transform.GetChild (0).gameObject);

						UICamera.depth = UICamera2.depth - 10f;
						// Clearing to transparent black leaves the UI texture empty wherever no UI
						// is drawn.
						UICamera.backgroundColor = new Color (0, 0, 0, 0);
						UICamera.clearFlags = CameraClearFlags.SolidColor;
						UICamera2.gameObject.layer = LayerMask.NameToLayer ("UI2");
						UICamera2.cullingMask = 1 << LayerMask.NameToLayer ("UI2");
						// With a target texture this rect confines the UI to the texture's left
						// half, which the UI quad materials sample with scale 0.5.
						UICamera.rect = new Rect (0f, 0f, 0.5f, 1f);
						// Run before the UI texture is created so that texture lands at index 2,
						// after the two camera textures SetupEyeMagic reads by index.
						CommonSetup ();
						RenderTexture RTText = CreateRenderTexture ("UI", true);
						RenderTextures.Add (RTText);
						UICamera.targetTexture = RTText;
						SetupEyeMagic (RTText);
						break;
				// Here the UI camera draws straight to the screen over the red/cyan quad.
				case STEREOSCOPIC_TYPE.red_cyan_glasses:
						UICamera.rect = new Rect (0f, 0f, 1f, 1f);
						UICamera.enabled = true;
						
						
						CommonSetup ();
						SetupRedCyan ();
						break;
				case STEREOSCOPIC_TYPE.NONE:
						UICamera.enabled = true;
						UICamera.rect = new Rect (0f, 0f, 1f, 1f);
						SetupNormal ();
						break;
				}
		}
	
		/// <summary>
		/// Clearing immediate makes RemoveResources use deferred Destroy for the planes during
		/// disable.
		/// </summary>
		void OnDisable ()
		{
				immediate = false;
				CleanLastMode ();
		}
	
		/// <summary>
		/// Dispatches on the current Type, so SetMode must call this before changing Type; each of
		/// the three handled branches ends in RemoveResources.
		/// </summary>
		void CleanLastMode ()
		{
				UICamera.targetTexture = null;
				if (UICamera2 != null) {
						UICamera2.targetTexture = null;
						Destroy (UICamera2.gameObject);
				}
				switch (Type) {
				case STEREOSCOPIC_TYPE.eye_magic:
						RemoveEyeMagic ();
						break;
				case STEREOSCOPIC_TYPE.red_cyan_glasses:
						RemoveRedCyan ();
						break;
				case STEREOSCOPIC_TYPE.NONE:
						RemoveNormal ();
						break;
				}
		}

		/// <summary>
		/// Shows only the gameplay camera, through one Magic-shader quad with a texture scaled by
		/// TextureQuality plus MinTextureQuality.
		/// </summary>
		void SetupNormal ()
		{
				if (GamePlayCamera == null)
						return;

				Singletons.LogEvent ("Game Vision", "Normal", string.Empty, 1);
				// Index 0 is used below, so the lists must be empty here.
				RenderTextures.Add (CreateRenderTexture ("GamePlayCamera"));
				Materials.Add (CreateMaterial ("GamePlayCameraRenderTexture", Magic));
				Materials [0].mainTexture = RenderTextures [0];
				GamePlayCamera.targetTexture = RenderTextures [0];

				GameObject plane = GameObject.CreatePrimitive (PrimitiveType.Quad);
				Collider c = plane.GetComponent<Collider> ();
				Destroy (c);
				RenderPlanes.Add (plane);
				AdjustPlaneToCamera (UICamera, RenderPlanes [0]);
				RenderPlanes [0].GetComponent<Renderer> ().material = Materials [0];
				RenderPlanes [0].layer = UICamera.gameObject.layer;
				RenderPlanes [0].transform.position = UICamera.ViewportToWorldPoint (new Vector3 (0.5f, 0.5f, Depth));
				RenderPlanes [0].name = "NORMAL";
		}

		/// <summary>
		/// Creates the stereo partner camera and clones the gameplay camera's attached children
		/// onto it, except the partner itself.
		/// </summary>
		void CommonSetup ()
		{
				if (GamePlayCamera == null)
						return;
				ExtraCamera = CreateExtraCamera ();
				// Layers are only reassigned when the gameplay camera has children; the culling
				// mask changes below happen either way.
				if (GamePlayCamera.transform.childCount > 0) {
						for (int i = 0; i < GamePlayCamera.transform.childCount; i++) {
								GameObject go = GamePlayCamera.transform.GetChild (i).gameObject;
								if (go.name != "VR_VISION") {
										GameObject childCopy = Instantiate (go);
										childCopy.transform.parent = ExtraCamera.transform;
										childCopy.transform.localPosition = go.transform.localPosition;
										childCopy.transform.localRotation = go.transform.localRotation;
										childCopy.transform.localScale = go.transform.localScale;
								}
						}

						SetLayerRecursively (GamePlayCamera.gameObject, LayerMask.NameToLayer ("CAMERA1"));
						SetLayerRecursively (ExtraCamera.gameObject, LayerMask.NameToLayer ("CAMERA2"));
				}

				RenderTextures.Add (CreateRenderTexture ("GamePlayCamera"));
				RenderTextures.Add (CreateRenderTexture ("VRCamera"));
		
				// Must precede the targetTexture assignments because it copies the gameplay
				// camera's target texture.
				CopyCameraValues (ref ExtraCamera, GamePlayCamera);
				GamePlayCamera.targetTexture = RenderTextures [0];
				ExtraCamera.targetTexture = RenderTextures [1];
		
				// Positions the partner camera; does nothing while this component is disabled.
				CopyCameraParameters ();
				// Each camera then sees only its own copies: gameplay keeps CAMERA1 and drops
				// CAMERA2, the partner the reverse.
				GamePlayCamera.cullingMask &= ~(1 << LayerMask.NameToLayer ("CAMERA2"));
				GamePlayCamera.cullingMask |= 1 << LayerMask.NameToLayer ("CAMERA1");
		
				ExtraCamera.cullingMask &= ~(1 << LayerMask.NameToLayer ("CAMERA1"));
				ExtraCamera.cullingMask |= 1 << LayerMask.NameToLayer ("CAMERA2");
		}

		/// <summary>
		/// Passes 0 and 1 show the gameplay and partner textures with Magic, cropped to the middle
		/// half (scale 0.5, offset 0.25); passes 2 and 3 show the UI texture's left half with
		/// Magic2.
		/// </summary>
		void SetupEyeMagic (RenderTexture text)
		{
				Singletons.LogEvent ("Game Vision", "CardBoard", string.Empty, 1);

				// Without a gameplay camera the first two passes are skipped, so only two planes
				// exist and indices 0 and 1 are the UI quads.
				for (int i = 0; i < 4; i++) {
						if (i < 2 && GamePlayCamera == null)
								continue;
			
						Materials.Add (CreateMaterial ("GamePlayCameraRenderTexture" + i, i < 2 ? Magic : Magic2));
						// Materials and RenderPlanes grow together from empty, so this index is
						// also the plane index.
						int index = Materials.Count - 1;
						Materials [index].SetTextureScale ("_MainTex", new Vector2 (0.5f, 1f));

						if (i < 2) {
								Materials [index].SetTextureOffset ("_MainTex", new Vector2 (0.25f, 0f));
						} else {
								if (InGame) {
										if (i == 2) {
												Materials [index].SetTextureOffset ("_MainTex", new Vector2 (0f, 0f));
										} else if (i == 3) {
												// In game the right-eye UI copy is shifted by
												// StereoscopicDistance times 0.0165; e.g. -0.85
												// gives an offset of -0.014025.
												float val = this.StereoscopicDistance * 0.033f * 0.5f;
												Materials [index].SetTextureOffset ("_MainTex", new Vector2 (val, 0f));
										}
								} else {
										Materials [index].SetTextureOffset ("_MainTex", new Vector2 (0f, 0f));
								}
						}
			
						if (i >= 2) {
								Materials [index].mainTexture = text;
						} else {
								Materials [index].mainTexture = RenderTextures [i];
						}
			
						GameObject plane = GameObject.CreatePrimitive (PrimitiveType.Quad);
						Collider c = plane.GetComponent<Collider> ();
						Destroy (c);
						RenderPlanes.Add (plane);
						AdjustPlaneToCamera (UICamera2, RenderPlanes [index]);
						RenderPlanes [index].name = "EYE_MAGIC";
						RenderPlanes [index].GetComponent<Renderer> ().material = Materials [index];
						RenderPlanes [index].layer = UICamera2.gameObject.layer;
						Vector3 BoardScale = RenderPlanes [index].transform.localScale;
						// AdjustPlaneToCamera sized the quad to the full view; halving its width
						// fits one eye's half.
						BoardScale.x *= 0.5f;
						RenderPlanes [index].transform.localScale = BoardScale;
				}

				// Left-eye quads sit at viewport x 0.25 and right-eye quads at 0.75; the UI quads
				// are one unit closer than the camera quads.
				if (GamePlayCamera != null) {
						RenderPlanes [0].transform.position = UICamera2.ViewportToWorldPoint (new Vector3 (0.25f, 0.5f, Depth));
						RenderPlanes [1].transform.position = UICamera2.ViewportToWorldPoint (new Vector3 (0.75f, 0.5f, Depth));
						RenderPlanes [2].transform.position = UICamera2.ViewportToWorldPoint (new Vector3 (0.25f, 0.5f, Depth - 1f));
						RenderPlanes [3].transform.position = UICamera2.ViewportToWorldPoint (new Vector3 (0.75f, 0.5f, Depth - 1f));
				} else {
						RenderPlanes [0].transform.position = UICamera2.ViewportToWorldPoint (new Vector3 (0.25f, 0.5f, Depth));
						RenderPlanes [1].transform.position = UICamera2.ViewportToWorldPoint (new Vector3 (0.75f, 0.5f, Depth));
				}
		}
		
		/// <summary>
		/// One quad whose RedCyan material samples the gameplay texture as _MainTex and the partner
		/// texture as _SecTex.
		/// </summary>
		void SetupRedCyan ()
		{
				if (GamePlayCamera == null)
						return;

				Singletons.LogEvent ("Game Vision", "RedCyan", string.Empty, 1);
				Materials.Add (CreateMaterial ("GamePlayCameraRenderTexture", RedCyan));
				// Indices 0 and 1 were filled by CommonSetup, which must have run first.
				Materials [0].SetTexture ("_MainTex", RenderTextures [0]);
				Materials [0].SetTexture ("_SecTex", RenderTextures [1]);

				GameObject pl = GameObject.CreatePrimitive (PrimitiveType.Quad);
				Collider c = pl.GetComponent<Collider> ();
				Destroy (c);
				RenderPlanes.Add (pl);
				AdjustPlaneToCamera (UICamera, RenderPlanes [0]);
				RenderPlanes [0].name = "RED CYAN";
				RenderPlanes [0].GetComponent<Renderer> ().material = Materials [0];
				RenderPlanes [0].layer = UICamera.gameObject.layer;
				RenderPlanes [0].transform.position = UICamera.ViewportToWorldPoint (new Vector3 (0.5f, 0.5f, Depth));
		}

		void RemoveEyeMagic ()
		{
				RemoveResources ();
		}

		void RemoveRedCyan ()
		{
				RemoveResources ();
		}

		void RemoveNormal ()
		{
				RemoveResources ();
		}

		/// <summary>
		/// Detaches every target texture before destroying textures, planes and materials; with
		/// empty lists the loops do nothing.
		/// </summary>
		void RemoveResources ()
		{
				if (UICamera != null)
						UICamera.targetTexture = null;

				if (UICamera2 != null) {
						UICamera2.targetTexture = null;
						Destroy (UICamera2.gameObject);
				}
		
				if (GamePlayCamera != null)
						GamePlayCamera.targetTexture = null;
		
				if (ExtraCamera != null) {
						ExtraCamera.targetTexture = null;
						Destroy (ExtraCamera.gameObject);
				}
		
				for (int i = 0; i < RenderTextures.Count; i++) {
						if (RenderTextures [i] != null)
								Destroy (RenderTextures [i]);
				}
				RenderTextures.Clear ();
				RenderTextures.TrimExcess ();
				for (int i = 0; i < RenderPlanes.Count; i++) {
						if (RenderPlanes [i] != null) {
								// The shared material is detached from each plane before the
								// materials themselves are destroyed below.
								RenderPlanes [i].GetComponent<Renderer> ().material = null;
								if (immediate)
										DestroyImmediate (RenderPlanes [i].gameObject);
								else
										Destroy (RenderPlanes [i].gameObject);
						}
				}
				RenderPlanes.Clear ();
				RenderPlanes.TrimExcess ();
		
				for (int i = 0; i < Materials.Count; i++) {
						if (Materials [i] != null)
								Destroy (Materials [i]);
				}
				Materials.Clear ();
				Materials.TrimExcess ();
		}

		/// <summary>
		/// Sizes a quad to exactly fill a camera's view at its near plane and attaches it to that
		/// camera.
		/// </summary>
		void AdjustPlaneToCamera (Camera cam, GameObject plane)
		{
				// Rotation is zeroed while measuring so the two corner points differ only along
				// world x and y, then restored at the end.
				Vector3 CameraRotation = cam.transform.rotation.eulerAngles;
				cam.transform.rotation = Quaternion.Euler (Vector3.zero);
				Vector3 LeftDown = cam.ViewportToWorldPoint (new Vector3 (0f, 0f, cam.nearClipPlane));
				Vector3 RightUp = cam.ViewportToWorldPoint (new Vector3 (1f, 1f, cam.nearClipPlane));
				Vector3 QuadScale = RightUp - LeftDown;
				// Only width and height come from the view; depth scale stays 1.
				QuadScale.z = 1f;
				plane.transform.parent = cam.transform;
				plane.transform.localScale = QuadScale;
				// Just past the near plane so the quad is not clipped; callers then move it out to
				// Depth.
				plane.transform.localPosition = new Vector3 (0, 0, cam.nearClipPlane + 0.001f);
				cam.transform.rotation = Quaternion.Euler (CameraRotation);
		}

		public void copyFieldOfView ()
		{
				if (ExtraCamera != null) {
						ExtraCamera.fieldOfView = GamePlayCamera.fieldOfView;
				}
		}

		/// <summary>
		/// Only acts while this component is enabled and a partner camera exists.
		/// </summary>
		public void CopyCameraParameters ()
		{
				if (enabled) {
						if (ExtraCamera != null) {
								ExtraCamera.fieldOfView = GamePlayCamera.fieldOfView;
								if (!displaceBothCameras) {
										ExtraCamera.transform.localPosition = Vector3.right * StereoscopicDistance;
								} else {
										// Reparenting the partner to the gameplay camera's parent
										// below means it stops following the gameplay camera.
										if (!takedReference) {
												reference = GamePlayCamera.transform.position;
												takedReference = true;
										}
										ExtraCamera.transform.parent = GamePlayCamera.transform.parent;
										Vector3 pointA = reference;
										Vector3 relD = GamePlayCamera.transform.right;
										// E.g. a distance of -0.85 gives a displacement of -0.425
										// along the gameplay camera's right, so the partner ends
										// 0.425 left of the reference and the gameplay camera
										// 0.425 right.
										Vector3 displacement = relD * (StereoscopicDistance * 0.5f);
										ExtraCamera.transform.position = pointA + displacement;
										GamePlayCamera.transform.position = pointA - displacement;
								}
						}
				}
		}

		/// <summary>
		/// Rebuilds only when the mode changes or force is set.
		/// </summary>
		public void SetMode (int Mode, bool force)
		{
				STEREOSCOPIC_TYPE s = (STEREOSCOPIC_TYPE)Mode;
				if (this.Type != s || force == true) {
						this.CleanLastMode ();
						this.Type = s;
						this.UpdateType ();
				}
				// Always runs, so a disabled UI camera still gets a render even when nothing was
				// rebuilt.
				this.Update ();
		}

		/// <summary>
		/// Only stores the value; it takes effect at the next CopyCameraParameters call or mode
		/// setup.
		/// </summary>
		public void Set3dEffectIntensity (float value)
		{
				StereoscopicDistance = value;
		}

		/// <summary>
		/// Applies quality, frame rate and resolution from GameSetup data, then rebuilds the
		/// current mode from empty lists.
		/// </summary>
		public void UpdateSettings ()
		{
				int SystemQualities = Screen.resolutions.Length;
				int ScreenIndex = 0;
				int Offset = 0;
				int Musculo = 0;
				int Range = SystemQualities;
				// The Resolution setting picks a fraction of the listed screen resolutions; e.g.
				// with 4 entries, 0.5 gives index 1 and 1.0 gives index 3, while 0 gives -1,
				// raised to 0 below.
				int CoolestQuality = (int)(setup.data.Resolution * Range) - 1;
				CoolestQuality = Mathf.Max (0, CoolestQuality);
				QualitySettings.SetQualityLevel (setup.data.GameQuality, true);
				Application.targetFrameRate = setup.data.BatterySave ? 30 : 60;
				TextureQuality = setup.data.Resolution;
				// Only switches when more than one resolution is listed.
				if (Range > 1) {
						Screen.SetResolution (Screen.resolutions [CoolestQuality].width, Screen.resolutions [CoolestQuality].height, true);
				}
		
				Quality = setup.data.GameQuality;
				// Clears whatever the previous mode built so UpdateType starts with empty lists.
				RemoveResources ();
				UpdateType ();
				Application.targetFrameRate = setup.data.BatterySave ? 30 : 60;
		}
}
