/*
 * Turns global fog off only while the attached camera renders, then restores whatever fog state
 * was in place before.
 */
using UnityEngine;

public class RemoveFogInCamera : MonoBehaviour
{
	private bool revertFogState = false;
	// Use this for initialization
	void Start ()
	{
	
	}

	void OnPreRender() {
		revertFogState = RenderSettings.fog;
		RenderSettings.fog = false;
	}
	
	void OnPostRender() {
		RenderSettings.fog = revertFogState;
	}
}
