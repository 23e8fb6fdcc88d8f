/*
 * Carries a score and a best-spot flag; on Start it caches its Renderer and collapses its
 * transform to zero scale.
 */
using UnityEngine;

public class SupportSpot : MonoBehaviour {
	
	public bool BestSpot;
	public float Score;
	
	public Renderer render;
	
	protected float LastScore;
	protected bool LastBestSpot;
	
	public Vector3 SpotDebugScale = new Vector3(1.0f,0.01f,1.0f);
	
	void Start () 
	{
		render = GetComponent<Renderer>();
		
		transform.localScale = Vector3.zero;
	}
}
