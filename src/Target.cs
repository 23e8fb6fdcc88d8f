/*
 * Hides the linked particle object at start, then detaches it from this object and shows it when
 * this object is destroyed.
 */
using UnityEngine;

public class Target : MonoBehaviour {

	public GameObject particles;
	// Use this for initialization
	void Start () {	
		if(particles != null)
			particles.SetActive(false);
	}
	
	void OnDestroy()
	{
		if(particles == null)
			return;
		particles.transform.parent = null;
		particles.SetActive(true);
	}
}
