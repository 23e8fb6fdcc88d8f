/*
 * Stores impact positions and normals seen while recording, keyed by the ReplayRecord frame they
 * happened in. It replays them through ImpactManager when that frame is played back. It registers
 * with the scene's ReplayPlayer in Start, or destroys itself when there is none. RegisterImpact
 * stores only while the game mode is RECORD.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayImpactRecord : MonoBehaviour, RRecord
{
	public ReplayPlayer oynatici;
	Dictionary<Frame, ImpactFrame> frames;

	public ReplayRecord rr;
	public ImpactManager mgr;

	private int max_lenght;
	private int lenght;
	Frame lastFrame;
	bool wasActivated;
	float timeR;

	public int frame_index = -1;

	public void Reset()
	{
		if (frames != null)
		{
			frames.Clear();
		}
	}

    // Use this for initialization
    void Start()
    {
		oynatici = FindObjectOfType<ReplayPlayer>();
		if (oynatici != null)
		{
			oynatici.Ekle(this);
			max_lenght = oynatici.max_lenght;
			frames = new Dictionary<Frame, ImpactFrame>();
			if (rr == null)
			{
				rr = FindObjectOfType<ReplayRecord>();
			}
		}
		else
			Destroy(this);
    }

	public void RegisterImpact(Vector3 position, Vector3 normal)
	{
		if (Game.Game_Mode == Game.Game_Modes.RECORD)
		{
			if (rr != null)
			{
				ImpactFrame impact = new ImpactFrame(position, normal);
				// The impact attaches to the second-to-last recorded frame, or to the only one.
				// With 5 frames the index is 3, with 1 frame it is 0, and with none it is -1,
				// which the bounds check rejects. A later impact on the same frame overwrites the
				// earlier one.
				int index = (rr.frames.Count - 2) < 0 ? rr.frames.Count - 1 : rr.frames.Count - 2;
				if (index >= 0 && index < rr.frames.Count)
				{
					Frame frame = rr.frames[index];
					if (frames.ContainsKey(frame))
					{
						frames[frame] = impact;
					}
					else
					{
						frames.Add(frame, impact);
					}
				}
			}
		}
	}


	public void Record(float time)
	{

	}

	public void Play(float time, bool animatorPaused, bool forced = false)
	{
		if (rr.GetFrame() >= rr.frames.Count)
			return;
		Frame frame = this.rr.frames[rr.GetFrame()];
		// timeR restarts at the first frame's timestamp and then adds the elapsed time. A forced
		// play never fires impacts.
		if (rr.GetFrame() == 0)
		{
			timeR = frame.TimeStamp;
		}
		else
			timeR += time;


		if (!forced && frames.ContainsKey(frame) && timeR > frame.TimeStamp)
		{
			ImpactFrame impact = frames[this.rr.frames[rr.GetFrame()]];
			this.mgr.DoImpact(impact.Position, impact.Normal);
		}
	}

	public void SetFrame(int value)
	{

	}
}
