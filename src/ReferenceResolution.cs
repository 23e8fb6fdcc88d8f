/*
 * Reference resolution of 1280x720; doble is 2560x1440, computed once when the class initializes.
 */
using UnityEngine;

public static class ReferenceResolution {

	public static Vector2 normal = new Vector2(1280, 720);
	public static Vector2 doble = normal * 2;

}
