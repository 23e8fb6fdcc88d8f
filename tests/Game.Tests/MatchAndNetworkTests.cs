/*
 * Runs the penalty shootout, the replay, the ball's forecast, the training launch and the LAN host
 * and client through the game's own components, each test resetting shared state with
 * StandInLoop.Reset or Boot.Run first. Frames are advanced by hand with StandInLoop.RunFrames, so
 * each test chooses when Start, Update and network callbacks get their turn. Static state such as
 * Game.Game_Mode, GameSetup and BaseScene.game_context carries over between tests, which is why
 * the replay test puts Game_Mode back to Waiting at its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static Boot;
using Object = UnityEngine.Object;

/// <summary>
/// The match (penalties, replays), the training launch and the LAN multiplayer, driven through the game's own
/// classes as far as the stand-in reaches without the match scene, the level prefabs, physics or a peer.
/// </summary>
public class MatchAndNetworkTests
{
    // ---- 21: the match's penalties and replay ----

    /// <summary>Kicks alternate, the local side first ('1' scores, '0' misses), as PenaltyState reports them.</summary>
    [Theory]
    [InlineData("1110101", 7, true)]              // 4-1 with two visitor kicks left: decided early
    [InlineData("111111111101", 12, false)]       // sudden death: the visitor scores, the local missed
    [InlineData("1111111111110010", 16, true)]    // sudden death goes on while each round is level
    public void APenaltyShootoutEndsWhenOneSideCanNoLongerCatchUp(string kicks, int decidedAtKick, bool localWins)
    {
        // Clears the frame loop and its objects so no earlier test's components take part in this
        // shootout.
        StandInLoop.Reset();
        var penalties = new GameObject("Penalties").AddComponent<PenaltyResultMgr>();
        int decidedAt = 0;
        bool? winner = null;
        // The callback stores the winner; its arrival is the only sign the shootout is decided,
        // and it also ends the loop below.
        penalties.onFinishPenalties = (mgr, winnerIsLocal) => winner = winnerIsLocal;

        // Even indices are local kicks and odd ones visitor kicks. For "1110101" the local side
        // scores kicks 1, 3, 5 and 7 and the visitor only kick 2, giving 4-1 after seven kicks.
        // With two kicks left the visitor can reach 3 at most, so the winner is set at i = 6 and
        // decidedAt becomes 7.
        for (int i = 0; i < kicks.Length && winner == null; i++)
        {
            if (i % 2 == 0)
                penalties.SetLocalResult(kicks[i] == '1');
            else
                penalties.SetVisitorResult(kicks[i] == '1');
            // Checked right after each kick, so decidedAt holds the 1-based kick that decided the
            // shootout. It stays 0 if the string runs out first, and the first assertion then
            // fails.
            if (winner != null)
                decidedAt = i + 1;
        }

        Assert.Equal(decidedAtKick, decidedAt);
        Assert.Equal(localWins, winner);
    }

    [Fact]
    public void ARecordedPlayerComesBackFrameByFrameOnReplayAndTheReplayEnds()
    {
        StandInLoop.Reset();
        // Recording is done in the Waiting mode; the mode is changed to WaitingToReplay before
        // playback.
        Game.Game_Mode = Game.Game_Modes.Waiting;
        var replay = new GameObject("Replay").AddComponent<ReplayPlayer>();
        var player = new GameObject("Player");
        var record = player.AddComponent<ReplayRecord>();
        Animator animator = record.animasyon = player.AddComponent<Animator>();
        // One frame lets the new ReplayRecord and Animator go through a frame before
        // PrepareToRecordAgain starts the recording.
        StandInLoop.RunFrames(1);

        replay.PrepareToRecordAgain();
        // Five frames are recorded: frame i has the player at x = i and Speed = i, and the Kick
        // trigger is fired and handed to ManageTrigger on frame 2.
        for (int i = 0; i < 5; i++)
        {
            player.transform.position = new Vector3(i, 0, 0);
            animator.SetFloat("Speed", i);
            if (i == 2)
            {
                animator.SetTrigger("Kick");
                record.ManageTrigger("Kick");
            }
            StandInLoop.RunFrames(1);
        }
        Game.Game_Mode = Game.Game_Modes.WaitingToReplay;
        // Moves the player and its Speed away from anything recorded, so the assertions below can
        // only pass if the replay writes them back.
        player.transform.position = new Vector3(100, 0, 0);
        animator.SetFloat("Speed", 100);
        animator.ResetTrigger("Kick");

        // ForceFrame(0) applies frame 0 at once, putting the player back at the origin before any
        // frame is run.
        replay.ForceFrame(0);
        Assert.Equal(Vector3.zero, player.transform.position);
        replay.SetFrame(0);
        replay.Play();
        // Each frame run advances the replay by one recorded frame, so frame i gives x = i and
        // Speed = i. Kick reads true from frame 2 on, where it was fired, and the mode stays PLAY
        // until the last frame has been shown.
        for (int i = 1; i < 5; i++)
        {
            Assert.Equal(Game.Game_Modes.PLAY, Game.Game_Mode);
            StandInLoop.RunFrames(1);
            Assert.Equal(new Vector3(i, 0, 0), player.transform.position);
            Assert.Equal(i, animator.GetFloat("Speed"));
            Assert.Equal(i >= 2, animator.GetBool("Kick"));
        }
        Assert.Equal(Game.Game_Modes.END, Game.Game_Mode);

        // Played again, the replay slider seeks: the next frame shows the frame after the one chosen.
        var slider = new GameObject("Slider").AddComponent<ReplaySlider>();
        slider.Replay = replay;
        replay.Play();
        // Seeking to 1 followed by one frame shows recorded frame 2, at x = 2.
        slider.OnReplaySlider(1);
        StandInLoop.RunFrames(1);
        Assert.Equal(new Vector3(2, 0, 0), player.transform.position);
        // Game_Mode is static, so it is put back to Waiting for the tests that follow.
        Game.Game_Mode = Game.Game_Modes.Waiting;
    }

    [Fact]
    public void FloorFrictionShortensWhereTheBallIsForeseen()
    {
        StandInLoop.Reset();
        var go = new GameObject("Ball");
        // The ball is kept inactive while its components are added, so the trail is assigned
        // before the components' Awake and OnEnable run when it is activated.
        go.SetActive(false);
        go.AddComponent<SphereCollider>();
        go.AddComponent<Rigidbody>();
        FieldBall ball = go.AddComponent<FieldBall>();
        ball.trail = Child<TrailRenderer>(go, "Trail");
        go.SetActive(true);
        ball.Body.velocity = new Vector3(10, 0, 0);

        // Moving at 10 along x with no friction, the ball would be at x = 10 after 1 second. The
        // range accepts a point short of that, but not behind the start.
        Assert.InRange(ball.FuturePosition(1f).x, 0f, 9.99f);
    }

    // ---- 22: training launch ----

    [Fact]
    public void PlayingATrainingLevelSetsItsGameAndAsksForTheTrainingScene()
    {
        Boot.Run();
        StoryModeData.Singleton.LastUnblockedLevel = 1;

        NoException(() => Play(LevelWindow(), LevelButton(1)));

        var loading = Object.FindObjectOfType<LoadingScreen>();
        Assert.Equal(LevelData.LEVEL_TYPE.TRAINING, GameSetup.LevelType);
        Assert.Equal("Trainings/ControlGame", GameSetup.TrainingLevel);
        Assert.Equal("Prehistoria/Cave", GameSetup.Map);
        Assert.Equal("Training", loading.sceneName);
        // Enter and waitToUser on the loading screen's animator show that the screen was opened
        // and waits for the user before entering the Training scene.
        Assert.True(loading.anim.GetBool("Enter"));
        Assert.True(loading.anim.GetBool("waitToUser"));
    }

    // ---- 23: LAN multiplayer ----

    /// <summary>A multiplayer screen of the main menu's scene, inactive until the test has filled it:
    /// the scene's BaseScene, the network manager with its lobby-player template, the screen with its discovery.</summary>
    static GameObject MultiplayerScene(out MyNetworkManager net, out GameObject screen, bool server)
    {
        // The root stays inactive until the caller has set every field, so no component wakes with
        // empty references.
        var root = new GameObject("MultiplayerScene");
        root.SetActive(false);
        root.AddComponent<BaseScene>().gameContext = BaseScene.GAMECONTEXT.CG_MAIN_MENU;
        // Both the scene's BaseScene field and the static context are set, so code that reads
        // either one sees the main menu.
        BaseScene.game_context = BaseScene.GAMECONTEXT.CG_MAIN_MENU;
        var netGo = new GameObject("Server");
        netGo.transform.SetParent(root.transform);
        net = netGo.AddComponent<MyNetworkManager>();
        var lobbyPlayer = new GameObject("LobbyPlayer");
        // The lobby-player template stays inactive and is registered in playerCharacterPrefabs.
        lobbyPlayer.SetActive(false);
        lobbyPlayer.AddComponent<NetworkInLobbyPlayer>();
        net.playerCharacterPrefabs.Add(lobbyPlayer);

        screen = new GameObject(server ? "Multiplayer_Server" : "Multiplayer_Client");
        screen.transform.SetParent(root.transform);
        screen.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        var discovery = screen.AddComponent<OverriddenNetworkDiscovery>();
        // The same screen builder serves both tests; server chooses the screen's name and whether
        // the discovery runs as the host side.
        discovery.server = server;
        discovery.RedLight = new GameObject("RedLight");
        discovery.Input = Child<InputField>(screen, "Address");
        return root;
    }

    [Fact]
    public void HostingStartsTheHostRaisesItsCallbacksAndMakesTheLobbyPlayerLocal()
    {
        Boot.Run();
        MyNetworkManager net;
        GameObject screen;
        GameObject root = MultiplayerScene(out net, out screen, true);
        var sc = screen.AddComponent<MultiplayerSC>();
        sc.server = net.gameObject;
        sc.sender = Child<NetworkTransmitter>(screen, "Transmitter");
        sc.GameMode = Child<Toggle>(screen, "GameMode");
        sc.Side = Child<Toggle>(screen, "Side");
        sc.TimeSlider = Child<Slider>(screen, "Time");
        var teams = new GameObject("Teams");
        teams.transform.SetParent(screen.transform);
        sc.Selection = Child<Image>(teams, "Selection").transform;
        sc.Selected = Child<Image>(screen, "Selected").transform;
        sc.StartButton = Child<Button>(screen, "Start");
        sc.RedLight = new List<GameObject> { new GameObject("RedLight") };
        sc.RedLight[0].SetActive(false);
        // Two team buttons are built inactive and activated only once index and Blocked are set,
        // like the root in MultiplayerScene.
        for (int i = 0; i < 2; i++)
        {
            var team = new GameObject("Team" + i);
            team.SetActive(false);
            team.transform.SetParent(teams.transform);
            team.AddComponent<Image>();
            team.AddComponent<Button>();
            team.AddComponent<OnHighLighted>();
            var mono = team.AddComponent<TeamMono>();
            mono.index = i;
            mono.Blocked = Child<Image>(team, "Blocked");
            team.SetActive(true);
        }
        // The handlers record the order in which the network manager raises its events; the host's
        // server side is expected to come before its client side.
        var raised = new List<string>();
        net.EvtOnStartHost += m => raised.Add("StartHost");
        net.EvtOnServerConnect += m => raised.Add("ServerConnect");
        net.EvtOnStartClient += m => raised.Add("StartClient");
        net.EvtOnClientConnect += m => raised.Add("ClientConnect");

        // Activating the root wakes every component; five frames give the host time to start and
        // its own client to connect.
        NoException(() => { root.SetActive(true); StandInLoop.RunFrames(5); });

        Assert.Equal(new[] { "StartHost", "ServerConnect", "StartClient", "ClientConnect" }, raised);
        Assert.True(NetworkServer.active);
        Assert.Equal(OverriddenNetworkDiscovery.port, net.networkPort);
        // The host's own client is its one real connection.
        Assert.Equal(1, net.RealConnectionsToServer);
        Assert.True(net.clientConnected);
        GameObject local = ClientScene.localPlayers[0].gameObject;
        Assert.True(local.GetComponent<NetworkInLobbyPlayer>().isLocalPlayer);
        // The local lobby player is expected to be parented under the network manager's object.
        Assert.Equal(net.transform, local.transform.parent);
        // The host alone: Start waits for a guest, its red lights on.
        Assert.False(sc.StartButton.interactable);
        Assert.True(sc.RedLight[0].activeSelf);
    }

    [Fact]
    public void AClientToAnAddressWithoutAHostFailsToConnect()
    {
        Boot.Run();
        MyNetworkManager net;
        GameObject screen;
        GameObject root = MultiplayerScene(out net, out screen, false);
        var client = screen.AddComponent<MultiplayerClient>();
        client.net = net;
        client.RedButton = new GameObject("RedButton");
        client.field = Child<InputField>(screen, "Field");
        client.ConnectButton = new GameObject("Connect");
        // Two frames let the client screen set itself up before the test starts listening to
        // events.
        NoException(() => { root.SetActive(true); StandInLoop.RunFrames(2); });

        client.OnChangeLevelButton(false);
        var raised = new List<string>();
        // Listening only begins now, so the events recorded come only from the connection attempt.
        net.EvtOnClientConnect += m => raised.Add("ClientConnect");
        net.EvtOnClientDisconnect += m => raised.Add("ClientDisconnect");
        client.field.text = "127.0.0.1";
        NoException(() => { client.OnPressConnect(); StandInLoop.RunFrames(3); });

        // No host listens at the loopback address, so the client only gets a disconnect, never a
        // connect, and the manager ends up inactive.
        Assert.Equal(new[] { "ClientDisconnect" }, raised);
        Assert.False(net.clientConnected);
        Assert.False(net.isNetworkActive);
    }
}
