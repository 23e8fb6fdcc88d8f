using UnityEngine;

/// <summary>
/// A source of pad input that InputMgr merges: the axes, three buttons with their intensity, and
/// the Update and LateUpdate that InputMgr calls on the pads that NeedUpdate.
/// </summary>
public interface IVirtualGamePad
{
	bool HasNonZeroInput();

	Vector2 GetAxis();

	bool GetButtonState(int index);

	float GetButtonIntensity(int index);

	void Update();

	void LateUpdate();

	bool NeedUpdate();
}
