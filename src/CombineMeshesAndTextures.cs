using UnityEngine;
using System.Collections;

public class CombineMeshesAndTextures : MonoBehaviour {
	
	public GameObject[] objectsToCombine;
	
	public bool useMipMaps = true;
	public TextureFormat textureFormat = TextureFormat.RGB24;

	void Start () {
		Combine();
	}
	
	void Combine(){
		Hashtable aTable = new Hashtable();

		if (objectsToCombine.Length > 1) {
			
			//determine texture size and rows
			int sectionSize = objectsToCombine[0].GetComponent<Renderer>().material.mainTexture.width;
			// Atlas side in cells: 1 unique texture gives 1, up to 4 give 2, up to 16 give 4, up
			// to 64 give 8.
			int rowsColumns = GetTextureSize (objectsToCombine);
			// Assumes every texture is square and as wide as the first one; 3 textures of 256 give
			// a 512 atlas.
			int textureSize = rowsColumns*sectionSize;
			
			//create a new texture
			Texture2D combinedTexture = new Texture2D (textureSize, textureSize, textureFormat, useMipMaps);
			
			//loop through all the gameobjects we want to combine
			for (int i=0; i< objectsToCombine.Length; i++) {
				
				//get texture from object
				Texture2D copyTexture = (Texture2D)objectsToCombine[i].GetComponent<Renderer>().material.mainTexture;
				
				// A texture shared by several objects is copied once, and they all reuse its cell.
				if (!aTable.ContainsKey(copyTexture))
				{
					// Each new texture takes the next cell in row-major order, so with 4 cells per
					// row slot 5 lands at column 1, row 1.
					int slot = aTable.Count;
					//copy part of the texture to the new texture
					combinedTexture.SetPixels (slot % rowsColumns * sectionSize, slot / rowsColumns * sectionSize, sectionSize, sectionSize, copyTexture.GetPixels () );
					aTable.Add(copyTexture, new Vector2(slot % rowsColumns, slot / rowsColumns));
				}
			}
			combinedTexture.Apply();
			
			//create a new material using the current shader and assign the new texture
			Material newMaterial = new Material(objectsToCombine[0].GetComponent<Renderer>().material);
			newMaterial.mainTexture = combinedTexture;

			//loop through all the gameobjects and change the uv coordinates
			for(int i = 0; i<objectsToCombine.Length; i++){
			  
			  //get the mesh and a copy of the uv's
				Mesh combinedMesh = objectsToCombine[i].GetComponent<MeshFilter>().mesh; 
				Vector2[] uvArray = new Vector2[combinedMesh.uv.Length];
			  
				if (aTable.ContainsKey(objectsToCombine[i].GetComponent<Renderer>().material.mainTexture))
				{
					Vector2 v = (Vector2)aTable[objectsToCombine[i].GetComponent<Renderer>().material.mainTexture ];
					for (int u = 0; u < combinedMesh.uv.Length; u++) {
						// UVs shrink to one cell and then shift by the cell index; with 2 cells
						// per row, u 0.5 in cell (1,0) becomes 0.75.
						uvArray [u] = combinedMesh.uv [u]/rowsColumns;
						uvArray [u].x += v.x / rowsColumns; 
						uvArray [u].y += v.y / rowsColumns;
					}
				}
			  
			  //set the new uv's back in the combine mesh
			  combinedMesh.uv = uvArray; 
			  
			  //assign the new material to every object
			  objectsToCombine[i].GetComponent<Renderer>().material = newMaterial;
			}
			
			int count = 0;
			CombineInstance[] combine = new CombineInstance[objectsToCombine.Length];
			
			//Combine Meshes
			for (int i = 0; i < objectsToCombine.Length; i++)
			{
				// Only static objects are merged; the rest keep their own mesh with the remapped
				// UVs and atlas material.
				if(objectsToCombine[i].isStatic)
				{
					combine[count].mesh = objectsToCombine[i].GetComponent<MeshFilter>().mesh;
					combine[count].transform = objectsToCombine[i].transform.localToWorldMatrix;
					count++;
				}
			}
			
			//Only actually combine if more than one objects are marked static.
			if(count > 1)
			{
				//Add filter and renderer components
				MeshFilter filter = gameObject.AddComponent<MeshFilter>();
				MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
				
				filter.mesh = new Mesh();
				// Merged parts have their mesh removed and renderer disabled so they are not drawn
				// twice.
				System.Array.Resize(ref combine, count);
				filter.mesh.CombineMeshes(combine);
				renderer.material = newMaterial;
				
				for (int i = 0; i < objectsToCombine.Length; i++)
				{
					if(objectsToCombine[i].isStatic)
					{
						objectsToCombine[i].GetComponent<MeshFilter>().mesh = null;
						objectsToCombine[i].GetComponent<Renderer>().material = null;
						objectsToCombine[i].GetComponent<Renderer>().enabled = false;
					}
				}
			}
			// Frees the original textures and meshes that no object refers to anymore.
			Resources.UnloadUnusedAssets();
		}
	}
	
	int GetTextureSize(GameObject[] o){
		ArrayList a = new ArrayList();
		for (int i=0; i<o.Length; i++) {
			if(!a.Contains(o[i].GetComponent<Renderer>().material.mainTexture))
				a.Add(o[i].GetComponent<Renderer>().material.mainTexture);
		}
		// More than 64 textures gives 0, which makes an empty atlas.
		if(a.Count == 1) return 1;
		if(a.Count < 5) return 2;
		if(5 <= a.Count && a.Count < 17) return 4;
		if(17 <= a.Count && a.Count < 65) return 8;
		return 0;
	}
}
