using UnityEngine;

/// <summary>
/// An impact kept by ReplayImpactRecord for one recorded frame: where it happened and the normal
/// of the surface hit.
/// </summary>
public class ImpactFrame
{
	public Vector3 Position;
	public Vector3 Normal;

	public ImpactFrame(Vector3 position, Vector3 normal)
	{
		Position = position;
		Normal = normal;
	}
}
