using UnityEngine;

/// <summary>
/// The on-screen pad. A press in the pad's part of the screen puts the pad's centre there, and
/// dragging away from it gives the axes, full at Radius. The on-screen buttons (ButtonExtension)
/// report a press with OnPressButton and the intensity of a held button in ButtonIntensity. The
/// engine runs its Update and LateUpdate, so InputMgr does not.
/// </summary>
public class DynamicDpad : MonoBehaviour, IVirtualGamePad
{
	// Where the pad rests, as a fraction of the screen size.
	public Vector2 FixedPosition = new Vector2(0.15f, 0.25f);
	// Presses left of this fraction of the screen width belong to the pad.
	public float AreaWidth = 0.5f;
	// The drag that gives a full axis, as a fraction of the screen height.
	public float Radius = 0.1f;

	public bool[] ButtonState = new bool[3];
	public float[] ButtonIntensity = new float[3];

	// Screen positions of the pad's centre and of its stick, for ExampleDpadRendering.
	public Vector3 Center;
	public Vector3 Stick;

	Vector3 fixedCenter;
	float radius;
	bool touching;
	Vector2 axes = Vector2.zero;

	void Awake()
	{
		RepaintFixed();
	}

	/// <summary>
	/// Works out the resting place and the radius again from the screen size, which changes when
	/// the view is drawn into a texture.
	/// </summary>
	public void RepaintFixed()
	{
		fixedCenter = new Vector3(FixedPosition.x * Screen.width, FixedPosition.y * Screen.height, 0f);
		radius = Radius * Screen.height;
		if (!touching)
		{
			Center = fixedCenter;
			Stick = fixedCenter;
		}
	}

	public void OnPressButton(int id, float intensity)
	{
		ButtonState[id] = true;
		ButtonIntensity[id] = intensity;
	}

	public bool HasNonZeroInput()
	{
		return touching && axes.sqrMagnitude > 0;
	}

	public Vector2 GetAxis()
	{
		return axes;
	}

	public bool GetButtonState(int index)
	{
		return ButtonState[index];
	}

	public float GetButtonIntensity(int index)
	{
		return ButtonIntensity[index];
	}

	public void Update()
	{
		Vector3 pointer = Input.mousePosition;
		if (!touching && Input.GetMouseButtonDown(0) && pointer.x < AreaWidth * Screen.width)
		{
			touching = true;
			Center = pointer;
		}
		if (touching && Input.GetMouseButton(0))
		{
			Vector3 offset = pointer - Center;
			offset.z = 0f;
			if (offset.magnitude > radius)
			{
				offset = offset.normalized * radius;
			}
			Stick = Center + offset;
			axes = radius > 0f ? (Vector2)(offset / radius) : Vector2.zero;
		}
		else if (touching)
		{
			touching = false;
			axes = Vector2.zero;
			Center = fixedCenter;
			Stick = fixedCenter;
		}
	}

	/// <summary>
	/// A press lasts one frame.
	/// </summary>
	public void LateUpdate()
	{
		for (int i = 0; i < ButtonState.Length; i++)
		{
			ButtonState[i] = false;
		}
	}

	public bool NeedUpdate()
	{
		return false;
	}
}
