/*
 * At start, merges the meshes of this object and all its children into one mesh on this object,
 * hides the children, and draws the result with one material.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CombineMeshes : MonoBehaviour
{
	public Material mat;
	void Start ()
	{
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		
		for (int i = 0; i < meshFilters.Length; i++)
		{
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = myTransform * meshFilters[i].transform.localToWorldMatrix;
			if(mat == null) mat = meshFilters[i].GetComponent<Renderer>().sharedMaterial;
			meshFilters[i].gameObject.SetActive(false);
		}
		
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true);
		GetComponent<MeshRenderer>().material = mat;
		// GetComponentsInChildren also returns this object's own MeshFilter, so the loop
		// deactivated this object too; this line turns it back on.
		transform.gameObject.SetActive(true);
	}
}
