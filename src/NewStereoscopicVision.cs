/*
 * Empty component: Start and Update have no body, so attaching it does nothing.
 */
using UnityEngine;

public class NewStereoscopicVision : MonoBehaviour {

	void Start () {

	}
	
	void Update () {

	}
}
