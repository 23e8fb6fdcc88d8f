/*
 * Keeps one registry of named Timer components. All of them live on the manager's own GameObject
 * and are indexed by name in Timers and by group in groups. Instance() creates a "TimeMgr" object
 * when none exists. A TimeMgr that wakes later takes over: it copies the older one's timers,
 * removes them and destroys the old component. Timers register themselves in Start and unregister
 * in OnDestroy. Calls that name an unknown timer or group do nothing.
 */
using UnityEngine;
using System.Collections.Generic;


public class TimeMgr : MonoBehaviour 
{
	protected static TimeMgr timeMgr;
	public Dictionary<string,Timer> Timers = new Dictionary<string,Timer>();	
	public Dictionary<string, List<Timer> > groups = new Dictionary<string, List<Timer>>(); 
	
	public static TimeMgr Instance()
	{
		if(timeMgr == null)
		{
			GameObject go = new GameObject("TimeMgr");
			timeMgr = go.AddComponent<TimeMgr>();
		}
		return timeMgr;
	}

	private void CopyTimeMgr(TimeMgr another)
	{
		foreach(string key in another.Timers.Keys)
		{
			AddTimer(key,another.Timers[key].Group);
			Timer gotTimer = GetTimer(key);
			
			if(gotTimer != null)
				gotTimer.CopyValues(another.Timers[key]);
		}
	}

	void Awake()
	{
		// Instance() does not create an object here, because ExistInstance already showed one
		// exists.
		if(ExistInstance() && Instance()!=this)
		{
			TimeMgr pastInstance = timeMgr;
			timeMgr = this;

			CopyTimeMgr(pastInstance);
			pastInstance.RemoveAllTimers();
			DestroyImmediate(pastInstance);
		}
		else if(timeMgr == null)
		{
			timeMgr = this;
		}
	}

	public static bool ExistInstance()
	{
		return timeMgr != null;
	}	
	
	/// <summary>
	/// A duplicate name returns false and leaves the existing timer unchanged. The new component's
	/// own Start later calls RegisterTimer again and hits the same-component case.
	/// </summary>
	public bool AddTimer(string timerName,string group)
	{
		if(!Timers.ContainsKey(timerName))
		{
			Timer timer = gameObject.AddComponent<Timer>();
			
			timer.TimerName = timerName;
			timer.Group = group;
			
			RegisterTimer(timerName,timer);
			return true;
		}
		return false;
	}
	
	public void RemoveTimer(string timerName)
	{
		if(Timers.ContainsKey(timerName))
		{
			Timer timer = Timers[timerName];
			Timers.Remove(timerName);
			// Destroy is deferred to the end of the frame, and the name is removed at once. The
			// group list is not touched here.
			Destroy(timer);
		}
	}
	
	public static bool IsInList(List<Timer> timersList, Timer timer)
	{
		return timersList.IndexOf(timer)>=0;
	}
	
	public bool RegisterTimer(string timerName, Timer timer)
	{
		if(!Timers.ContainsKey(timerName))
		{
			// A timer on another object is not stored. A copy with the same name, group and values
			// is added to this object, and the original is destroyed immediately. The copy
			// registers itself in its own Start.
			if(timer.gameObject != this.gameObject)
			{
				UnRegisterTimer(timerName);
				Timer newTimer = gameObject.AddComponent<Timer>();
				newTimer.TimerName = timer.TimerName;
				newTimer.Group = timer.Group;
				newTimer.CopyValues(timer);
				
				DestroyImmediate(timer);
				return true;
			}

			Timers.Add(timerName,timer);
			RegisterTimerToGroup(timer);
			return true;
		}
		
		// Registering the same component again returns true. A different component whose name is
		// taken is pulled from its group and destroyed, and the call returns false.
		if(Timers[timerName] == timer)
			return true;
		
		UnRegisterTimerFromGroup(timer);
		Destroy(timer);
		return false;
	}
	
	public void UnRegisterTimer(string timerName)
	{
		if(Timers.ContainsKey(timerName))
		{
			Timer timer = GetTimer(timerName);
			UnRegisterTimerFromGroup(timer);
			Timers.Remove(timerName);
		}
	}
	
	/// <summary>
	/// The identity check stops a destroyed duplicate from unregistering the component that really
	/// owns the name.
	/// </summary>
	public void UnRegisterTimerAndCheck(string timerName, Timer timer)
	{
		if(Timers.ContainsKey(timerName) && timer == Timers[timerName])
		{
			UnRegisterTimerFromGroup(timer);
			Timers.Remove(timerName);
		}
	}
	
	public Timer GetTimer(string timerName)
	{
		if(Timers.ContainsKey(timerName))
		{
			return Timers[timerName];
		}
		return null;
	}
	
