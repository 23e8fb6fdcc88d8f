/*
 * Lets the user drag to spin NodeToRotate about the world x axis, with inertia once the drag ends.
 * While the left button is held, a raycast from the pointer finds a collider tagged "Rotator". The
 * node is turned by the signed angle between the previous and the current contact points, measured
 * from its pivot. That last angle is kept as Speed and applied each frame without a drag, decayed
 * by friction, or eased to a slow spin when ignoreInput is set. Clicks over UI cancel the drag,
 * and leaving the Rotator mid-drag blocks input until release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Reflection;

public class CylinderController : MonoBehaviour {

	public float MaxSpeed = 10;
	public float AnotherFactor = 1;
	public float AnotherFactor2 = 1;
	public Transform nextLimit;
	public Transform prevLimit;
	public bool ignoreInput = false;

	Vector3 initialPoint = Vector3.zero;
	Vector3 finalPoint = Vector3.zero;
	public LayerMask mask;    
	public float InitialPositionY;
	public Transform NodeToRotate;
	public float Speed;
	public float frictionOnIgnore = 0.25f;
	public float friction = 0.9f;
	public bool initialPointCaptured = false;
	public bool calculating = false;
	bool ignoreToNextClick = false;
	public float time = 0;
    private bool lastIgnoreInput;
    private float time1;
    
	void Start () {

	}

	void OnEnable() {
		this.reset ();
	}

	public void reset() {
		this.calculating = false;
		this.Speed = 0;
		this.initialPointCaptured = false;
		this.ignoreToNextClick = false;
	}

	/// <summary>
	/// Reads the editor Game view size through reflection on an internal UnityEditor method; it is
	/// only called when Application.isEditor is true.
	/// </summary>
	public static Vector2 GetMainGameViewSize()
	{
		Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
		MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",BindingFlags.NonPublic | BindingFlags.Static);
		System.Object Res = GetSizeOfMainGameView.Invoke(null,null);
		return (Vector2)Res;
	}

	bool GetContactPoint(ref Vector3 contactPoint){
        if (!Camera.main) {
			return false;
		}

        Vector2 pos = Input.mousePosition;
        // When the camera renders to a texture, x is pinned to the texture centre and y is scaled
        // by the pointer's share of the screen height. For example, mouse y 540 on a 1080-high
        // screen gives y 256 on a 512-high texture.
        if (Camera.main.targetTexture != null) {
            pos.x = Camera.main.targetTexture.width * 0.5f;
            float ratio = Input.mousePosition.y / (Application.isEditor ? GetMainGameViewSize().y : Screen.height);
            pos.y = ratio * Camera.main.targetTexture.height;
        }
        Ray screenRay = Camera.main.ScreenPointToRay(pos);

		RaycastHit[] hits = Physics.RaycastAll(screenRay);
		foreach(RaycastHit hit in hits){

			if (hit.collider.gameObject.tag == "Rotator"){
				contactPoint = hit.point;
				return true;
			}
		}
		contactPoint = Vector3.zero;

		return false;
	}

	private bool IsPointerOverUIObject() {
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}

	void Update () {

		// A zero in either factor disables dragging and inertia and drops any captured start
		// point.
		if (this.AnotherFactor == 0 || this.AnotherFactor2== 0) {
			this.initialPointCaptured = false;
			return;
		}
		bool rotated = false;

		if (ignoreInput == false)
		{
			if (Input.GetMouseButton(0) && this.IsPointerOverUIObject()) {
				this.calculating = false;
				this.initialPointCaptured = false;
				this.ignoreToNextClick = false;
				return;
			}

			if (Input.GetMouseButton(0) && !this.ignoreToNextClick)
			{
				this.calculating = true;
				
				Vector3 contactPoint = Vector3.zero;
				bool contact = this.GetContactPoint(ref contactPoint);


				if (contact)
				{
					this.Speed = 0;
					if (!initialPointCaptured)
					{
						initialPoint = contactPoint;
						finalPoint = contactPoint;

						this.initialPointCaptured = true;
						this.time = Time.realtimeSinceStartup;
						this.Speed = 0;
					}
					else
					{
						initialPoint = contactPoint;

						Vector3 axis1 = finalPoint - NodeToRotate.transform.position;
						Vector3 axis2 = contactPoint - NodeToRotate.transform.position;

						Vector3 cz1 = Vector3.Cross(axis1, axis2);

						// The sign comes from the cross product's x component, which is the
						// rotation axis. For example, axis1 (0,1,0) and axis2 (0,0,1) cross to
						// (1,0,0), giving +90 degrees.
						float angle = Mathf.Sign(cz1.x) * Vector3.Angle(axis1, axis2);
						NodeToRotate.transform.Rotate(Vector3.right * angle, Space.World);



						finalPoint = contactPoint;

						rotated = true;
						this.Speed = angle;
					}
				}
				else
				{
					this.calculating = false;
					if (this.initialPointCaptured)
					{
						// Leaving the Rotator mid-drag locks input until the button is released,
						// which avoids a jump when the pointer re-enters far away.
						this.ignoreToNextClick = true;
					}
				}
			}else if (Input.GetMouseButtonUp(0))
            {
                calculating = false;
                this.initialPointCaptured = false;
                this.ignoreToNextClick = false;
            }
		}

        if (lastIgnoreInput != ignoreInput) {
            time1 = 0;
        }

        if (rotated == false) {

            Speed = Mathf.Clamp(Speed, -MaxSpeed, MaxSpeed);
        		NodeToRotate.transform.rotation = Quaternion.EulerAngles(Speed * Time.deltaTime, 0, 0) * NodeToRotate.transform.transform.rotation;

        		if (ignoreInput)
        		{
        			var speed = Mathf.Abs(Speed);
        			// time1 grows by 10 per second, so the lerp toward 2 completes in about 0.1 s
        			// and the clamp then holds the magnitude at 1. Mathf.Sign(0) returns 1, so a
        			// stopped node starts turning in the positive direction.
        			Speed = Mathf.Sign(Speed) * Mathf.Lerp(speed, 2, time1);
                    time1 += 10 * Time.deltaTime;
        			Speed = Mathf.Clamp(Speed, -1, 1);

        		}
        		else
        		{
        			// ignoreInput is false in this branch, so friction always applies. At 0.9 per
        			// frame, a speed of 10 becomes 9 and then 8.1.
        			Speed *= ignoreInput ? this.frictionOnIgnore : this.friction;
        		}
        }
        

		// Snaps tiny residual speeds to zero so the geometric friction decay ends.
		if (Mathf.Abs(Speed) < 0.01f)
		{
			Speed = 0;
		}
	}
}
