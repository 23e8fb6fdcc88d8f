using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's replay controller. From PrepareToRecordAgain on, while Game.Game_Mode is RECORD,
/// every registered RRecord takes one frame per frame. Play puts the game in PLAY (where the
/// ReplaySlider seeks) and plays the records back from the frame set by SetFrame; at the end of the recording the mode becomes END.
/// </summary>
public class ReplayPlayer : MonoBehaviour
{
	// Frames kept at most by each record; the oldest go first.
	public int max_lenght = 600;
	// Finishing turns true this many seconds before the end of the replay.
	public float FinishingTime = 0.5f;

	public bool Finishing;
	// While true the animators do not run by themselves, so the records step them.
	public bool AnimatorPaused;

	List<RRecord> records = new List<RRecord>();
	// The recording clock of each kept frame; the same frames as every record holds.
	List<float> times = new List<float>();
	float recordTime;
	float playTime;

	public void Ekle(RRecord record)
	{
		records.Add(record);
	}

	/// <summary>
	/// Drops what was recorded and starts recording again.
	/// </summary>
	public void PrepareToRecordAgain()
	{
		foreach (RRecord r in records)
		{
			r.Reset();
		}
		times.Clear();
		recordTime = 0;
		Finishing = false;
		Game.Game_Mode = Game.Game_Modes.RECORD;
	}

	public void SetFrame(int value)
	{
		foreach (RRecord r in records)
		{
			r.SetFrame(value);
		}
		playTime = value < times.Count ? times[value] : recordTime;
	}

	/// <summary>
	/// Moves to the frame and shows it at once.
	/// </summary>
	public void ForceFrame(int value)
	{
		SetFrame(value);
		foreach (RRecord r in records)
		{
			r.Play(0, AnimatorPaused, true);
		}
	}

	public void Play()
	{
		Finishing = false;
		Game.Game_Mode = Game.Game_Modes.PLAY;
	}

	// Runs after the frame's movement, so each frame keeps where everything ended up, and playback
	// has the last word on where things are shown.
	void LateUpdate()
	{
		if (Game.Game_Mode == Game.Game_Modes.RECORD)
		{
			recordTime += Time.deltaTime;
			times.Add(recordTime);
			if (times.Count > max_lenght)
			{
				times.RemoveAt(0);
			}
			foreach (RRecord r in records)
			{
				r.Record(recordTime);
			}
		}
		else if (Game.Game_Mode == Game.Game_Modes.PLAY)
		{
			playTime += Time.deltaTime;
			foreach (RRecord r in records)
			{
				r.Play(Time.deltaTime, AnimatorPaused);
			}
			Finishing = playTime >= recordTime - FinishingTime;
			if (playTime >= recordTime)
			{
				Game.Game_Mode = Game.Game_Modes.END;
			}
		}
	}
}
