/*
 * On Start, looks up each material's shader again by name and reassigns it, for every renderer on
 * this object and its children; empty material slots are skipped.
 */
using UnityEngine;

public class ReApplyShaders : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// Re-apply shaders of EVERY material used by the child renderers
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach (Renderer element in renderers)
		{
			// Shared materials are assets, so the change reaches every renderer that uses them.
			Material[] materials = element.sharedMaterials;
			string[] shaderNames = new string[materials.Length];
			for (int ii = 0; ii < materials.Length; ii++)
			{
				if (materials[ii] == null)
				{
					shaderNames[ii] = null;
				}
				else
				{
					shaderNames[ii] = materials[ii].shader.name;
				}
			}
			
			for (int ii = 0; ii < materials.Length; ii++)
			{
				if (shaderNames[ii] != null)
				{
					materials[ii].shader = Shader.Find(shaderNames[ii]);
				}
			}
		}
	}
}
