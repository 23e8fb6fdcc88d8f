using UnityEngine;

/// <summary>
/// Empty Unity callbacks; the component does nothing at runtime.
/// </summary>
public class RendererCallbacks : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	}


	
	// Update is called once per frame
	void Update ()
	{
	}
}
