/*
 * Keeps a Field's match clock in step over Unity networking and relays match actions to the
 * NetworkPlayer in `player`. On the server, Update sends the elapsed time each frame in tenths of
 * a second; clients overwrite their own clock with it. Most public methods just forward to
 * `player`. Five signal slots, each with a server copy and a client copy, back a handshake: a
 * WaitS coroutine resends its value until both copies reach it, and ResetSignal returns them to
 * SIGNAL0. InitField must run before ActiveNet, which toggles the objects InitField caches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkField : NetworkBehaviour
{
  public string MatchState = string.Empty;
  public Field field;
  public NetworkPlayer player;
  /// <summary>
  /// Filled by InitField; null until then.
  /// </summary>
  private MyNetworkTransform[] NetTransforms;
  private NetworkAnimator[] NetAnimators;
  public bool PauseServer;
  public bool PenaltyGoalInServer;
  public bool PenaltyGoalInClient;

  /// <summary>
  /// One server copy and one client copy per slot; this class only reads them and resets them to
  /// SIGNAL0.
  /// </summary>
  public NetworkField.SIGNAL Signal1InServer;
  public NetworkField.SIGNAL Signal1InClient;
  public NetworkField.SIGNAL Signal2InServer;
  public NetworkField.SIGNAL Signal2InClient;
  public NetworkField.SIGNAL Signal3InServer;
  public NetworkField.SIGNAL Signal3InClient;
  public NetworkField.SIGNAL Signal4InServer;
  public NetworkField.SIGNAL Signal4InClient;
  public NetworkField.SIGNAL Signal5InServer;
  public NetworkField.SIGNAL Signal5InClient;

  private void Awake()
  {
    // Falls back to a Field on the same GameObject when none was assigned.
    if (field == null)
    {
      field = GetComponent<Field>();
    }
  }

  void Update()
  {
    if (NetworkServer.active) {
      if (field != null && field.enabled) {
        // Time travels as whole tenths of a second, truncated: 93.47 s becomes 934 and clients
        // read 93.4 s. A ushort holds 65535, which is 6553.5 s.
        CmdSendData((ushort)(field.ElapsedTime * 10f));
      }
    }
  }

  public void CmdSendStopSpecialShoot(bool yes)
  {
    if (player != null)
    {
      player.CmdStopSpecialShoot(yes);
    }
  }


  [Command]
  private void CmdSendData(ushort time)
  {
    RpcClientReceiveData(time);
  }

  [ClientRpc]
  private void RpcClientReceiveData(ushort time)
  {
    // Only pure clients apply the value, since the server's own clock is the source.
    if (!NetworkServer.active && field != null && field.enabled)
    {
      field.ElapsedTime = time / 10f;
    }
  }

  /// <summary>
  /// Needs exactly two teams of exactly four players and compares the MatchState of each team's
  /// fourth player (index 3); any other shape gives false.
  /// </summary>
  public bool IsGameInSameState()
  {
    if (field != null && field.Teams.Length == 2 && field.Teams[0] != null && field.Teams[1] != null)
    {
      if (field.Teams[0].Players.Count == 4 && field.Teams[1].Players.Count == 4)
      {
        BasePlayer p1 = field.Teams[0].Players[3];
        BasePlayer p2 = field.Teams[1].Players[3];
        return p1.NetPlayer.MatchState == p2.NetPlayer.MatchState;
      }
    }
    return false;
  }

  /// <summary>
  /// Only CmdSendStopSpecialShoot checks `player` for null; this and the other forwarders need it
  /// assigned first.
  /// </summary>
  public void StartGame()
  {
    player.CmdStartGame();
  }

  public void OnGoal(int id, float meter)
  {
    // Distance goes as whole hundredths, truncated: 23.456 becomes 2345.
    player.CmdOnGoal(id, (ushort)(meter * 100));
  }

  public void CmdUnPause(bool pauseServer)
  {
    player.CmdUnPause(pauseServer);
  }

  public void CmdBackToMenu()
  {
    player.CmdBackToMenu();
  }

  public void CmdPauseGame(bool pauseServer)
  {
    player.CmdPauseGame(pauseServer);
  }

  public void CmdSetMatchState(string state)
  {
    player.CmdSetMatchState(state);
  }

  public void InitField()
  {
    // Caches only the objects that exist at this call; later ones are not included.
    NetTransforms = FindObjectsOfType<MyNetworkTransform>();
    NetAnimators = FindObjectsOfType<NetworkAnimator>();
  }

  public void CmdSetRandomSeed()
  {
    player.CmdGenerateRandomSeed();
  }

  public void ActiveNet(bool yes)
  {
    for (int i = 0; i < NetTransforms.Length; i++)
    {
      // Entries destroyed since caching compare equal to null under Unity's operator and are
      // skipped.
      if (NetTransforms[i] != null)
      {
        NetTransforms[i].enabled = yes;
      }
    }

    for (int i = 0; i < NetAnimators.Length; i++)
    {
      if (NetAnimators[i] != null)
      {
        NetAnimators[i].enabled = yes;
      }
    }
  }

  public void SendCancelReplay()
  {
    player.CmdCancelReplay();
  }

  public void SendPrepareToRecord()
  {
    player.CmdSendPrepareForRecord();
  }

  public void CmdSetGoalInPenalty()
  {
    player.CmdSetGoalInPenalty();
  }

  /// <summary>
  /// Declaration order matters because the WaitS coroutines compare values with &lt;. SIGNAL0 is
  /// the reset value.
  /// </summary>
  public enum SIGNAL
  {
    SIGNAL0,
    SIGNAL1,
    SIGNAL2,
    SIGNAL3,
  }

  public void Signal1(NetworkField.SIGNAL signal)
  {
    player.CmdSetSignal1(signal);
  }

  /// <summary>
  /// Sends once, then each frame while either copy is below the target: the server resends when the
  /// client copy lags, and a client resends when the server copy lags. Ends once both copies reach
  /// the target; for SIGNAL0 it ends at once. If a copy never rises, it runs indefinitely. Example:
  /// target SIGNAL2, server copy SIGNAL2, client copy SIGNAL1, so the server resends every frame
  /// until the client copy reaches SIGNAL2.
  /// </summary>
  public IEnumerator WaitS1(NetworkField.SIGNAL signal)
  {
    Signal1(signal);

    while (Signal1InClient < signal || Signal1InServer < signal)
    {
      if (NetworkServer.active)
      {
        if (Signal1InClient < signal)
        {
          Signal1(signal);
        }
      }
      else {
        if (Signal1InServer < signal)
        {
          Signal1(signal);
        }
      }
      yield return null;
    }
  }

  public void Signal2(NetworkField.SIGNAL signal)
  {
    player.CmdSetSignal2(signal);
  }

  /// <summary>
  /// Same handshake as WaitS1, on slot 2.
  /// </summary>
  public IEnumerator WaitS2(NetworkField.SIGNAL signal)
  {
    Signal2(signal);

    while (Signal2InClient < signal || Signal2InServer < signal)
    {
      if (NetworkServer.active)
      {
        if (Signal2InClient < signal)
        {
          Signal2(signal);
        }
      }
      else {
        if (Signal2InServer < signal)
        {
          Signal2(signal);
        }
      }
      yield return null;
    }
  }

  public void Signal3(NetworkField.SIGNAL signal)
  {
    player.CmdSetSignal3(signal);
  }

  /// <summary>
  /// Same handshake as WaitS1, on slot 3.
  /// </summary>
  public IEnumerator WaitS3(NetworkField.SIGNAL signal)
  {
    Signal3(signal);

    while (Signal3InClient < signal || Signal3InServer < signal)
    {
      if (NetworkServer.active)
      {
        if (Signal3InClient < signal)
        {
          Signal3(signal);
        }
      }
      else {
        if (Signal3InServer < signal)
        {
          Signal3(signal);
        }
      }
      yield return null;
    }
  }

  public void Signal4(NetworkField.SIGNAL signal)
  {
    player.CmdSetSignal4(signal);
  }

  /// <summary>
  /// Same handshake as WaitS1, on slot 4.
  /// </summary>
  public IEnumerator WaitS4(NetworkField.SIGNAL signal)
  {
    Signal4(signal);

    while (Signal4InClient < signal || Signal4InServer < signal)
    {
      if (NetworkServer.active)
      {
        if (Signal4InClient < signal)
        {
          Signal4(signal);
        }
      }
      else {
        if (Signal4InServer < signal)
        {
          Signal4(signal);
        }
      }
      yield return null;
    }
  }

  public void Signal5(NetworkField.SIGNAL signal)
  {
    player.CmdSetSignal5(signal);
  }

  /// <summary>
  /// Same handshake as WaitS1, on slot 5.
  /// </summary>
  public IEnumerator WaitS5(NetworkField.SIGNAL signal)
  {
    Signal5(signal);

    while (Signal5InClient < signal || Signal5InServer < signal)
    {
      if (NetworkServer.active)
      {
        if (Signal5InClient < signal)
        {
          Signal5(signal);
        }
      }
      else {
        if (Signal5InServer < signal)
        {
          Signal5(signal);
        }
      }
      yield return null;
    }
  }

  public void SendTeamStadistics(int index, TeamResults myTeam)
  {
    player.CmdSendTeamsStatistics(index, myTeam);
  }

  /// <summary>
  /// Changes only the local fields. A wait counts any value at or above its target as done, so
  /// without a reset a leftover higher value would end the slot's next wait at once.
  /// </summary>
  public void ResetSignal1()
  {
    Signal1InClient = NetworkField.SIGNAL.SIGNAL0;
    Signal1InServer = NetworkField.SIGNAL.SIGNAL0;
  }

  public void ResetSignal2()
  {
    Signal2InClient = NetworkField.SIGNAL.SIGNAL0;
    Signal2InServer = NetworkField.SIGNAL.SIGNAL0;
  }

  public void ResetSignal3()
  {
    Signal3InClient = NetworkField.SIGNAL.SIGNAL0;
    Signal3InServer = NetworkField.SIGNAL.SIGNAL0;
  }

  public void ResetSignal4()
  {
    Signal4InClient = NetworkField.SIGNAL.SIGNAL0;
    Signal4InServer = NetworkField.SIGNAL.SIGNAL0;
  }

  public void ResetSignal5()
  {
    Signal5InClient = NetworkField.SIGNAL.SIGNAL0;
    Signal5InServer = NetworkField.SIGNAL.SIGNAL0;
  }

  /// <summary>
  /// Stops the given bodies (zero velocity and spin, then sleep) and resets the animators. Both
  /// arrays and all their entries must be non-null.
  /// </summary>
  private void Reset(Rigidbody[] playersAndBall, NetworkAnimator[] animators)
  {
    for (int i = 0; i < playersAndBall.Length; i++)
    {
      playersAndBall[i].velocity = Vector3.zero;
      playersAndBall[i].angularVelocity = Vector3.zero;
      playersAndBall[i].Sleep();
    }

    for (int i = 0; i < animators.Length; i++)
    {
      animators[i].Reset();
    }
  }
}
