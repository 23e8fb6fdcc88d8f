using UnityEngine;

public class BackQuoteListener : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The backquote key quits the application.
		if(Input.anyKey && Input.GetKeyDown("`"))
		{
			Application.Quit();
		}
	}
}
