using UnityEngine;

/// <summary>
/// Cloth whose collision sphere is the ball's collider; the game sets SphereAffector once the
/// camera is built.
/// </summary>
public class MyCloth : MonoBehaviour
{
	public SphereCollider SphereAffector;
	private SphereCollider applied;

	// Hands a new SphereAffector to this object's cloth, so that the net collides with the ball.
	void Update ()
	{
		if (SphereAffector == applied)
			return;
		applied = SphereAffector;
		GetComponent<Cloth> ().sphereColliders = new ClothSphereColliderPair[] { new ClothSphereColliderPair (SphereAffector) };
	}
}