	public void ResetTimer(string timerName)
	{
		if(Timers.ContainsKey(timerName))
		{
			Timers[timerName].Reset();
		}
	}
	
	public void PauseTimer(string timerName)
	{
		if(Timers.ContainsKey(timerName))
		{
			Timers[timerName].enabled=false;
		}
	}
	
	public void StartTimer(string timerName)
	{
		if(Timers.ContainsKey(timerName))
		{
			Timers[timerName].enabled=true;
		}
	}
	
	public void SetTimerMultiplier(string timerName,float multiplier)
	{
		if(Timers.ContainsKey(timerName))
		{
			Timers[timerName].TimeMultiplier = multiplier;
		}
	}
	
	/// <summary>
	/// Reset also sets the multiplier back to 1 before the timer is disabled.
	/// </summary>
	public void StopTimer(string timerName)
	{
		if(Timers.ContainsKey(timerName))
		{
			
			Timers[timerName].Reset();
			Timers[timerName].enabled = false;
		}
	}
	
	/// <summary>
	/// A snapshot of the keys, so that RemoveTimer and UnRegisterTimer can change Timers while the
	/// callers loop over the names.
	/// </summary>
	protected List<string> GetTimerNames()
	{
		List<string> names= new List<string>();
		
		foreach(string timerName in Timers.Keys)
		{
			names.Add(timerName);
		}
		
		return names;
	}

	public void RemoveAllTimers()
	{
		List<string> list = GetTimerNames();
		foreach(string name in list)
		{
			RemoveTimer(name);	
		}
	}
	
	public void UnRegisterAllTimers()
	{
		List<string> list = GetTimerNames();
		foreach(string name in list)
		{
			UnRegisterTimer(name);	
		}
	}
	
	/// <summary>
	/// These loops iterate Keys directly, which works because the per-timer calls change Timer
	/// state, not dictionary membership.
	/// </summary>
	public void ResetAllTimers()
	{
		foreach(string key in Timers.Keys)
		{
			ResetTimer(key);
		}
	}

	public void PauseAllTimers()
	{
		foreach(string key in Timers.Keys)
		{
			PauseTimer(key);
		}		
	}
	
	public void StartTimers()
	{
		foreach(string key in Timers.Keys)
		{
			StartTimer(key);
		}
	}

	public void StopAllTimer()
	{
		foreach(string key in Timers.Keys)
		{
			StopTimer(key);
		}
	}
	
	
	public void SetAllTimersMultiplier(float multiplier)
	{
		foreach(string key in Timers.Keys)
		{
			SetTimerMultiplier(key,multiplier);
		}
	}
	

	/// <summary>
	/// A group's list is created with its first timer; adding the same timer twice is ignored.
	/// </summary>
	public void RegisterTimerToGroup(Timer timer)
	{
		if(groups.ContainsKey(timer.Group))
		{
			List<Timer> timers = groups[timer.Group];
			
			if(!IsInList(timers,timer))
			{
				timers.Add(timer);
			}
		}
		else
		{
			List<Timer> timers = new List<Timer>();
			timers.Add(timer);
			groups.Add(timer.Group,timers);
		}
	}
	
	/// <summary>
	/// A list left empty stays in groups under its name.
	/// </summary>
	public void UnRegisterTimerFromGroup(Timer timer)
	{
		if(groups.ContainsKey(timer.Group))
		{
			List<Timer> timers = groups[timer.Group];
			if(IsInList(timers,timer))
			{
				timers.Remove(timer);
				timers.TrimExcess();
			}
		}
	}
	
	public void StartGroup(string groupName)
	{
		if(groups.ContainsKey(groupName))
		{
			List<Timer> timers = groups[groupName];
			foreach(Timer timer in timers)
			{
				StartTimer(timer.TimerName);		
			}
		}
	}
	
	public void PauseGroup(string groupName)
	{
		if(groups.ContainsKey(groupName))
		{
			List<Timer> timers = groups[groupName];
			foreach(Timer timer in timers)
			{
				PauseTimer(timer.TimerName);		
			}
		}
	}
	
	public void StopGroup(string groupName)
	{
		if(groups.ContainsKey(groupName))
		{
			List<Timer> timers = groups[groupName];
			foreach(Timer timer in timers)
			{
				StopTimer(timer.TimerName);		
			}
		}
	}
	
	public void SetGroupMultiplier(string groupName, float multiplier)
	{
		if(groups.ContainsKey(groupName))
		{
			List<Timer> timers = groups[groupName];
			foreach(Timer timer in timers)
			{
				SetTimerMultiplier(timer.TimerName,multiplier);		
			}
		}
	}
}
