/*
 * Seeks the replay to the slider's frame, only while the game mode is PLAY.
 */
using UnityEngine;


public class ReplaySlider : MonoBehaviour
{
	public ReplayPlayer Replay;

	public void OnReplaySlider(float value)
	{
		if (Game.Game_Mode == Game.Game_Modes.PLAY)
		{
			Replay.SetFrame((int)value);
		}
	}
}
