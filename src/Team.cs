/*
 * Builds one side of a match and keeps its team-level view of the ball up to date each frame.
 * SetupTeam picks a tactic and team data, spawns players through InstantiatePlayers, clears
 * per-play references with ResetData and starts DetermineBestSupportingPosition, which keeps
 * rescoring support spots. Each Update runs UpdatePlayerControl, then UpdatePlayers, then
 * UpdateTeamStates. UpdatePlayers derives the controlling, receiving and supporting players and
 * HasPossesion, and UpdateTeamStates uses them to switch between defense and attack. The coroutine
 * and CalculateSupporter share ControllingPlayer, ReceivingPlayer, SupportingPlayer,
 * NotSupportingPlayer and BestSupportSpot. In network matches PreparedOnNet finishes the setup
 * that InstantiatePlayers skips, and OnAllPlayersInstantiate needs both teams' Players filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Start calls GetComponent&lt;MessageBox&gt;, so the attribute makes sure that component exists on
/// the same object.
/// </summary>
[RequireComponent(typeof(MessageBox))]
public class Team : MonoBehaviour {
    /// <summary>
    /// Chooses the prefabs, how the tactic is selected, the +0.2 stat bonus and whether an
    /// IAPowerUpsMgr is added.
    /// </summary>
    public enum TEAM_CONTROL { TC_USER, TC_IA };

    public bool TeamLoaded;
    public bool ChooseNear;
    /// <summary>
    /// While true, UpdateTeamStates always selects AttackState, whatever the possession state is.
    /// </summary>
    public bool InKinesis;
    public bool NextIsSuperShoot;
    public List<Material> Materials = new List<Material>();
    /// <summary>
    /// Passes grows when the ball reaches the assigned receiver, and possesionTime grows while
    /// HasPossesion holds during live play.
    /// </summary>
    public TeamResults teamStadistics = new TeamResults();
    public TeamTactics.TACTICS SelectedTactic = TeamTactics.TACTICS.T_CONTROL;

    public PowerUpMgr PowerUpMgr;
    public TeamData Data = new TeamData();
    public List<BasePlayer> Players = new List<BasePlayer>();
    /// <summary>
    /// Holds every player except Players[0], the goalkeeper slot. It is re-sorted each frame with
    /// BasePlayer's own ordering, and entry 0 becomes ClosestPlayerToBall.
    /// </summary>
    public List<BasePlayer> PlayersPerDistanceToBall = new List<BasePlayer>();
    public MessageBox Mail;
    public Goal MyGoal;
    public List<SupportSpot> SupportSpots;
    public Team OpponentTeam;
    public TEAM_CONTROL TeamControl;
    public TeamTactics.TEAM_SIDE TeamSide;
    public bool GoalKeeperHasTheBall;
    public bool UserCanChangeOfPlayer = true;
    /// <summary>
    /// False while the coroutine is scoring spots and true after each pass; ResetData also sets it
    /// true.
    /// </summary>
    public bool SupportingFinished = true;
    public Field Field;
    public BasePlayer ClosestPlayerToBall;
    public BasePlayer ClosestPlayerInFrontOfBall;
    public BasePlayer ControllingPlayer;
    public BasePlayer LastBallOwner;
    public BasePlayer ReceivingPlayer;
    public BasePlayer SupportingPlayer;
    /// <summary>
    /// Written by CalculateSupporter and read by CalculateSpotPoints as the second reference player
    /// for distance scoring.
    /// </summary>
    public BasePlayer NotSupportingPlayer;
    /// <summary>
    /// Taken from Players[0] after spawning, so it is null if slot 0 is not an IAGoalKeeper.
    /// </summary>
    public IAGoalKeeper GoalKeeper;
    public SupportSpot BestSupportSpot;
    /// <summary>
    /// SetTacticAndGotoHome and TransportToTactic switch this player back to IA control before
    /// moving the team.
    /// </summary>
    public HumanPlayer LastInputPlayer;
    public bool AllTeamAtHome;
    public bool HasPossesion;
    public StateMachine<Team> TeamStateMachine;
    /// <summary>
    /// Name of the current team state, refreshed each Update, with the literal "null" when no state
    /// is set.
    /// </summary>
    public string TeamStateMachineSt;
    public TeamKickOffState KickOffState = new TeamKickOffState();
    public TeamDefenseState DefenseState = new TeamDefenseState();
    public TeamAttackState AttackState = new TeamAttackState();

    /// <summary>
    /// Filled by LoadCharacter and GenerateTeamEquipation through ref; OnDestroy hands each entry
    /// to AssetBundleLoaderMgr.RemoveBundle.
    /// </summary>
    private List<AssetBundle> bundles = new List<AssetBundle>();
    protected ManagedCoroutine ManageSupportingCoroutine;
    public int GoalsScored;
    /// <summary>
    /// Absolute z distance between the two corners of the own goal area, set in SetupTeam.
    /// </summary>
    public float AreaDistance;
    public TeamDataJSON TeamData;
    /// <summary>
    /// When true, UpdatePlayers stops after sorting and Update stops before team states, so
    /// possession and state logic never run.
    /// </summary>
    public bool stupidTeam;
    /// <summary>
    /// The user-controlled player taken over by IA while the opponent keeper holds the ball;
    /// restored when that ends.
    /// </summary>
    private HumanPlayer lastController;
    /// <summary>
    /// Reused by every CollideWidthSomeOne call, so its origin and direction are overwritten each
    /// time.
    /// </summary>
    private Ray ray = new Ray();
    // Use this for initialization

    public void Awake()
    {
        // The assigned reference is replaced by a clone parented under this team, so each team
        // owns its own manager instance.
        if(PowerUpMgr != null)
        { 
            PowerUpMgr = Instantiate(PowerUpMgr);
            PowerUpMgr.transform.parent = transform;
        }
    }
    /// <summary>
    /// Runs before the first Update, so TeamStateMachine exists when Update reads it.
    /// </summary>
    void Start () {
        TeamStateMachine = new StateMachine<Team>(this);
        Mail = GetComponent<MessageBox>();
        Mail.Register(transform, OnReceiveSMS);
    }

    private void OnDestroy()
    {
        for (int i = 0;i<bundles.Count;++i)
        {
            AssetBundleLoaderMgr.RemoveBundle(bundles[i]);
        }
    }

    /// <summary>
    /// Subscribed to every goal in SetupTeam; the handler has no body.
    /// </summary>
    private void OnGoalScored(Goal goal)
    {
        
    }

    /// <summary>
    /// Passing true disables each Animator and false enables it.
    /// </summary>
    public void PauseAllAnimators(bool yes)
    {
        foreach (BasePlayer player in Players)
        {
            player.Animator.enabled = !yes;
        }
    }

    /// <summary>
    /// Steps each player's Animator by the given time in seconds.
    /// </summary>
    public void UpdateAllAnimators(float time)
    {
        foreach (BasePlayer player in Players)
        {
            player.Animator.Update(time);
        }
    }

    public void PauseAndUpdateAllAnimators(bool yes, float time)
    {
        foreach (BasePlayer player in Players)
        {
            player.Animator.enabled = !yes;
            player.Animator.Update(time);
        }
    }
    /// <summary>
    /// Clears only BasePlayerStateMachine; IA_ST_Machine states are left as they are.
    /// </summary>
    public void SetNullStatesToTeam()
    {
        foreach (BasePlayer player in Players)
        {
            player.BasePlayerStateMachine.SetState(null);
        }
    }
    public void ShowInfo(bool yes, bool force = false)
    {
        for (int i = 0; i < Players.Count; ++i)
        {
            Players[i].ShowInfo(yes, force);
        }
    }
    /// <summary>
    /// Forwards to each player's ResetAnimation.
    /// </summary>
    public void ResetAnimators()
    {
        foreach (BasePlayer player in Players)
        {
            player.ResetAnimation();
        }
    }

    /// <summary>
    /// Goes through Players by index, so tactic slot i belongs to Players[i]. IA players get their
    /// new HomeRegion and are sent to gotoHomeState, except those whose base state is KickOffState,
    /// which keep their current behaviour.
    /// </summary>
    public void SetTacticAndGotoHome(string state = null)
    { 
        if(LastInputPlayer!=null)
        { 
            LastInputPlayer.SetControl(HumanPlayer.CONTROL_TYPE.IA);
            LastInputPlayer.SetTargetWhereYouLookAt();
        }

        // state picks a variant of the tactic; with null, GetTactic decides the default.
        PlayerPositionData[] TacticToApply = TeamTactics.GetTactic(TeamSide, SelectedTactic, state);

        int idx = 0;
        foreach (BasePlayer player in Players)
        {
            if (player is IAPlayer)
            {
                Transform HomeRegion = Field.GetRegionTransform(TacticToApply[idx].HomeRegionIndex);
                IAPlayer iaPlayer = player as IAPlayer;


                iaPlayer.HomeRegion = HomeRegion;


                if (iaPlayer.BasePlayerStateMachine.IsState(iaPlayer.KickOffState) == false)
                {
                    iaPlayer.IA_ST_Machine.SetState(iaPlayer.gotoHomeState);
                }                
            }
            // Incremented for every player, including non-IA ones, so slot indexes stay aligned
            // with Players.
            idx++;
        }
    }


    /// <summary>
    /// Teleports each IA player to its tactic region instead of walking it there. The new position
    /// is pushed over the network when the player has a NetPlayer. Particle systems are restarted
    /// and both state machines are cleared.
    /// </summary>
    public void TransportToTactic(string state)
    {
   
        if (LastInputPlayer != null)
        {
            LastInputPlayer.SetControl(HumanPlayer.CONTROL_TYPE.IA);
            LastInputPlayer.SetTargetWhereYouLookAt();
        }
       

        PlayerPositionData[] TacticToApply = TeamTactics.GetTactic(TeamSide, SelectedTactic, state);

        int idx = 0;
        foreach (BasePlayer player in Players)
        {
            if (player is IAPlayer)
            {
                Transform HomeRegion = Field.GetRegionTransform(TacticToApply[idx].HomeRegionIndex);
                IAPlayer iaPlayer = player as IAPlayer;
                ParticleSystem[] particles = iaPlayer.GetComponentsInChildren<ParticleSystem>();

                iaPlayer.HomeRegion = HomeRegion;
                iaPlayer.transform.position = iaPlayer.HomeRegion.transform.position;
                if (iaPlayer.NetPlayer!=null)
                {
                    iaPlayer.NetPlayer.Nettrans.SendData();
                }


                // Particles are left alone when the opponent's active Freezer froze this player or
                // this team's own active power-up is a Freezer. This check runs only when both
                // teams have a PowerUpMgr.
                if (PowerUpMgr!=null && OpponentTeam.PowerUpMgr!=null && ((OpponentTeam.PowerUpMgr.ActivePowerUp is Freezer_PowerUp &&
                    (OpponentTeam.PowerUpMgr.ActivePowerUp as Freezer_PowerUp).frozenPlayer == player )  || PowerUpMgr.ActivePowerUp is Freezer_PowerUp))
                {
                   
                }
                else
                {
                    foreach (ParticleSystem s in particles)
                    {
                        s.Stop();
                        s.Play();
                    }
                }

                // Both machines end up with no state, so whatever runs next has to assign one.
                iaPlayer.IA_ST_Machine.SetState(null);
                iaPlayer.BasePlayerStateMachine.SetState(null);
            }

            idx++;
        }

        
    }

    /// <summary>
    /// Of the messages tested, only KickOffSMS has an effect, and it clears per-play data through
    /// ResetData.
    /// </summary>
    public void OnReceiveSMS(MessageBox mail, object sms)
    {
        if(sms is INeedASupporter)
        {

        }

        if(sms is KickOffSMS)
        {
            ResetData();
        }
    }

    private void CalculateSupporter(BasePlayer ignore)
    {
        // While the coroutine is rescanning, BestSupportSpot is null, so no supporter is
        // recalculated during a scan.
        if(BestSupportSpot==null)
        {
            return;
        }
        // A supporter is chosen when none is assigned or the assigned one is the player passed as
        // ignore; otherwise it stays until ResetData clears it. The nearest field player to the
        // spot wins, and the player passed as ignore is excluded.
        if (SupportingPlayer == null || SupportingPlayer == ignore)
        {
            // Cleared first so that a previous supporter equal to ignore cannot survive the
            // search.
            SupportingPlayer = null;
            float nearestDistanceSoFar = float.MaxValue;

            foreach (BasePlayer player in Players)
            {
                if(player == ignore)
                {
                    continue;
                }
                Vector3 distance3DVector = BestSupportSpot.transform.position - player.transform.position;

                float distanceFromSpot = distance3DVector.magnitude;

                // Example with ignore as the controller and field players A at 5, B at 3 and C at
                // 8 from the spot: A wins first, then B replaces it and A becomes
                // NotSupportingPlayer, then the farther C becomes NotSupportingPlayer. Goalkeepers
                // never take either role.
                if (distanceFromSpot < nearestDistanceSoFar && !player.IsGoalKeeper)
                {
                    if(SupportingPlayer != null && player != ControllingPlayer)
                    {
                        NotSupportingPlayer = SupportingPlayer;
                    }

                    nearestDistanceSoFar = distanceFromSpot;
                    SupportingPlayer = player;
                }
                else if (player != ControllingPlayer && !player.IsGoalKeeper)
                {
                    NotSupportingPlayer = player;
                }
            }
        }

        // The cast yields null if the supporter is not an IAFieldPlayer. The null check that
        // follows guards only SupportingPlayer, so supporter must be non-null whenever a supporter exists.
        IAFieldPlayer supporter = (SupportingPlayer as IAFieldPlayer);
        // The state is set only for an IA-controlled supporter not already in
        // supportingPlayerState, so the state is not re-entered every frame.
        if (SupportingPlayer != null && supporter.control == HumanPlayer.CONTROL_TYPE.IA &&
                !supporter.IA_ST_Machine.IsState(supporter.supportingPlayerState))
        {
            
            supporter.IA_ST_Machine.SetState(supporter.supportingPlayerState);
        }
    }

    /// <summary>
    /// Called from SetupTeam and on KickOffSMS. It needs Field.Ball to be set, because it reads the
    /// ball's Owner.
    /// </summary>
    public void ResetData()
    {
        ClosestPlayerToBall = null;
        ClosestPlayerInFrontOfBall = null;
        ControllingPlayer = null;
        LastBallOwner = null;
        ReceivingPlayer = null;
        SupportingPlayer = null;
        BestSupportSpot = null;
        AllTeamAtHome = false;
        HasPossesion = false;
        SupportingFinished = true;

        foreach (BasePlayer player in Players)
        {
            // Loose-ball collisions are enabled again for every player except the owner.
            if (player != Field.Ball.Owner)
            {
                Field.Ball.IgnoreCollisionWith(player, false);
            }
        }
    }

    /// <summary>
    /// The HumanPlayer cast skips players of other types, so only human players lose their
    /// selection highlight.
    /// </summary>
    public void ResetSelection()
    {
        for (int i = 0; i <Players.Count; ++i)
        {
            HumanPlayer p = Players[i] as HumanPlayer;
            if (p != null)
                p.ActivateSelection(false);
        }
    }
    /// <summary>
    /// Runs over the tactic's length and indexes Players with the same i, so Players must hold at
    /// least that many entries. Every player gets a new HomeRegion. Only IA field players in
    /// waitState that are not the receiver are sent home; the rest keep their state.
    /// </summary>
    private void ApplyTacticChange(TeamTactics.TACTICS tactic, string state)
    {
        PlayerPositionData[] data = TeamTactics.GetTactic(TeamSide, tactic, state);

        for (int i = 0; i < data.Length; ++i)
        {
            BasePlayer player = Players[i];
            int regionIndex = data[i].HomeRegionIndex;
            Transform newHomeRegion = Field.GetRegionTransform(regionIndex);
            player.HomeRegion = newHomeRegion;

            IAFieldPlayer ia = player as IAFieldPlayer;
            if (ia != null && ia.IA_ST_Machine.IsState(ia.waitState) &&  player != ReceivingPlayer)
            {
                ia.IA_ST_Machine.SetState(ia.gotoHomeState);
            }
        }
    }

    /// <summary>
    /// Places each player on its HomeRegion at once, without steering.
    /// </summary>
    public void PopPlayersAtHome()
    {
        foreach (BasePlayer player in Players)
        {
            player.transform.position = player.HomeRegion.transform.position;
        }
    }

    public void SetupTeam(Field field, Goal MyGoal, List<SupportSpot> spots, TeamDataJSON data)
    {
        GameSetup setup = FindObjectOfType<GameSetup>();
        if (TeamControl == TEAM_CONTROL.TC_IA)
        {
           

            // AI teams pick only tactics whose index is a multiple of 3. If T_COUNT were 9, part
            // is 3, the max-exclusive Random.Range gives 0 to 2, and the tactic is 0, 3 or 6.
            int size = (int)TeamTactics.TACTICS.T_COUNT;
            int part = size / 3;
            TeamTactics.TACTICS tactic = (TeamTactics.TACTICS)(Random.Range(0, part) * 3);
            SelectedTactic = tactic;
        }
        else
        {
            // The user team starts from the story-mode tactic. In multiplayer, Teams[0] takes
            // HomeTactic and the other team takes VisitorTactic.
            SelectedTactic = StoryModeData.Singleton.SelectedTactic;

            if (GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
            {
                if(field.Teams[0] == this)
                {
                    SelectedTactic = setup.data.MatchInfo.HomeTactic;
                }
                else
                {
                    SelectedTactic = setup.data.MatchInfo.VisitorTactic;
                }
            }
           
        }
        this.TeamData = null;
        // Only a team named exactly "PLAYER Team" takes the story-mode team; if that is null, the
        // passed data is used instead.
        if(data.TeamName == "PLAYER Team")
        {
            this.TeamData = StoryModeData.Singleton.MyTeam;
        }
        if(this.TeamData == null)
        { 
            this.TeamData = data;
        }

        SupportSpots = spots;
        this.MyGoal = MyGoal;
        this.Field = field;
        foreach (Goal g in field.Goals)
        {
            g.OnGoalScored += OnGoalScored;
        }
        // InstantiatePlayers reads Field and TeamData, so both must be assigned first. The
        // supporting coroutine starts only after players exist and per-play data is cleared.
        InstantiatePlayers();
        ResetData();
        ManageSupportingCoroutine = new ManagedCoroutine(DetermineBestSupportingPosition());
        StartCoroutine(ManageSupportingCoroutine.Start());
        AreaDistance = Mathf.Abs(MyGoal.AreaTopLeft.transform.position.z - MyGoal.AreaBottomRight.transform.position.z);
        name = this.TeamData.TeamName;

        if(TeamControl == TEAM_CONTROL.TC_IA)
        {
            // Only AI teams get an IAPowerUpsMgr, added at runtime and pointed back at this team.
            IAPowerUpsMgr p = gameObject.AddComponent<IAPowerUpsMgr>();
            p.MyTeam = this;
        }
    }
    public void InstantiatePlayers()
    {
        MyNetworkManager networkManager = FindObjectOfType<MyNetworkManager>();
        // In a networked multiplayer match only one side spawns from here: with PlayAtHome,
        // Teams[1] returns early; otherwise Teams[0] does.
        if (GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH && networkManager)
        {
            GameSetup setup = FindObjectOfType<GameSetup>();
            if (setup.data.MatchInfo.PlayAtHome && this.Field.Teams[1] == this)
            {
                return;
            }
            else if (!setup.data.MatchInfo.PlayAtHome && this.Field.Teams[0] == this)
            {
                return;
            }
        }
        
        // Uses the tactic without a state variant; its length decides how many players are
        // spawned.
        PlayerPositionData[] data = TeamTactics.GetTactic(TeamSide, SelectedTactic);

        PlayerDataBase playerDB;
        // Multiplayer always uses the local story team and its players. Offline, the story
        // database is used only when the team name matches MyTeamName; otherwise the global
        // SetupFiles database is used.
        if (GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
        {
            this.TeamData = StoryModeData.Singleton.MyTeam;
            playerDB = StoryModeData.Singleton.myPlayers;
        }
        else if (this.TeamData.TeamName == StoryModeData.Singleton.MyTeamName)
        {
            playerDB = StoryModeData.Singleton.myPlayers;
        }
        else
        {
            playerDB = SetupFiles.PlayersDataBase;
        }
        // Maps first names to records; Dictionary.Add throws on a second record with the same
        // FirstName.
        Dictionary<string, PlayerDataJSON> dict = new Dictionary<string, PlayerDataJSON>();
        foreach (PlayerDataJSON p in playerDB.data)
        {
            if(dict.ContainsKey(p.FirstName))
            {
            }
            dict.Add(p.FirstName, p);
        }
      
        for (int i = 0; i < data.Length; ++i)
        {
          

            // PlayerIDs index the global SetupFiles database to get a first name, and the stats
            // then come from the chosen database by that name. A missing name throws
            // KeyNotFoundException.
            string id = SetupFiles.PlayersDataBase.data[this.TeamData.PlayerIDs[i]].FirstName;
            PlayerDataJSON playerData = dict[id];

            string prefabKeyName = string.Empty;
            // Slot 0 always gets a goalkeeper prefab and every other slot gets a field-player
            // prefab; networked runs add the "_NET" suffix.
            if (i == 0)
            {
               
                prefabKeyName = TeamControl == TEAM_CONTROL.TC_IA ? "Prefabs/IAGoalKeeper" : "Prefabs/PlayerGoalKeeper";
            }
            else
            {
                prefabKeyName = TeamControl == TEAM_CONTROL.TC_IA 
                          ? "Prefabs/IA"
                          : "Prefabs/Player";
            }

            if (networkManager != null)
            {
                prefabKeyName += "_NET";
            }

            GameObject prefabToInstantiate = Resources.Load(prefabKeyName) as GameObject;
            // On the network path the spawn request goes through ClientScene.AddPlayer with
            // controller id i. No object is created or added to Players here.
            if (networkManager != null)
            {
                MyNetworkManager.SMS sms = new MyNetworkManager.SMS();
                sms.Prefab = prefabToInstantiate.name;

                sms.PlayerData = JsonUtility.ToJson(playerData);
                sms.TeamData = JsonUtility.ToJson(TeamData);
                sms.TeamSide = TeamSide;

                int regionIndex = data[i].HomeRegionIndex;
                Transform homeRegion = Field.GetRegionTransform(regionIndex);

                sms.SelectedTactic = SelectedTactic;
                sms.teamIndex = (this.Field.Teams[0] == this) ? 0 : 1;

                ClientScene.AddPlayer(networkManager.client.connection, (short)i, sms);
            }
            else if (prefabToInstantiate != null)
            {
                int regionIndex = data[i].HomeRegionIndex;
                Transform homeRegion = Field.GetRegionTransform(regionIndex);

                // Right-side players spawn with no rotation and left-side players turned 180
                // degrees around y.
                GameObject playerObject = Instantiate(prefabToInstantiate, homeRegion.transform.position + 0 * Vector3.up,
                   TeamSide == TeamTactics.TEAM_SIDE.TS_RIGHT ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 180, 0), transform);

                BasePlayer player = playerObject.GetComponent<BasePlayer>();
                // ia is used without a null check, so every spawned prefab's BasePlayer must be an
                // IAPlayer.
                IAPlayer ia = (player as IAPlayer);
                ia.IAIndexForUpdate = i;
                player.Category = playerData.Category;
                float IAFury = playerData.Fury;
                float IAControl = playerData.Control;
                // A stored story-mode performance replaces the record's base Performance when one
                // exists for this Id.
                PerformanceData pd = StoryModeData.Singleton.GetPlayerPerformance(playerData.Id);
                float performance = pd != null ? pd.Performance : playerData.Performance;
                float IAPassPrecision = playerData.PassPrecision;
                float IAShootPrecision = playerData.ShootPrecision;
                float IAVelocity = playerData.Velocity;
                float IAShootPotency = playerData.ShootPotency;
         

                // A player with this exact first name gets each story-mode ShamekData stat added
                // to its own.
                if (playerData.FirstName == "Shamek")
                {
                    IAFury += StoryModeData.Singleton.ShamekData.Fury;
                    IAControl += StoryModeData.Singleton.ShamekData.Control;
                    performance+= StoryModeData.Singleton.ShamekData.Performance;
                    IAPassPrecision += StoryModeData.Singleton.ShamekData.PassPrecision;
                    IAShootPrecision += StoryModeData.Singleton.ShamekData.ShootPrecision;
                    IAVelocity += StoryModeData.Singleton.ShamekData.Velocity;
                    IAShootPotency += StoryModeData.Singleton.ShamekData.ShootPotency;

                }

                player.LoadCharacter(ref bundles, playerData, i);

                // A user team gets +0.2 on every stat except performance, which is the same in
                // both branches. For example, Fury 0.6 becomes 0.8 for the user and stays 0.6 for
                // the AI.
                ia.SetupFury(TeamControl == TEAM_CONTROL.TC_IA ? IAFury : IAFury + 0.2f);
                ia.SetupControl(TeamControl == TEAM_CONTROL.TC_IA ? IAControl : IAControl + 0.2f);
                ia.SetupPerformance(TeamControl == TEAM_CONTROL.TC_IA ? performance : performance);
                ia.SetupPassPrecision(TeamControl == TEAM_CONTROL.TC_IA ? IAPassPrecision : IAPassPrecision + 0.2f);
                ia.SetupShootPrecision(TeamControl == TEAM_CONTROL.TC_IA ? IAShootPrecision : IAShootPrecision + 0.2f);
                ia.SetupVelocity(TeamControl == TEAM_CONTROL.TC_IA ? IAVelocity : IAVelocity + 0.2f);
                ia.SetupShootPotency(TeamControl == TEAM_CONTROL.TC_IA ? IAShootPotency : IAShootPotency + 0.2f);

                SkinnedMeshRenderer r = playerObject.GetComponentInChildren<SkinnedMeshRenderer>();
                player.HomeRegion = homeRegion;
                player.MyTeam = this;
                playerObject.name = playerData.FirstName;

                TextMesh[] textMeshes = player.GetComponentsInChildren<TextMesh>();
                foreach(TextMesh textMesh in textMeshes)
                {
                    textMesh.text = playerObject.name;
                }

                Animator animator = player.Animator;
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                // AlwaysAnimate keeps off-screen players animating. The goalkeeper alone animates
                // in the physics step.
                animator.updateMode = i == 0? AnimatorUpdateMode.AnimatePhysics: AnimatorUpdateMode.Normal;
                Players.Add(player);

                TeamUtils.GenerateTeamEquipation(r, this.TeamData, playerData, ref bundles);
                // The indicator uses the record's base Performance, not the adjusted value passed
                // to SetupPerformance.
                ia.SetHealthIndicator(playerData.Performance);
            }
        }

        // Offline completion of the team; networked teams do the same later in PreparedOnNet. The
        // goalkeeper slot is left out of the distance list.
        if (!networkManager)
        {
            ButtonFunctionMgr buttonMgr = FindObjectOfType<ButtonFunctionMgr>();
            if (buttonMgr != null && TeamControl == TEAM_CONTROL.TC_USER)
            {
                buttonMgr.playerTeam = this;
            }

            PlayersPerDistanceToBall.AddRange(Players);
            GoalKeeper = Players[0] as IAGoalKeeper;
            PlayersPerDistanceToBall.Remove(Players[0]);
            PlayersPerDistanceToBall.Sort();
        }
      
    }





    /// <summary>
    /// Network counterpart of the final offline block. The locally hosted side (Teams[0] with
    /// PlayAtHome, Teams[1] otherwise) gives Players[3].NetPlayer to netField and requests the
    /// random seed, so at least four players must exist. TeamLoaded marks completion.
    /// </summary>
    public void PreparedOnNet()
    {
        GameSetup gameSetup = FindObjectOfType<GameSetup>();
        if ((gameSetup.data.MatchInfo.PlayAtHome && this == Field.Teams[0]) || (!gameSetup.data.MatchInfo.PlayAtHome && this == Field.Teams[1]))
        {
            Field.netField.player = Players[3].NetPlayer;
            Field.netField.CmdSetRandomSeed();
        }

        PlayersPerDistanceToBall.AddRange(Players);
        GoalKeeper = Players[0] as IAGoalKeeper;

        // The button manager is bound to this team only when its goalkeeper is the local net
        // player.
        if (GoalKeeper.IsALocalNetPlayer())
        {
            ButtonFunctionMgr buttonMgr = FindObjectOfType<ButtonFunctionMgr>();
            buttonMgr.playerTeam = this;
        }

        PlayersPerDistanceToBall.Remove(Players[0]);
        PlayersPerDistanceToBall.Sort();
        TeamLoaded = true;
    }

    /// <summary>
    /// Both teams' Players must be filled before this runs.
    /// </summary>
    public void OnAllPlayersInstantiate()
    {
        List<Transform> walls = new List<Transform>(Field.Walls);

        List<BasePlayer> allPlayers = new List<BasePlayer>();
        allPlayers.AddRange(Players);
        allPlayers.AddRange(OpponentTeam.Players);

        // Each player's own entry is removed, the rest is copied as its separation members, and
        // the entry is re-added. Every player therefore steers around all others of both teams,
        // but not itself.
        foreach (BasePlayer player in Players)
        {
            allPlayers.Remove(player);
            BasePlayer[] others = allPlayers.ToArray();

            List<MovingEntity> members = new List<MovingEntity>();

            for (int i = 0; i < others.Length; ++i)
            {
                members.Add(others[i]);
            }

            player.Steering.SetMembers(members);
            player.Steering.SetWalls(walls);
            allPlayers.Add(player);

            // Setup runs after the steering lists and walls are assigned.
            player.Setup(this);
        }
    }
 
    /// <summary>
    /// Runs for the team's lifetime. Spots are scored only while a controlling player has
    /// possession and the receiver is not the supporter; otherwise TempSpot stays null and
    /// BestSupportSpot is cleared.
    /// </summary>
    private IEnumerator DetermineBestSupportingPosition()
    {
        while (true)
        {
            SupportingFinished = false;
            SupportSpot TempSpot = null;

            if (ControllingPlayer != null && HasPossesion)
            {
                if (ReceivingPlayer == null || ReceivingPlayer != SupportingPlayer)
                {
                    // Nulling the spot during the scan makes CalculateSupporter skip work until
                    // the new result is published.
                    BestSupportSpot = null;

                    float BestScoreSoFar = 0.0f;
                    int count = 0;
                    for (int i = SupportSpots.Count - 1; i >= 0; --i)
                    {
                        SupportSpot spot = SupportSpots[i];

                        count++;
                        // Spreads the scan across frames. With 30 spots and a limit of 10, it
                        // yields before scoring the 10th, 20th and 30th spot.
                        if (count % Field.MaxStepsPerFrameOfSupportingSpot == 0)
                        {
                            yield return null;
                        }

                        spot.BestSpot = false;
                        // Rechecked because ControllingPlayer can change while the coroutine is
                        // suspended at the yield above.
                        if (ControllingPlayer != null)
                        {
                            spot.Score = 1;

                            spot.Score += CalculateSpotPoints(spot);

                            // Every score starts at 1 and BestScoreSoFar at 0, so any spot with
                            // non-negative points can win. On ties, the spot found first, the
                            // higher index, stays.
                            if (spot.Score > BestScoreSoFar)
                            {
                                BestScoreSoFar = spot.Score;
                                TempSpot = spot;
                            }
                        }
                    }
                }
            }
            BestSupportSpot = TempSpot;
            if (BestSupportSpot != null)
            {
                BestSupportSpot.BestSpot = true;
            }

            SupportingFinished = true;
            // After each full pass it waits Field.SpotStepTime seconds before scoring again.
            yield return new WaitForSeconds(Field.SpotStepTime);
        }
    }

    void BReak()
    {
        // Pauses the editor through Debug.Break.
        Debug.Break();
    }

    private bool CollideWidthSomeOne(Vector3 initialPosition, Vector3 finalPosition, float radius, 
        float dist, bool debug = false, bool ignoreTeam = false)
    {
        // The origin is moved dist units along the segment, skipping the part near the start, and
        // only the rest is sphere-cast against the Player layer. From (0,0,0) to (0,0,10) with
        // dist 1, the cast starts at (0,0,1) and runs 9 units.
        ray.origin = initialPosition;
        ray.direction = finalPosition - initialPosition;

        ray.origin = ray.GetPoint(dist);
        Vector3 direction = finalPosition - ray.origin;
        ray.direction = direction;
        float distance = direction.magnitude;
        RaycastHit hit;

        bool collided = Physics.SphereCast(ray, radius, out hit, distance, 1 << LayerMask.NameToLayer("Player"));
        bool normalCondition = collided && !ignoreTeam;
        // With ignoreTeam, a hit counts only if its BasePlayer belongs to another team. SphereCast
        // reports only the first hit, so a teammate in front hides anything behind it.
        bool ignoring = collided && ignoreTeam
            && hit.collider.GetComponent<BasePlayer>().MyTeam != this;
        if(normalCondition || ignoring)
        {
            if(debug)
            {
            }
            return true;
        }
        if(debug)
        {
        }
        return false;
    }

    /// <summary>
    /// Tries the goal centre when within 2 units of it; otherwise it steps across the goal mouth
    /// and returns the first aim point with no player in the way. pos is written only on success.
    /// </summary>
    public bool CanShootToGoal(Vector3 shootPosition, float radius, ref Vector3 pos)
    {
        int numAttemps = Field.NumAttempsToShot;

        if ((OpponentTeam.MyGoal.transform.position -shootPosition).sqrMagnitude
            < 4 && !CollideWidthSomeOne(shootPosition, OpponentTeam.MyGoal.transform.position, radius, 0))
        {
            pos = OpponentTeam.MyGoal.transform.position;
            return true;
        }

        Vector3 dist = (OpponentTeam.MyGoal.PostLeft.transform.position - OpponentTeam.MyGoal.PostRight.transform.position);
        dist.y = 0;
        // The mouth width is measured flat, ignoring y. With posts 6 apart and 2 attempts the step
        // is 2, so points 2 and 4 from the starting post are tried and the posts themselves never
        // are.
        float dist_per_step = dist.magnitude / (numAttemps + 1);
        dist.Normalize();
        bool ok = false;

        // The sign of the shooter's x picks the starting post, and extra flips the step so the aim
        // always moves toward the other post.
        Vector3 aimPosition = shootPosition.x < 0 ? OpponentTeam.MyGoal.PostRight.transform.position :
          OpponentTeam.MyGoal.PostLeft.transform.position;
        float extra = shootPosition.x < 0 ? 1 : -1;
        for (int i = 1; i <= numAttemps; ++i)
        {
            aimPosition += extra * dist * dist_per_step;


            if (!CollideWidthSomeOne(shootPosition, aimPosition, radius, 0, false, false))
            {
                pos = aimPosition;
                ok = true;
                break;
            }
        }
        return ok;
    }
    /// <summary>
    /// The sphere cast skips its first RayRadiusToPass units and ignores teammates. The pass then
    /// still fails if any opponent stands within checkingRadiusInFinalPosition of the target.
    /// </summary>
    public bool CanPass(Vector3 fromPositionm, Vector3 ToPosition, float RayRadiusToPass, float checkingRadiusInFinalPosition, bool debug = false)
    {
        if(!CollideWidthSomeOne(fromPositionm, ToPosition, RayRadiusToPass, RayRadiusToPass, debug, true))
        {
            Collider[] cols =  Physics.OverlapSphere(ToPosition, checkingRadiusInFinalPosition, 1 << LayerMask.NameToLayer("Player"));
            for(int i = 0;i<cols.Length;++i)
            {
                BasePlayer player = cols[i].gameObject.GetComponent<BasePlayer>();
                if(player.MyTeam != this)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// A target within sqrt(2) units of the player succeeds at once. Otherwise the target must be
    /// in the player's vision, and the goal test runs from the player's position, not from the
    /// target.
    /// </summary>
    public bool CanShootToGoal(Vector3 position, BasePlayer player, ref Vector3 toShootPosition, float radius)
    {
        if((position - player.transform.position).sqrMagnitude<2)
        {
            toShootPosition = position;
            return true;
        }

        if(Vision.IsInVision(player, position))
        {
            return CanShootToGoal(player.transform.position, radius, ref toShootPosition);
        }
        return false;
    }

    /// <summary>
    /// Sums the pass points, the shoot points and two distance scores, one against SupportingPlayer
    /// and one against NotSupportingPlayer.
    /// </summary>
    private int CalculateSpotPoints(SupportSpot spot)
    {
        int points = 0;

        Vector3 controllerPos = ControllingPlayer.transform.position;
        Vector3 sPos = spot.transform.position;

        // Both heights are set to 0.5 so the pass cast runs horizontally.
        controllerPos.y = sPos.y = 0.5f;

        // Adds the pass points when the sphere cast finds no opponent on the way to the spot.
        if (!CollideWidthSomeOne(controllerPos, sPos, 2, 1, false, true))
        {
            points += Field.PointsIfYouCanPassToSpot;
        }

        Vector3 shootDirection = Vector3.zero;
        Vector3 shootPos = Vector3.zero;
        // The shot is tested from the spot itself with a 0.5 radius, and any player in the way
        // blocks it.
        if (CanShootToGoal(spot.transform.position, 0.5f, ref shootPos)) // is possible to shoot to goal
        {
                points += Field.PointsIfYouCanShootToGoal;
        }
        points += CalculatePointsPerDistanceToPlayer(SupportingPlayer, spot, Field.SpotMinimalDistanceOfControllingPlayer,
            Field.SpotMaximalDistanceOfControllingPlayer, Field.PointsPerDistanceToControllingPlayer);
        points += CalculatePointsPerDistanceToPlayer(NotSupportingPlayer, spot, Field.SpotMinimalDistanceOfNotControllingPlayer,
            Field.SpotMaximalDistanceOfNotControllingPlayer, Field.PointsPerDistanceToNotControllingPlayer);

        return points;
    }

    /// <summary>
    /// index is half the width of the min to max range, and diff is how far the flat distance is
    /// from it. Points are given only when diff lies strictly between min and max. With min 2, max
    /// 10 and 10 points, index is 4: a distance of 10 gives diff 6 and 10*2/4, truncated to 5
    /// points. A distance of 4 gives 0, and a null player gives 0.
    /// </summary>
    private int CalculatePointsPerDistanceToPlayer(BasePlayer player, SupportSpot spot, float minimalDistance, float MaximalDistance, int pointsToAdd)
    {
        int points = 0;
        if (player!= null)
        {
            Vector3 distance = player.transform.position - spot.transform.position;
            distance.y = 0;
            float dist = distance.magnitude;
            float index = (MaximalDistance - minimalDistance) * 0.5f;
            float diff = Mathf.Abs(index - dist);

            if (diff > minimalDistance && diff < MaximalDistance)
            {
                points += (int)(pointsToAdd * Mathf.Abs(index - diff) / index);
            }
        }

        return points;
    }
    private void Update()
    {
        // Does nothing until SetupTeam has assigned Field. A missing ball is looked up, and the
        // rest of that frame is skipped.
        if(Field == null)
        {
            return;
        }
        if(Field.Ball == null)
        {
            Field.Ball = FindObjectOfType<FieldBall>();
            return;
        }
     

        UpdatePlayerControl();
        UpdatePlayers();
        if (stupidTeam)
        {
            return;
        }

        // Team states change only while the game is on, after player data for this frame is
        // already updated.
        if (Field != null && Field.GameOn)
        {
            UpdateTeamStates();
        }

        TeamStateMachineSt = TeamStateMachine.GetCurrentState() == null ? "null" : TeamStateMachine.GetCurrentState().ToString();
    }

    private void UpdatePlayerControl()
    {
        // Control is never swapped during a penalty.
        if (Field != null && Field.GameStateMachine.IsState(Field.penaltyState))
        {
            return;
        }

        if(
            TeamControl == TEAM_CONTROL.TC_USER
            && OpponentTeam != null
            && OpponentTeam.GoalKeeperHasTheBall
            )
        {
            if (Field != null && Field.GameStateMachine.IsState(Field.penaltyState))
            {
                return;
            }

            // While the opponent keeper holds the ball, the first user-controlled player is handed
            // to IA, highlighted and remembered. Each Players entry must be a HumanPlayer for the
            // cast to work.
            if (lastController == null)
            {
                for (int i = 0; i < Players.Count; ++i)
                {
                    HumanPlayer player = Players[i] as HumanPlayer;
                    if (player.control == HumanPlayer.CONTROL_TYPE.USER)
                    {
                        lastController = player;
                        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
                        player.ActivateSelection(true);
                        break;
                    }
                }
            }
        }
        else
        {
            // Once that ends, the remembered player's steering is reset to arrive only, with no
            // separation members, and user control is given back.
            if (lastController != null)
            {
                lastController.Steering.DisactivateAll();
                lastController.Steering.SeparationMembers.Clear();
                lastController.Steering.ArriveOn();
                lastController.SetControl(HumanPlayer.CONTROL_TYPE.USER);
                lastController = null;
            }
        }


    }

    private void UpdateTeamStates()
    {
        if (Field == null || MyGoal == null || Field.Ball == null || GoalKeeper == null)
        {
            return;
        }

        // Mathf.Sign returns 1 for 0, so a ball at z = 0 counts as being on the positive side.
        // This is true when the ball is loose in the own goal's half and there is no receiver, or
        // the receiver is intercepting a pass that has not failed.
        bool TeamLosePossesion = Mathf.Sign(Field.Ball.transform.position.z) == Mathf.Sign(MyGoal.transform.position.z)
           && Field.Ball.Owner == null && (!ReceivingPlayer
           || (ReceivingPlayer.BasePlayerStateMachine.IsState(ReceivingPlayer.InterceptTheBallState) && !ReceivingPlayer.InterceptTheBallState.PassFailed));

        // Same test for the opponent's half, and only while the opponent reports possession.
        bool OtherTeamPossesion = OpponentTeam.HasPossesion && (Mathf.Sign(Field.Ball.transform.position.z) == Mathf.Sign(OpponentTeam.MyGoal.transform.position.z)
           && Field.Ball.Owner == null && (!OpponentTeam.ReceivingPlayer
           || (OpponentTeam.ReceivingPlayer.BasePlayerStateMachine.IsState(OpponentTeam.ReceivingPlayer.InterceptTheBallState) && !OpponentTeam.ReceivingPlayer.InterceptTheBallState.PassFailed)));

        if (!InKinesis)
        {
            // Without possession, when losing it, or when the keeper holds the ball in its area,
            // the team defends. The exception is OtherTeamPossesion, which selects AttackState
            // instead.
            if (!HasPossesion || (TeamLosePossesion || (GoalKeeper.ControllingBall && GoalKeeper.IsInArea)))
            {
                if (!OtherTeamPossesion)
                {
                    TeamStateMachine.SetState(DefenseState);
                }
                else
                {
                    TeamStateMachine.SetState(AttackState);
                }
            }
            else if (HasPossesion)
            {
                TeamStateMachine.SetState(AttackState);
            }
        }
        else
        { 
            TeamStateMachine.SetState(AttackState);
        }
    }

    /// <summary>
    /// Broadcasts a StartReplay message through this team's mailbox.
    /// </summary>
    public void AnounceReplayToTeam(bool yes)
    {
        Mail.SendSMS(new StartReplay(transform, yes));
    }

    public void UpdatePlayers()
    {
        // An empty list means players are not ready yet, for example a network team before
        // PreparedOnNet.
        if(PlayersPerDistanceToBall.Count == 0 || PlayersPerDistanceToBall[0] == null)
        {
            return;
        }
        PlayersPerDistanceToBall.Sort();

        if (stupidTeam)
        {
            return;
        }


        // Read by the opposing team's UpdatePlayerControl to decide when to take over its user
        // player.
        GoalKeeperHasTheBall = Field.Ball.Owner == GoalKeeper && GoalKeeper.IsInArea;
        if (PlayersPerDistanceToBall[0] != ClosestPlayerToBall)
        {
            ClosestPlayerToBall = PlayersPerDistanceToBall[0];

            // A new closest player is sent toward the ball only when nobody is receiving or
            // controlling it.
            if (!ReceivingPlayer && !ControllingPlayer)
            {
                Mail.SendSMS(new GotoBallSms(transform, ClosestPlayerToBall));
            }
        }

        ClosestPlayerInFrontOfBall = Vision.GetMoreNearAndInfrontOfBall(this, ClosestPlayerToBall);

        // An opponent owner clears the controller. A loose ball keeps the previous controller only
        // while a receiver is assigned.
        if (Field.Ball.Owner != null)
        {
            ControllingPlayer = Field.Ball.Owner.MyTeam == this ? Field.Ball.Owner : null;
        }
        else if (!ReceivingPlayer)
        {
            ControllingPlayer = null;
        }

        // The receiver is cleared when it gets the ball, which counts one pass, or when an
        // opponent gets the ball.
        bool justPassedToTheAssignedReceiver = Field.Ball.Owner == ReceivingPlayer && ReceivingPlayer != null;
        if (justPassedToTheAssignedReceiver ||
            (Field.Ball.Owner && Field.Ball.Owner.MyTeam != this))
        {
            if(justPassedToTheAssignedReceiver)
            {
                teamStadistics.Passes++;
            }
            ReceivingPlayer = null;
        }

        if (Field.Ball.LastOwner && Field.Ball.LastOwner.MyTeam == this)
        {
            LastBallOwner = Field.Ball.LastOwner;
        }

        // The controller is passed as ignore, so it can never become its own supporter.
        if (ControllingPlayer != null)
        {
            CalculateSupporter(ControllingPlayer);
        }
      
            // Possession holds with an unfrozen controller, or with a loose ball last touched by
            // one of our players.
            HasPossesion = (ControllingPlayer != null && !ControllingPlayer.IsFrozen)
                || (Field.Ball.owner == null && Field.Ball.LastOwner != null && Field.Ball.LastOwner.MyTeam == this);

        if (HasPossesion && Field != null && !Field.GameStateMachine.IsState(Field.penaltyState) && Field.GameOn)
        {
            teamStadistics.possesionTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Each player takes HomeRegion from the tactic slot with the same index, so the tactic must
    /// have at least Players.Count entries. IA players other than the receiver, the controller and
    /// goalkeepers are sent home whatever their current state.
    /// </summary>
    public void ApplyTacticToWaitingPlayers(string tacticSt)
    {
        PlayerPositionData[] TacticToApply = TeamTactics.GetTactic(TeamSide, SelectedTactic, tacticSt);
        for (int i = 0; i < Players.Count; i++)
        {
            BasePlayer player = Players[i];
            player.HomeRegion = Field.GetRegionTransform(TacticToApply[i].HomeRegionIndex);

            if (player is IAPlayer)
            {
                IAPlayer iaplayer = (player as IAPlayer);
                if (player != ReceivingPlayer && player != ControllingPlayer && !player.IsGoalKeeper)
                {
                    iaplayer.IA_ST_Machine.SetState(iaplayer.gotoHomeState);
                }
            }
        }
    }
}
