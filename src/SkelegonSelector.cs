/*
 * Holds one path string set on a GameObject; it has no behavior.
 */
using UnityEngine;

public class SkelegonSelector : MonoBehaviour {

	public string skelegonPath = string.Empty;
}
