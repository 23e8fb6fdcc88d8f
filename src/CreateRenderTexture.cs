/*
 * While enabled, the attached camera renders into a screen-sized render texture, which is also
 * handed to the material if one is set. On disable, the camera goes back to skybox clearing and
 * direct rendering. Both transitions make the d-pad repaint and reposition.
 */
using UnityEngine;

public class CreateRenderTexture : MonoBehaviour
{
	public Material mat;
	private RenderTexture rendertexture;
	private Camera cam;
	public ExampleDpadRendering pad;

	// Use this for initialization
	void Start ()
	{
	}

	void OnEnable()
	{
		cam = GetComponent<Camera>();
		cam.clearFlags = CameraClearFlags.SolidColor;
		rendertexture = new RenderTexture(Screen.width,Screen.height,0);
		cam.targetTexture = rendertexture;
		if (mat)
			mat.mainTexture = rendertexture;

		if (pad)
		{
			pad.GetComponent<DynamicDpad>().RepaintFixed();
			pad.Reposition();
		}
	}

	void OnDisable()
	{
		if (cam)
		{
			cam.clearFlags = CameraClearFlags.Skybox;
			cam.targetTexture = null;
			cam.Render();
		}
		if (mat)
			mat.mainTexture = null;
		// The texture is destroyed only after neither the camera nor the material refers to it.
		Destroy(rendertexture);
		if (pad)
		{
			pad.GetComponent<DynamicDpad>().RepaintFixed();
			pad.Reposition();
		}
	}
}
