/*
 * Works as a stopwatch that adds up scaled frame time and physics time separately. Start registers
 * the timer with TimeMgr and then resets it. Disabling it stops both totals and zeroes the last
 * deltas. Reset clears the totals and deltas and sets the multiplier back to 1.
 */
using UnityEngine;

public class Timer : MonoBehaviour {
	
	public float TotalTime=0;
	public float TotalFixedTime=0;
	
	public float DeltaTime=0;
	public float FixedDeltaTime=0;
	
	public string TimerName="DefaultTimer";
	public string Group="DefaultGroup";
	
	public float TimeMultiplier=1.0f;
	
	public void CopyValues(Timer timer)
	{
		TimerName = timer.TimerName;
		TotalTime = timer.TotalTime;
		TotalFixedTime =  timer.TotalFixedTime;
		
		DeltaTime = timer.DeltaTime;
		FixedDeltaTime = timer.FixedDeltaTime;
		
		TimeMultiplier = timer.TimeMultiplier;
		
		// enabled is copied so that a timer moved onto the manager stays paused if it was paused.
		// Group is not copied here.
		enabled = timer.enabled;
	}

	protected void OnDestroy()
	{
		if(TimeMgr.ExistInstance())
		{
			TimeMgr.Instance().UnRegisterTimerAndCheck(TimerName,this);			
		}
	}
	
	protected void Awake () {
	}
	
	protected void Start()
	{
		TimeMgr.Instance().RegisterTimer(TimerName,this);
		Reset();
	}
	
	public void Reset()
	{
		TotalTime=0;
		TotalFixedTime=0;
		
		DeltaTime=0;
		FixedDeltaTime=0;
		
		TimeMultiplier=1.0f;
	}
	
	// Update is called once per frame
	protected void Update () {
		// With a multiplier of 0.5 and a frame delta of 0.02, DeltaTime is 0.01, and TotalTime
		// grows by 0.01.
		DeltaTime = TimeMultiplier*Time.deltaTime;
		TotalTime+=DeltaTime;
	}
	
	
	protected void FixedUpdate()
	{
		FixedDeltaTime = TimeMultiplier*Time.fixedDeltaTime;
		TotalFixedTime+=FixedDeltaTime;
	}
	
	
	protected void OnDisable()
	{
		FixedDeltaTime = 0;
		DeltaTime = 0;
	}
}
