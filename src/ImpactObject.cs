/*
 * Registers this object's collider callbacks and sounds with the ImpactManager, checking at the
 * end of each frame until one exists.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(ColliderCallbacks))]
public class ImpactObject : MonoBehaviour
{
	public ImpactSounds impactSounds;

	private void Start ()
	{
		StartCoroutine (WaitToImpactMgr ());
	}

	IEnumerator WaitToImpactMgr ()
	{
		ImpactManager mgr = null;
		do {
			mgr = FindObjectOfType<ImpactManager> ();
			yield return new WaitForEndOfFrame ();
		} while(mgr == null);
		mgr.AddElement (GetComponent<ColliderCallbacks> (), impactSounds);
	}
}
