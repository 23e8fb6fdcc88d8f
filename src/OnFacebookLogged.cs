/*
 * Shows the listed objects while the Facebook API reports a login and hides them otherwise,
 * updating them only when that state changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnFacebookLogged : MonoBehaviour {

    public List<GameObject> ObjectsToControl;
    FacebookAPI api;
    bool lastLogged;
	// Use this for initialization
	void Start () {
        api = FindObjectOfType<FacebookAPI>();
        // Starting with the opposite value forces the first Update to apply the current state.
        lastLogged = !api.logged;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (api.logged != lastLogged)
        {
            foreach (GameObject o in ObjectsToControl)
            {
                o.SetActive(api.logged);
            }
        }
        lastLogged = api.logged;
	}
}
