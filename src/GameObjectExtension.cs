/*
 * Swaps the shader on every shared material under the object and its children for the one
 * Shader.Find returns by the same name, which also affects other renderers that share those
 * materials.
 */
using UnityEngine;

public static class GameObjectExtension
{
	public static void ReloadShader(this GameObject obj)
	{
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer> ();
		foreach (var renderer in renderers) {
			foreach (var mat in renderer.sharedMaterials) {
				if (mat != null && mat.shader != null) mat.shader = Shader.Find(mat.shader.name);
			}
		}
	}
}
