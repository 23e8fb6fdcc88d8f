/*
 * Turns this object every frame, in the editor as well, to face a reference camera, or away from
 * it with reverseFace, using the chosen axis rotated by the camera as the up direction. With
 * target, the object instead matches the camera's forward and takes its up from the target
 * transform.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BillBoard : MonoBehaviour {


	public Camera referenceCamera;

	public bool interpolate;

	public bool reverseFace;

	// The axis gizmo that will face the the reference camera.
	public enum Axis {
		up,
		down,
		left,
		right,
		forward,
		back,
		target
	}


	public Axis axis;

	public Transform target;

	// Return a vector that represents the direction of the axis we can choose from the drop down menu.
	public Vector3 GetAxis (Axis refAxis) {
		switch(refAxis)
		{
			case Axis.down: 
				return Vector3.down;
			case Axis.forward:
				return Vector3.forward;
			case Axis.back:
				return Vector3.back;
			case Axis.left:
				return Vector3.left;
			case Axis.right:
				return Vector3.right;
			case Axis.target:
				return target!=null ? target.up: Vector3.up;     
		}
		return Vector3.up;
	}

	void Awake () {
		if (!referenceCamera)
			referenceCamera = Camera.main;
	}

	void Update () {

		// With no camera it picks up Camera.main and waits until the next frame.
		if (!referenceCamera) {
			referenceCamera = Camera.main;
			return;
		}

		Vector3 targetForward = !reverseFace ? referenceCamera.transform.position - transform.position : transform.position - referenceCamera.transform.position;

		Vector3 lookDirection = axis == Axis.target ? referenceCamera.transform.forward : targetForward;

		Vector3 refUp = axis == Axis.target ? GetAxis(axis) : referenceCamera.transform.rotation * GetAxis(axis);

		Quaternion rotation = Quaternion.identity;
		// LookRotation is skipped when direction equals up, leaving the identity rotation.
		if (lookDirection != refUp)
			rotation = Quaternion.LookRotation(lookDirection, refUp);

		// A factor of 10 per second moves about a sixth of the way each frame at 60 fps.
		if (interpolate)
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, 10 * Time.deltaTime);
		else
			transform.rotation = rotation;

	}
}
