/*
 * Relays player actions and match events across the network. Each Cmd method runs on the server
 * and passes its arguments straight to a matching Rpc, which runs on every client, so every peer
 * applies the same change to its own copy of the player, ball, team or field. Awake caches the
 * sibling BasePlayer, MyNetworkTransform and the scene's NetworkField, and the Rpc bodies rely on
 * those references. CmdSpawnPlayer leads to CreatePlayer, which builds a player from JSON data,
 * and the player with index 3 also marks its team ready once a NetworkField exists. Signal, pause
 * and ball-data Rpcs write shared state held by NetworkField and the ball.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// Uses channel 0 with a send interval of 0.033 seconds, about thirty updates per second.
/// </summary>
[NetworkSettings(channel=0, sendInterval=0.033f)]
public class NetworkPlayer : NetworkBehaviour {
	public MyNetworkTransform Nettrans;
	public BasePlayer Player;
	public PlayerDataJSON PlayerData;
	public TeamDataJSON TeamData;
	public NetworkField field;
	/// <summary>
	/// Written only by RpcSetMatchState, so each client holds the last state any peer sent through
	/// CmdSetMatchState.
	/// </summary>
	public string MatchState;

	/// <summary>
	/// Every Cmd/Rpc pair below follows this shape: the Cmd does no work of its own, so the state
	/// change happens only when the Rpc reaches each client, including the host's.
	/// </summary>
	[Command(channel=0)]
	public void CmdSendTeamsStatistics(int index, TeamResults myTeam)
	{
		RpcSendTeamsStatistics(index, myTeam);
	}

	[ClientRpc(channel=0)]
	public void RpcSendTeamsStatistics(int index, TeamResults myTeam)
	{
		// index must be a valid position in Field.Teams; the received results replace that team's
		// statistics outright.
		Player.MyTeam.Field.Teams[index].teamStadistics = myTeam;
	}

	[Command(channel=0)]
	public void CmdCancelReplay()
	{
		RpcCancelReplay();
	}

	[ClientRpc(channel=0)]
	public void RpcCancelReplay()
	{
		field.field.CancelReplay();
	}

	[Command(channel=0)]
	public void CmdSendPrepareForRecord()
	{
		RpcSendPrepareForRecord();
	}

	[ClientRpc(channel=0)]
	public void RpcSendPrepareForRecord()
	{
		(Player as HumanPlayer).rp.PrepareToRecordAgain();
	}

	[Command(channel=0)]
	public void CmdDoTackle()
	{
		RpcDoTackle();
	}

	[ClientRpc(channel=0)]
	public void RpcDoTackle()
	{
		if (Player != null)
		{
			(Player as HumanGoalKeeper).DoTackle();
		}
	}

	[Command(channel=0)]
	public void CmdStopSpecialShoot(bool yes)
	{
		RpcStopSpecialShoot(yes);
	}

	[ClientRpc(channel=0)]
	public void RpcStopSpecialShoot(bool yes)
	{
		field.field.StopSpecialShoot = yes;
	}

	[Command(channel=0)]
	public void CmdBreak()
	{
		RpcBreak();
	}

	[ClientRpc(channel=0)]
	public void RpcBreak()
	{
		// Debug.Break pauses the Unity editor on every client that receives this.
		Debug.Break();
	}

	[Command(channel=0)]
	public void CmdActivateGoalKeeperBody(bool yes)
	{
		RpcActivateGoalKeeperBody(yes);
	}

	[ClientRpc(channel=0)]
	public void RpcActivateGoalKeeperBody(bool yes)
	{
		// The as-cast yields null for any player that is not a HumanGoalKeeper, so the call is
		// skipped for them.
		HumanGoalKeeper gk = Player as HumanGoalKeeper;
		if (gk != null)
		{
			gk.RealActivateGoalKeeper(yes);
		}
	}

	[Command(channel=0)]
	public void CmdSetOwner(NetworkInstanceId networkId)
	{
		RpcSetOwner(networkId);
	}

	[ClientRpc(channel=0)]
	public void RpcSetOwner(NetworkInstanceId networkId)
	{
		GameObject obj = null;
		BasePlayer pk = null;

		// An empty id means the ball has no owner, so the owner is cleared on every client.
		if (networkId.IsEmpty())
		{
			pk = null;
			Player.Ball.SetOwnerRpc(null);
		}
		else
		{
			// Turns the id into this client's local instance of the new owner.
			obj = ClientScene.FindLocalObject(networkId);
			pk = obj.GetComponent<BasePlayer>();
			Player.Ball.SetOwnerRpc(pk);

			HumanGoalKeeper gk = pk as HumanGoalKeeper;
			// Applies only to a goalkeeper inside its area that this client does not control. Its
			// own client handles the ball locally.
			if (gk != null && gk.IsInArea && !gk.NetPlayer.isLocalPlayer)
			{
				// In the keeper's local space, negative z lies behind its origin. For example, a
				// ball at local z = -0.5 passes the -0.4 check and is attached and snapped to
				// Player's AttachNode.
				var localPoint = gk.transform.InverseTransformPoint(Player.Ball.transform.position);
				if (localPoint.z < -0.4f)
				{
					Player.Ball.SetAttached();
					Player.Ball.netBall.position = Player.AttachNode.transform.position;
				}
			}
		}
	}

	/// <summary>
	/// Caches the references the Rpc bodies use. If no NetworkField exists yet, field stays null,
	/// and the signal and penalty Rpcs check for that.
	/// </summary>
	public void Awake()
	{
		Player = GetComponent<BasePlayer>();
		field = FindObjectOfType<NetworkField>();
		Nettrans = GetComponent<MyNetworkTransform>();
	}

	public override void OnStartLocalPlayer()
	{
		base.OnStartLocalPlayer();
		// Caches the IsANetNPJ result so later code, such as UsePowerUp, reads the flag instead of
		// calling again.
		Player.isANetNPJ = Player.IsANetNPJ();
		if (Player.isANetNPJ)
		{
			HumanPlayer a = Player as HumanPlayer;
			// A net-controlled player gets no selection UI. It is hidden and the reference
			// dropped.
			if (a.SelectionUI != null)
			{
				a.SelectionUI.gameObject.SetActive(false);
				a.SelectionUI = null;
			}
		}
	}

	public override void PreStartClient()
	{
		base.PreStartClient();
	}

	[Command(channel=0)]
	public void CmdSlide(float force, Vector3 target)
	{
		RpcSlide(force, target);
	}

	[ClientRpc(channel=0)]
	public void RpcSlide(float force, Vector3 target)
	{
		Player.Slide(force, target);
	}

	[Command(channel=0)]
	public void CmdShoot(Vector3 force, bool nextIsSuperShoot, int index)
	{
		RpcShoot(force, nextIsSuperShoot, index);
	}

	[ClientRpc(channel=0)]
	public void RpcShoot(Vector3 force, bool nextIsSuperShoot, int index)
	{
		Player.MyTeam.NextIsSuperShoot = nextIsSuperShoot;
		Player.Shoot(force, index);
	}

	[Command(channel=0)]
	public void CmdPassTo(NetworkInstanceId id, Vector3 toPassPosition, PassToTarget.PASS_TYPE type, bool isKickOff)
	{
		RpcPassTo(id, toPassPosition, type, isKickOff);
	}

	[ClientRpc(channel=0)]
	public void RpcPassTo(NetworkInstanceId id, Vector3 toPassPosition, PassToTarget.PASS_TYPE type, bool isKickOff)
	{
		BasePlayer pk = ClientScene.FindLocalObject(id).GetComponent<BasePlayer>();

		Player.PassTo(pk, toPassPosition, type, isKickOff);
	}

	[Command(channel=0)]
	public void CmdSpawnPlayer(short playerIndex, TeamTactics.TACTICS SelectedTactic, int teamIndex, TeamTactics.TEAM_SIDE TeamSide, string PlayerDatastr, string TeamDatastr)
	{
		RpcSpawn(playerIndex, SelectedTactic, teamIndex, TeamSide, PlayerDatastr, TeamDatastr);
	}

	[ClientRpc(channel=0)]
	public void RpcSpawn(short playerIndex, TeamTactics.TACTICS SelectedTactic, int teamIndex, TeamTactics.TEAM_SIDE TeamSide, string PlayerDatastr, string TeamDatastr)
	{
		CreatePlayer(playerIndex, SelectedTactic, teamIndex, TeamSide, PlayerDatastr, TeamDatastr);
	}

	/// <summary>
	/// Builds one player from JSON player and team data. It places the player under its team and
	/// home region, loads the character, sets its attributes, wires animation and equipment, and
	/// adds it to the team's player list.
	/// </summary>
	void CreatePlayer(short playerIndex, TeamTactics.TACTICS SelectedTactic, int teamIndex, TeamTactics.TEAM_SIDE TeamSide, string PlayerDatastr, string TeamDatastr)
	{
		PlayerData = JsonUtility.FromJson<PlayerDataJSON>(PlayerDatastr);
		TeamData = JsonUtility.FromJson<TeamDataJSON>(TeamDatastr);

		var assetBundle = new List<AssetBundle>();

		Field matchField = FindObjectOfType<Field>();

		// Gets the position layout for this side and tactic. playerIndex must index into it, and
		// its HomeRegionIndex chooses the field region.
		PlayerPositionData[] pData = TeamTactics.GetTactic(TeamSide, SelectedTactic, null);

		int rindex = pData[playerIndex].HomeRegionIndex;
		Transform region = matchField.GetRegionTransform(rindex);

		Team team = matchField.Teams[teamIndex];
		transform.parent = team.transform;

		BasePlayer player = GetComponent<BasePlayer>();

		player.Category = this.PlayerData.Category;
		player.HomeRegion = region;

		IAPlayer piaux = player as IAPlayer;

		piaux.IAIndexForUpdate = playerIndex;

		float auxFury = PlayerData.Fury;
		float auxConstrol = PlayerData.Control;
		// A stored performance record for this player id overrides the JSON performance.
		PerformanceData pd = StoryModeData.Singleton.GetPlayerPerformance(PlayerData.Id);
		float auxPerformance = pd != null ? pd.Performance : PlayerData.Performance;
		float auxPassPrecision = PlayerData.PassPrecision;
		float auxShootPrecision = PlayerData.ShootPrecision;
		float auxVelocity = PlayerData.Velocity;
		float auxShootPotency = PlayerData.ShootPotency;

		if (PlayerData.FirstName == "Shamek")
		{
			auxFury += StoryModeData.Singleton.ShamekData.Fury;
			auxConstrol += StoryModeData.Singleton.ShamekData.Control;
			auxPerformance += StoryModeData.Singleton.ShamekData.Performance;
			auxPassPrecision += StoryModeData.Singleton.ShamekData.PassPrecision;
			auxShootPrecision += StoryModeData.Singleton.ShamekData.ShootPrecision;
			auxVelocity += StoryModeData.Singleton.ShamekData.Velocity;
			auxShootPotency += StoryModeData.Singleton.ShamekData.ShootPotency;
		}

		// assetBundle is passed by ref here and again to GenerateTeamEquipation, so both calls
		// share one list.
		player.LoadCharacter(ref assetBundle, PlayerData, playerIndex);

		// Teams not controlled by the AI get +0.2 on every attribute except performance. For
		// example, fury 0.5 becomes 0.7 for such a team and stays 0.5 for an AI team.
		piaux.SetupFury(team.TeamControl == Team.TEAM_CONTROL.TC_IA ? auxFury : auxFury + 0.2f);
		piaux.SetupControl(team.TeamControl == Team.TEAM_CONTROL.TC_IA ? auxConstrol : auxConstrol + 0.2f);
		piaux.SetupPerformance(team.TeamControl == Team.TEAM_CONTROL.TC_IA ? auxPerformance : auxPerformance);
		piaux.SetupPassPrecision(team.TeamControl == Team.TEAM_CONTROL.TC_IA ? auxPassPrecision : auxPassPrecision + 0.2f);
		piaux.SetupShootPrecision(team.TeamControl == Team.TEAM_CONTROL.TC_IA ? auxShootPrecision : auxShootPrecision + 0.2f);
		piaux.SetupVelocity(team.TeamControl == Team.TEAM_CONTROL.TC_IA ? auxVelocity : auxVelocity + 0.2f);
		piaux.SetupShootPotency(team.TeamControl == Team.TEAM_CONTROL.TC_IA ? auxShootPotency : auxShootPotency + 0.2f);

		SkinnedMeshRenderer smr = GetComponentInChildren<SkinnedMeshRenderer>();
		
		player.MyTeam = team;
		player.RegisterToTeamMail();

		name = PlayerData.FirstName;
		TextMesh[] tmesh = player.GetComponentsInChildren<TextMesh>();
		foreach (TextMesh tm in tmesh)
		{
			tm.text = name;
		}

		Animator anima = player.Animator;

		NetworkAnimator na = GetComponent<NetworkAnimator>();
		na.animator = anima;
		anima.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		// Only player index 0 animates in the physics step. All others use the normal update.
		anima.updateMode = playerIndex == 0 ? AnimatorUpdateMode.AnimatePhysics : AnimatorUpdateMode.Normal;

		team.Players.Add(player);

		TeamUtils.GenerateTeamEquipation(smr, TeamData, PlayerData, ref assetBundle);
		// The health indicator uses the raw JSON performance, not the adjusted value passed to
		// SetupPerformance.
		piaux.SetHealthIndicator(PlayerData.Performance);

		// Only player index 3 links the ball's AuxPlayer to this component and starts the
		// readiness wait. For team 0 it also sets its steering target to the origin.
		if (playerIndex == 3)
		{
			Player.Ball.netBall.AuxPlayer = this;
			if (teamIndex == 0)
			{
				player.Steering.SetTarget(Vector3.zero);
			}

			StartCoroutine(WaitToNetworkField(team));
		}
	}

	/// <summary>
	/// Polls once per frame until a NetworkField exists, then calls PreparedOnNet. The yield comes
	/// before the check, so it waits at least one frame even when the field already exists.
	/// </summary>
	IEnumerator WaitToNetworkField(Team MyTeam)
	{
		var netField = null as NetworkField;
		do
		{
			netField = FindObjectOfType<NetworkField>();
			yield return null;
		}
		while (netField == null);
		
		MyTeam.PreparedOnNet();
	}

	[Command(channel=0)]
	public void CmdGenerateRandomSeed()
	{
		// The server takes a seed from the clock's ticks, truncated to int. Every client seeds
		// UnityEngine.Random with that same value, so their random sequences match as long as they
		// draw in the same order.
		int value = (int)System.DateTime.Now.Ticks;
		RpcGenerateRandomSeed(value);
	}

	[ClientRpc(channel=0)]
	public void RpcGenerateRandomSeed(int value)
	{
		UnityEngine.Random.InitState(value);
	}

	[Command(channel=0)]
	public void CmdUsePowerUp(string powerUpType, float intensity)
	{
		RpcUsePowerUp(powerUpType, intensity);
	}

	[ClientRpc(channel=0)]
	public void RpcUsePowerUp(string powerUpType, float intensity)
	{
		UsePowerUp(powerUpType, intensity);
	}
	
	private void UsePowerUp(string powerUpType, float intensity)
	{
		// Resolves the name sent over the network. Names that resolve to no type, or to a type not
		// derived from BasePowerUp, are ignored.
		System.Type type = System.Type.GetType(powerUpType);
		if (type == null || !typeof(BasePowerUp).IsAssignableFrom(type))
		{
			return;
		}
		// Net-controlled players use the power-up with no finish callback. Other players pass one
		// to their power-up UI manager.
		if (Player.isANetNPJ)
		{
			HumanFieldPlayer h = Player as HumanFieldPlayer;
			h.MyTeam.PowerUpMgr.UsePowerUp(h, type, null);
			// ToString gives the full type name, so this matches only a KinesisBall_PowerUp type
			// in the global namespace. A negative intensity skips the button press.
			if (type.ToString() == "KinesisBall_PowerUp" && intensity >= 0)
			{
				h.OnPressButton0(intensity);
			}
		}
		else
		{
			HumanFieldPlayer h = Player as HumanFieldPlayer;
			h.MyTeam.PowerUpMgr.UsePowerUp(h, type, new BasePowerUp.OnFinishPowerUp(h.powerUpUIMgr.OnFinishToUsePowerUp));
			if (type.ToString() == "KinesisBall_PowerUp" && intensity >= 0)
			{
				h.OnPressButton0(intensity);
			}
		}
	}

	[Command]
	public void CmdStartGame()
	{
		RpcStartGame();
	}

	[ClientRpc]
	public void RpcStartGame()
	{
		// Starts the match on each client, then resets signals 1 to 3 when a NetworkField is
		// linked.
		Player.MyTeam.Field.RealStartGame();
		if (Player.MyTeam.Field.netField != null)
		{
			Player.MyTeam.Field.netField.ResetSignal1();
			Player.MyTeam.Field.netField.ResetSignal2();
			Player.MyTeam.Field.netField.ResetSignal3();
		}
	}

	[Command]
	public void CmdStartPenalty()
	{
		RpcStartPenalty();
	}

	[ClientRpc]
	public void RpcStartPenalty()
	{
		// Resets only signals 4 and 5, and only when a NetworkField is linked.
		if (Player.MyTeam.Field.netField != null)
		{
			Player.MyTeam.Field.netField.ResetSignal4();
			Player.MyTeam.Field.netField.ResetSignal5();
		}
	}

	[Command]
	public void CmdOnGoal(int id, ushort meter)
	{
		RpcOnGoal(id, meter);
	}

	[ClientRpc]
	public void RpcOnGoal(int id, ushort meter)
	{
		// id chooses the team whose goal is passed. meter is sent in hundredths, so 250 arrives as
		// 2.5.
		Player.MyTeam.Field.FieldOnGoal(Player.MyTeam.Field.Teams[id].MyGoal, meter / 100.0f);
	}

	[Command]
	public void CmdUnPause(bool pauseServer)
	{
		RpcUnPause(pauseServer);
	}

	[ClientRpc]
	public void RpcUnPause(bool pauseServer)
	{
		//The condition is to prevent that two clients call toUnpause
		if (field.PauseServer == pauseServer)
		{
			SettingsInGame sig = FindObjectOfType<SettingsInGame>();
			if (sig != null)
			{
				sig.BackToGame();
			}
		}
	}


	[Command]
	public void CmdBackToMenu()
	{
		RpcBackToMenu();
	}

	[ClientRpc]
	public void RpcBackToMenu()
	{
		SettingsInGame sig = FindObjectOfType<SettingsInGame>();
		if (sig != null)
		{
			sig.BackToMenu();
		}
	}


	[Command]
	public void CmdPauseGame(bool pauseServer)
	{
		RpcPauseGame(pauseServer);
	}

	[ClientRpc]
	public void RpcPauseGame(bool pauseServer)
	{
		// Records which side asked for the pause. RpcUnPause compares against this value before
		// resuming.
		field.PauseServer = pauseServer;
		SettingsInGameButton pauseIngameButton = FindObjectOfType<SettingsInGameButton>();
		if (pauseIngameButton != null)
		{
			//Doing this to communicate the other client that the player wants to pause
			pauseIngameButton.SetPause();
		}
	}

	[Command]
	public void CmdSetMatchState(string state)
	{
		RpcSetMatchState(state);
	}

	[ClientRpc]
	public void RpcSetMatchState(string state)
	{
		MatchState = state;
	}

	[Command]
	public void CmdSetGoalInPenalty()
	{
		RpcSetGoalInPenalty();
	}
	
	[ClientRpc]
	public void RpcSetGoalInPenalty()
	{
		if (field!=null)
		{
			field.field.penaltyState.BeginNextPenalty();
		}
	}

	[Command]
	public void CmdSetSignal1(NetworkField.SIGNAL signal)
	{
		RpcSetSignal1(signal);
	}
	
	[ClientRpc]
	public void RpcSetSignal1(NetworkField.SIGNAL signal)
	{
		if (field!=null)
		{
			// Sends the signal to the InServer slot when this object is the host's own player seen
			// on the host, or any remote player seen on a pure client. Otherwise it goes to the
			// InClient slot. So a signal sent from the host's player object lands in
			// Signal1InServer on every peer. Signals 2 to 5 below use the same rule.
			if ((NetworkServer.active && base.isLocalPlayer) || (!NetworkServer.active && !base.isLocalPlayer))
			{
				field.Signal1InServer = signal;
			}
			else
			{
				field.Signal1InClient = signal;
			}
		}
	}

	[Command]
	public void CmdSetSignal2(NetworkField.SIGNAL signal)
	{
		RpcSetSignal2(signal);
	}

	[ClientRpc]
	public void RpcSetSignal2(NetworkField.SIGNAL signal)
	{
		if (field!=null)
		{
			if ((NetworkServer.active && base.isLocalPlayer) || (!NetworkServer.active && !base.isLocalPlayer))
			{
				field.Signal2InServer = signal;
			}
			else
			{
				field.Signal2InClient = signal;
			}
		}
	}

	[Command]
	public void CmdSetSignal3(NetworkField.SIGNAL signal)
	{
		RpcSetSignal3(signal);
	}

	[ClientRpc]
	public void RpcSetSignal3(NetworkField.SIGNAL signal)
	{
		if (field!=null)
		{
			if ((NetworkServer.active && base.isLocalPlayer) || (!NetworkServer.active && !base.isLocalPlayer))
			{
				field.Signal3InServer = signal;
			}
			else
			{
				field.Signal3InClient = signal;
			}
		}
	}

	[Command]
	public void CmdSetSignal4(NetworkField.SIGNAL signal)
	{
		RpcSetSignal4(signal);
	}

	[ClientRpc]
	public void RpcSetSignal4(NetworkField.SIGNAL signal)
	{
		if (field!=null)
		{
			if ((NetworkServer.active && base.isLocalPlayer) || (!NetworkServer.active && !base.isLocalPlayer))
			{
				field.Signal4InServer = signal;
			}
			else
			{
				field.Signal4InClient = signal;
			}
		}
	}

	[Command]
	public void CmdSetSignal5(NetworkField.SIGNAL signal)
	{
		RpcSetSignal5(signal);
	}

	[ClientRpc]
	public void RpcSetSignal5(NetworkField.SIGNAL signal)
	{
		if (field!=null)
		{
			if ((NetworkServer.active && base.isLocalPlayer) || (!NetworkServer.active && !base.isLocalPlayer))
			{
				field.Signal5InServer = signal;
			}
			else
			{
				field.Signal5InClient = signal;
			}
		}
	}

	[Command]
	public void CmdSetBallData(uint HalfPosition, uint HalfPositionVelocity, uint HalfVelocity)
	{
		RpcSetBallData(HalfPosition, HalfPositionVelocity, HalfVelocity);
	}

	[ClientRpc]
	public void RpcSetBallData(uint HalfPosition, uint HalfPositionVelocity, uint HalfVelocity)
	{
		// Each uint decodes to a vector whose y is 0. The position-velocity value carries the
		// position's height in x and the velocity's height in z, and these are copied into y
		// before the ball is updated.
		Vector3 myPosition = MyNetworkTransform.DecodeVector2FromUint(HalfPosition, 0f);
		Vector3 myPosVelocity = MyNetworkTransform.DecodeVector2FromUint(HalfPositionVelocity, 0f);
		Vector3 myVelocity = MyNetworkTransform.DecodeVector2FromUint(HalfVelocity, 0f);

		myPosition.y = myPosVelocity.x;
		myVelocity.y = myPosVelocity.z;

		Player.Ball.netBall.SetBallData(myPosition, myVelocity);
	}
}
