using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One frame taken by a ReplayRecord: when it was taken on the ReplayPlayer's clock, the transform,
/// the animator parameters, the triggers set since the frame before, and the super shot and
/// power-up going on.
/// </summary>
public class Frame
{
	public float TimeStamp;
	public Vector3 Position;
	public Quaternion Rotation;
	public Vector3 Scale_;
	// Float, int and bool parameters by name; bools are kept as 1 or 0.
	public Dictionary<string, float> Animation_Records = new Dictionary<string, float>();
	public List<string> Triggers = new List<string>();
	public bool SuperShoot;
	// The power-up the player had in use, or null.
	public System.Type PowerUp;
}
