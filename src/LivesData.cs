/*
 * Counts lives regenerated since the last lost life and returns the seconds until the next one.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LivesData {
	public int nLives;
	public string LastLostLive;
	
	public int GetLivesSinceLastLostLive (ref float remainingTime)
	{
		if (!string.IsNullOrEmpty (LastLostLive)) {
			DateTime lastLive = DateTime.Parse (LastLostLive);
			DateTime now = DateTime.Now;
			TimeSpan diff = now.Subtract (lastLive);
			
			// With 240 minutes per life and 500 minutes elapsed, this returns 2 and leaves 13200
			// seconds remaining.
			int minutes = (int)diff.TotalMinutes;
			int seg = (int)diff.TotalSeconds % (LivesMgr.numMinutsperLive * 60);
			remainingTime = (LivesMgr.numMinutsperLive * 60) - seg;
			return minutes / LivesMgr.numMinutsperLive;
		}
		return 0;
	}
}
