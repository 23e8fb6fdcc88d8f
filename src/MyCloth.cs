using UnityEngine;

/// <summary>
/// Cloth whose collision sphere is the ball's collider; the game sets SphereAffector once the
/// camera is built.
/// </summary>
public class MyCloth : MonoBehaviour
{
	public SphereCollider SphereAffector;
}
