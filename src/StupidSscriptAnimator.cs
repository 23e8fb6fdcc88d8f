/*
 * Each frame asks GetCurrentState for layer 0's time and id, and logs the name and time when that
 * id equals the hash of a name in ids.
 */
using UnityEngine;
using System.Collections.Generic;
public class StupidSscriptAnimator : MonoBehaviour {

	public Animator animator;

	public List<string> ids = new List<string>{"Run","Slide","RunWithBall","Shoot","Pase_Alto","Pase_Bajo","HandPass"};

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{

		float time = 0;
		int id = 0;
		animator.GetCurrentState (0, ref time, ref id);
		foreach(string att in ids)
		{
			if (Animator.StringToHash(att) == id)
			{
				Debug.Log("Name:"+att + " in time: " + time);
			}
		}
	}
}
