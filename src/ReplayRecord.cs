using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Added to each player. While Game.Game_Mode is RECORD the scene's ReplayPlayer has it keep one
/// Frame per frame: its transform, the parameters of its animator, the triggers set through
/// ManageTrigger, and the super shot and power-up in use. On playback it shows them again: the
/// transform and parameters of the frame reached, the triggers once, the super shot as slow
/// motion and the power-up applied again.
/// </summary>
public class ReplayRecord : MonoBehaviour, RRecord
{
	public ReplayPlayer oynatici;
	public Animator animasyon;
	public List<Frame> frames = new List<Frame>();

	// The time scale of a super shot played back; BaseGame's bullet time slows down to it too.
	public float SuperShootTimeScale = 0.25f;

	private int max_lenght;
	private int frame_index;
	// Last frame whose triggers were set in playback.
	private int triggered_index = -1;
	private float timeR;

	// What goes into the next frame.
	private List<string> triggers = new List<string>();
	private bool superShoot;
	private System.Type powerUp;

	// What the playback shows now.
	private bool playedSuperShoot;
	private System.Type playedPowerUp;

	void Start()
	{
		oynatici = FindObjectOfType<ReplayPlayer>();
		if (oynatici != null)
		{
			oynatici.Ekle(this);
			max_lenght = oynatici.max_lenght;
		}
		else
			Destroy(this);
	}

	public int GetFrame()
	{
		return frame_index;
	}

	/// <summary>
	/// Called with the trigger the player sets on its animator, so that the replay sets it too.
	/// </summary>
	public void ManageTrigger(string trigger)
	{
		if (Game.Game_Mode == Game.Game_Modes.RECORD)
		{
			triggers.Add(trigger);
		}
	}

	public void ApplySuperShoot()
	{
		superShoot = true;
	}

	public void RemoveSuperShoot()
	{
		superShoot = false;
	}

	public void RegisterPowerUp(System.Type type)
	{
		powerUp = type;
	}

	public void OnFinishPowerUp()
	{
		powerUp = null;
	}

	public void Reset()
	{
		frames.Clear();
		triggers.Clear();
		frame_index = 0;
		triggered_index = -1;
		playedSuperShoot = false;
		playedPowerUp = null;
	}

	public void Record(float time)
	{
		Frame f = new Frame();
		f.TimeStamp = time;
		f.Position = transform.position;
		f.Rotation = transform.rotation;
		f.Scale_ = transform.localScale;
		if (animasyon != null)
		{
			foreach (AnimatorControllerParameter p in animasyon.parameters)
			{
				switch (p.type)
				{
				case AnimatorControllerParameterType.Float:
					f.Animation_Records[p.name] = animasyon.GetFloat(p.name);
					break;
				case AnimatorControllerParameterType.Int:
					f.Animation_Records[p.name] = animasyon.GetInteger(p.name);
					break;
				case AnimatorControllerParameterType.Bool:
					f.Animation_Records[p.name] = animasyon.GetBool(p.name) ? 1f : 0f;
					break;
				}
			}
		}
		f.Triggers.AddRange(triggers);
		triggers.Clear();
		f.SuperShoot = superShoot;
		f.PowerUp = powerUp;
		frames.Add(f);
		if (frames.Count > max_lenght)
		{
			frames.RemoveAt(0);
		}
	}

	public void SetFrame(int value)
	{
		frame_index = value;
		triggered_index = value - 1;
		if (value < frames.Count)
		{
			timeR = frames[value].TimeStamp;
		}
	}

	public void Play(float time, bool animatorPaused, bool forced = false)
	{
		if (frame_index >= frames.Count)
			return;
		if (!forced)
		{
			// Goes on to the last frame taken before the playback clock.
			timeR += time;
			while (frame_index + 1 < frames.Count && frames[frame_index + 1].TimeStamp <= timeR)
			{
				frame_index++;
			}
		}
		Frame f = frames[frame_index];
		transform.position = f.Position;
		transform.rotation = f.Rotation;
		transform.localScale = f.Scale_;
		if (animasyon != null)
		{
			foreach (AnimatorControllerParameter p in animasyon.parameters)
			{
				float value;
				if (!f.Animation_Records.TryGetValue(p.name, out value))
					continue;
				switch (p.type)
				{
				case AnimatorControllerParameterType.Float:
					animasyon.SetFloat(p.name, value);
					break;
				case AnimatorControllerParameterType.Int:
					animasyon.SetInteger(p.name, (int)value);
					break;
				case AnimatorControllerParameterType.Bool:
					animasyon.SetBool(p.name, value != 0f);
					break;
				}
			}
		}
		if (forced)
		{
			if (animasyon != null && animatorPaused)
				animasyon.Update(0f);
			return;
		}
		// The triggers of every frame reached since the last call are set once, in order.
		while (triggered_index < frame_index)
		{
			triggered_index++;
			if (animasyon != null)
			{
				foreach (string trigger in frames[triggered_index].Triggers)
				{
					animasyon.SetTrigger(trigger);
				}
			}
		}
		if (animasyon != null && animatorPaused)
		{
			animasyon.Update(time);
		}
		if (f.SuperShoot != playedSuperShoot)
		{
			playedSuperShoot = f.SuperShoot;
			Time.timeScale = f.SuperShoot ? SuperShootTimeScale : 1f;
		}
		if (f.PowerUp != playedPowerUp)
		{
			BasePlayer player = GetComponent<BasePlayer>();
			if (playedPowerUp != null)
			{
				player.MyTeam.PowerUpMgr.FinishCurrentPowerUps();
			}
			if (f.PowerUp != null)
			{
				player.MyTeam.PowerUpMgr.ForceToUsePowerUp(player, f.PowerUp, null);
			}
			playedPowerUp = f.PowerUp;
		}
	}
}
