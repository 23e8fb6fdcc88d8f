/*
 * Plain data holder for one player's pending button presses, button intensities and movement
 * vector, with its owning player.
 */
using UnityEngine;

public class AccumulatedOrder
{
	public BasePlayer Owner;

	public bool pendient;

	public bool pressedButton0;

	public bool pressedButton1;

	public bool pressedButton2;

	public float IntensityButton0;

	public float IntensityButton1;

	public float IntensityButton2;

	public Vector3 movement;
}
