using UnityEngine;

/// <summary>
/// Draws the DynamicDpad beside it: the pad's base and stick follow the pad, and the buttons are
/// its children "Button_A", "Button_B" and "Button_C".
/// </summary>
public class ExampleDpadRendering : MonoBehaviour
{
	public Transform Base;
	public Transform Stick;

	DynamicDpad pad;

	void Awake()
	{
		pad = GetComponent<DynamicDpad>();
	}

	void LateUpdate()
	{
		Reposition();
	}

	/// <summary>
	/// Puts the base and the stick where the pad has them.
	/// </summary>
	public void Reposition()
	{
		if (Base != null)
		{
			Base.position = pad.Center;
		}
		if (Stick != null)
		{
			Stick.position = pad.Stick;
		}
	}

	/// <summary>
	/// Stops drawing the child of that name.
	/// </summary>
	public void RemoveItem(string name)
	{
		Transform item = transform.Find(name);
		if (item != null)
		{
			item.gameObject.SetActive(false);
		}
	}
}
