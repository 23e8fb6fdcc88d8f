/*
 * On Start, static-batches all children of this object, or only the listed objects under this
 * object as root when items is non-empty.
 */
using UnityEngine;
using System.Collections.Generic;
public class StaticBatchUtilityCombine : MonoBehaviour {

	public List<GameObject> items = new List<GameObject> ();
	// Use this for initialization
	void Start () {
		if (items.Count == 0)
		{
			StaticBatchingUtility.Combine (gameObject);
		}
		else
		{
			StaticBatchingUtility.Combine (items.ToArray(), gameObject);
		}
	}
}
