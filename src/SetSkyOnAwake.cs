/*
 * Looks up the sky material's shader again by its name, then sets the material as the scene
 * skybox.
 */
using UnityEngine;

public class SetSkyOnAwake : MonoBehaviour
{
	public Material Sky;

	private void Awake()
	{
		this.Sky.shader = Shader.Find(this.Sky.shader.name);
		RenderSettings.skybox = this.Sky;
	}
}
