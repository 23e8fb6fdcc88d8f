/*
 * At start, the UI camera is cloned onto layer UI2 and every canvas is duplicated. Each copy is
 * assigned the cloned camera as its world camera. The original canvases, with all their children,
 * are then moved to UI2, the only layer the cloned camera culls in.
 */
using UnityEngine;

public class DuplicateUI : MonoBehaviour
{
	public Camera UI;
	public Camera ExtraCamera;

	// Use this for initialization
	void Start ()
	{
		ExtraCamera = Instantiate(UI);
		ExtraCamera.gameObject.layer = LayerMask.NameToLayer("UI2");

		UI.rect = new Rect(0,0,1,1);

		ExtraCamera.rect = new Rect(0,0,1,1);
		ExtraCamera.cullingMask = 1 << LayerMask.NameToLayer("UI2");

		Canvas[] canvas = FindObjectsOfType<Canvas>();

		foreach(Canvas cvs in canvas)
		{
			Canvas newCanvas = Instantiate(cvs);
			newCanvas.worldCamera = ExtraCamera;

			ChangeLayers(cvs.gameObject,LayerMask.NameToLayer("UI2"));
		}
	}

	/// <summary>
	/// Sets the layer depth-first on the object and every descendant in its hierarchy.
	/// </summary>
	public static void ChangeLayers(GameObject go,int layer)
	{
		go.layer = layer;
		foreach(Transform child in go.transform)
		{

				ChangeLayers(child.gameObject,layer);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
