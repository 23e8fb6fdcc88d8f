/*
 * Shows pooled impact effects where a ball hits a registered wall, with a random sound for that
 * wall. Awake builds a fixed pool of inactive effect copies and hooks the walls already listed,
 * while AddElement hooks walls that register later. Each qualifying hit sets the clip of the pool
 * slot DoImpact is about to use. It then records the contact for replay when a recorder exists,
 * and places and activates that slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImpactManager : MonoBehaviour
{
	public GameObject Prefab;
	/// <summary>
	/// walls and ImpactSounds are matched by index. AddElement appends to both, but walls set
	/// before Awake may have no sound entry, which the index check in the hit handler allows for.
	/// </summary>
	public List<ColliderCallbacks> walls = new List<ColliderCallbacks>();
	public List<GameObject> ImpactList = new List<GameObject>();
	public List<ImpactSounds> ImpactSounds = new List<ImpactSounds>();
	protected List<Goal> goals;

	public int MaxItems = 8;

	private ReplayImpactRecord rr;
	private int nextIndex = 0;

	void Awake ()
	{
		//Create Effects
		for (int i = 0; i < MaxItems; i ++) {
			GameObject newImpactEffect = GameObject.Instantiate (this.Prefab);
			ImpactList.Add (newImpactEffect);
			newImpactEffect.transform.parent = this.transform;
			newImpactEffect.SetActive (false);
		}
		//Create Events
		for (int i = 0; i < walls.Count; i ++) {
			walls [i].OnCollisionEnterEvt += ImpactManager_OnCollisionEnterEvt;
		}
		//Goals list
		goals = new List<Goal> (FindObjectsOfType<Goal> ());
	}

	public void Start ()
	{
		rr = GetComponent<ReplayImpactRecord> ();
	}

	public void AddElement (ColliderCallbacks element, ImpactSounds sounds)
	{
		walls.Add (element);
		ImpactSounds.Add (sounds);
		element.OnCollisionEnterEvt += ImpactManager_OnCollisionEnterEvt;
	}

	void ImpactManager_OnCollisionEnterEvt (ColliderCallbacks me, Collision other)
	{
		if (other.gameObject.tag == "Ball") {
			// It's just for real time impact, for replay it's recorded
			if (!isInsideOfGoal () && other.gameObject.GetComponent<FieldBall> ().Owner == null) {
				int index = walls.IndexOf (me);
				if (index < ImpactSounds.Count && ImpactSounds [index] != null) {
					ImpactList [nextIndex].GetComponent<Impact> ().source.clip = this.ImpactSounds [index].Sounds [UnityEngine.Random.Range (0, this.ImpactSounds [index].Sounds.Count)];
				}
				if(rr != null){
					rr.RegisterImpact (other.contacts [0].point, other.contacts [0].normal);
				}
				DoImpact (other.contacts [0].point, other.contacts [0].normal);


			}
		}
	}

	public void DoImpact (Vector3 position, Vector3 normal)
	{
		// Set the Effect object properties
		ImpactList[nextIndex].transform.position = position;
		ImpactList[nextIndex].transform.rotation = Random.rotation;
		ImpactList[nextIndex].transform.forward = normal;
		// Activate the effect gameObject
		ImpactList[nextIndex].SetActive(true);
		// With MaxItems 8, the ninth impact wraps to slot 0 and reuses the oldest effect.
		nextIndex++;

		//Check if the nextIndex is bigger than the array size
		if(nextIndex == ImpactList.Count)
		{
			// Reset value
			nextIndex = 0;
		}
	}

	bool isInsideOfGoal ()
	{
		for (int i = 0; i < goals.Count; i ++) {
			if (goals [i].scored) {
				return true;
			}
		}
		return false;
	}
}
