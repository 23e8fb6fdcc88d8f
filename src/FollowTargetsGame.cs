using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Follows the targets game.
/// This training game uses sequential tasks, in where the user
/// enter in the trigger sequential with other trigger, in where every trigger is a especific task.
/// </summary>
public class FollowTargetsGame : BaseTrainingGame
{	
	public List<TriggerCallbacks> targets=new List<TriggerCallbacks>();// game mechanic, we setup it on the editor for every level
	
	#region BaseGame flow commands
	/// <summary>
	/// Use this for initialization
	/// </summary>
	protected override void Start ()
	{
		RegisterCallbacks();
		base.Start ();
		player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
		// The ball starts at the player's position and is owned by the player.
		Ball.transform.position = player.transform.position;
		Ball.SetOwner (player);
	}
	protected override void ResetGame ()
	{
		
		// Unlike the cone game, a reset here only re-centres the camera; targets are neither
		// rebuilt nor re-registered.
		cameraMgr.SetAtTarget ();
		
	}
	#endregion
	
	/// <summary>
	/// Registers the callbacks.
	/// </summary>
	private void RegisterCallbacks()
	{
		foreach (TriggerCallbacks  callback in targets)
			callback.OnEnterEvt += Callback_OnEnterEvt;
	}

	/// <summary>
	/// Raises the enter evt event.
	/// </summary>
	/// <param name="mono">Mono.</param>
	/// <param name="other">Other.</param>
	void Callback_OnEnterEvt (TriggerCallbacks mono, Collider other)
	{
		// Only the first remaining target counts, which enforces the order set in the editor;
		// touching a later one does nothing.
		if (mono==targets[0] && other.GetComponent<BasePlayer>())
		{		
			OnTargetReached(mono);				
		}
	}
	
	/// <summary>
	/// Raises the start game event. User start move the target
	/// </summary>
	public override void OnStartGame ()
	{
		base.OnStartGame ();
		player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
	}
	
	/// <summary>
	/// Raises the target reached event. We can not erase the targets in the editor, so we remove from the
	/// script and destroy the prefab, the current target is always the first.
	/// </summary>
	/// <param name="mono">Mono.</param>
	protected virtual void OnTargetReached(TriggerCallbacks mono)
	{
		// Removing the reached target makes the next one become targets[0].
		targets.Remove(mono);
		targets.TrimExcess();		
		mono.OnEnterEvt -= Callback_OnEnterEvt;		
		Destroy(mono.gameObject);		
		if (targets.Count==0)
		{
			OnFinishGame();
		}
	}
	
	/// <summary>
	/// Raises the finish game event.
	/// </summary>
	protected void OnFinishGame()
	{
		Finished = true;
		OnFinishGame(true,localization.GetLocalizatedKey("AcomplishLevel"));
	}
}
