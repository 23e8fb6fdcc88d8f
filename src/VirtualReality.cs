/*
 * Turns the camera on this object into a side-by-side pair while the component is enabled.
 * OnEnable gives the primary camera the left half of the screen, creates or reuses a secondary
 * camera offset by EffectOffset, copies the primary's settings onto it for the right half and
 * moves plane2 under it. If a CameraMgr is present its update event keeps the secondary's offset
 * and field of view in step; OnDisable reverses the split and destroys the secondary camera.
 */
using UnityEngine;


public class VirtualReality : MonoBehaviour {

    public GameObject Renderer;
    public CreateRenderTexture renderTexture;
    public Vector3 EffectOffset= Vector3.one;

    public Camera PrimaryCamera;
    public Camera SecondaryCamera;
    public ExampleDpadRendering pad;
    public bool CameraUpdate;
    public AdjustPlaneToScreenSize plane2;

    CameraMgr mgr;

    void Awake()
    {
    }

    private void OnDisable()
    {
        // The manager is looked up again here because OnEnable keeps its reference only in a local
        // variable.
        mgr = PrimaryCamera.GetComponent<CameraMgr>();
        if (mgr != null)
        {
            mgr.OnCameraUpdate -= VirtualReality_OnCameraUpdate;
        }
        PrimaryCamera.rect = new Rect(0, 0, 1, 1);
        if (renderTexture != null)
        {
            renderTexture.enabled = false;
        }
        if (Renderer != null) {
            Renderer.SetActive(false);
        }
        // plane2 returns under this object with its local values kept, and the secondary camera
        // object is destroyed even when it was assigned rather than created.
        plane2.transform.SetParent(transform, false);
        Destroy(SecondaryCamera.gameObject);
    }

    void OnEnable()
    {
        if (renderTexture != null)
        {
            renderTexture.enabled = true;
        }
        if (Renderer != null) {
            Renderer.SetActive(true);
        }
        PrimaryCamera = GetComponent<Camera>();
        CameraMgr mgr = PrimaryCamera.GetComponent<CameraMgr>();
        if (mgr != null)
        {
            // CameraUpdate is false when a CameraMgr will drive the secondary camera and true when
            // there is none.
            CameraUpdate = false;
            mgr.OnCameraUpdate += VirtualReality_OnCameraUpdate;
        }
        else
        {
            CameraUpdate = true;
        }
        GameObject cameraGO = null;
        if (!SecondaryCamera) {
            cameraGO = new GameObject();
            cameraGO.transform.parent = gameObject.transform;
            // The new camera is a child of the primary, so EffectOffset is in the primary's local
            // space; the default (1,1,1) puts it one unit right, up and forward.
            cameraGO.transform.localPosition = EffectOffset;
            cameraGO.transform.localRotation = Quaternion.identity;
            cameraGO.transform.localScale = Vector3.one;
            SecondaryCamera = cameraGO.AddComponent<Camera>();
        }
        // The skybox goes on the secondary camera's object, whether it was created or assigned.
        Skybox skyBox = SecondaryCamera.gameObject.AddComponent<Skybox>();
        Skybox sky = GetComponent<Skybox>();
        if (sky != null) {
            skyBox.material = sky.material;
        }
        SecondaryCamera.orthographicSize = PrimaryCamera.orthographicSize;
        SecondaryCamera.orthographic = PrimaryCamera.orthographic;
        SecondaryCamera.clearFlags = PrimaryCamera.clearFlags;
        SecondaryCamera.backgroundColor = PrimaryCamera.backgroundColor;

        SecondaryCamera.cullingMask = PrimaryCamera.cullingMask;
        SecondaryCamera.fieldOfView = PrimaryCamera.fieldOfView;
        SecondaryCamera.nearClipPlane = PrimaryCamera.nearClipPlane;
        SecondaryCamera.farClipPlane = PrimaryCamera.farClipPlane;
        // Both cameras share one depth and split the viewport: the primary covers x 0 to 0.5, the
        // secondary x 0.5 to 1, each at full height.
        PrimaryCamera.rect = new Rect(0,0,0.5f,1);
        SecondaryCamera.rect = new Rect(0.5f,0,0.5f,1);
        SecondaryCamera.depth = PrimaryCamera.depth;
        SecondaryCamera.renderingPath = PrimaryCamera.renderingPath;
        SecondaryCamera.targetTexture = PrimaryCamera.targetTexture;
        SecondaryCamera.useOcclusionCulling = PrimaryCamera.useOcclusionCulling;
        SecondaryCamera.hdr = PrimaryCamera.hdr;

        Vector3 position = plane2.transform.localPosition;
        // Because the saved local position is set again after reparenting, the plane keeps the
        // same offset from the secondary camera that it had from its old parent.
        plane2.transform.parent = SecondaryCamera.transform;
        plane2.transform.localPosition = position;
        plane2.transform.localRotation = Quaternion.identity;
        plane2.cam = SecondaryCamera;
    }

    void VirtualReality_OnCameraUpdate(CameraMgr camera, float Elapsed)
    {
        if (SecondaryCamera) {
            // Applied on each manager update so the secondary follows field of view changes and
            // holds its offset.
            SecondaryCamera.transform.localPosition = EffectOffset;
            SecondaryCamera.fieldOfView = PrimaryCamera.fieldOfView;   
        }
    }
}
