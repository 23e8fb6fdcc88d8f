/*
 * Mirrors six Animator parameters across the network. Every physics step, an instance whose player
 * is not flagged isANetNPJ reads them and sends them in a Command. The server relays them to every
 * client in a ClientRpc, and only instances flagged isANetNPJ write them into their own Animator.
 * Parameter names must match on both the reading and writing side.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings (channel = 1,sendInterval = 0.0166666f)]
public class NetworkAnimator : NetworkBehaviour {

	public BasePlayer player;
	public Animator animator;

	void Awake(){
		player = GetComponent<BasePlayer>();
	}
    void FixedUpdate ()
	{
		SendData();
	}
	
	void SendData(){
		//send data to the server
		if (player != null && player.Animator != null && !player.isANetNPJ){
			bool cb = player.Animator.GetBool("ControllingBall");
			float speed = player.Animator.GetFloat("Speed");
			bool keeper = player.Animator.GetBool("IsGoalKeeper");
			int stop = player.Animator.GetInteger("StopDirection");
			bool right = player.Animator.GetBool ("Right");
			bool inArea = player.Animator.GetBool ("IsInArea");
			CmdSyncronizeAnimation(cb,speed,keeper,stop,right,inArea);
		}
	}
	/// <summary>
	/// Clears only Speed; the other five parameters keep their values until the next relayed update
	/// overwrites them.
	/// </summary>
	public void Reset(){
		player.Animator.SetFloat("Speed", 0);
	}
	[Command]
	public void CmdSyncronizeAnimation(bool ControllingBall, float Speed, bool IsGoalKeeper, int StopDirection, bool Right, bool IsInArea){
		RpcSyncronizeAnimation(ControllingBall,Speed,IsGoalKeeper,StopDirection,Right,IsInArea);
	}


	[ClientRpc]
	public void RpcSyncronizeAnimation(bool ControllingBall, float Speed, bool IsGoalKeeper, int StopDirection, bool Right, bool IsInArea){
		//if the object is replicated
		if(player != null && player.Animator != null  && player.isANetNPJ){

			player.Animator.SetBool("ControllingBall",ControllingBall);
			player.Animator.SetFloat("Speed",Speed);

			player.Animator.SetBool("IsGoalKeeper",IsGoalKeeper);

			player.Animator.SetInteger("StopDirection",StopDirection);

			player.Animator.SetBool ("Right", Right);
			player.Animator.SetBool ("IsInArea", IsInArea);
		}
	}
}
