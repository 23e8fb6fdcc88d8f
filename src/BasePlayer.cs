/*
 * Drives one footballer. Each frame it works out the frozen state, ball control, speed limits,
 * animator parameters, distance to the ball and stamina, then hands behaviour to a
 * StateMachine<BasePlayer>. That machine's states are allocated once and reused. PassTo, Shoot and
 * Slide fill in AimingToTargetState and set its NextState to the state that performs the action,
 * while Celebrate switches state directly. LoadCharacter builds the visual model and Animator from
 * an asset bundle, and Setup assigns MyTeam. A background coroutine keeps EnemiesByDistance sorted
 * and sets IsThreatened, while OnCollisionEnter settles who owns the ball when players touch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class BasePlayer : MovingEntity, IComparable<BasePlayer>
{
    #region Fields

    public Transform PowerUpTransform;
    public Transform Pelvis;
    public Animator InfoAnimator;
    public Transform CameraNode;
    public bool isKicker = false;
    /// <summary>
    /// Compared against the plain distance of the nearest enemy, not a squared one: with the
    /// default 5, an enemy counts as a threat only when closer than 5 units and in front.
    /// </summary>
    public bool IsIA = true;
    public BaseGame bg;

    public bool Invencible = false;

    public PlayerDataJSON.CATEGORY Category = PlayerDataJSON.CATEGORY.DEFENSE;

    /// <summary>
    /// Stamina kept in the range 0 to 1 by Update. Each point below 1 costs 2 units of MaxSpeed, so
    /// 0.5 lowers the limit by 1.
    /// </summary>
    public float Performance = 1;

    /// <summary>
    /// Scales stamina drain by (1 - Control) and recovery by Control. At 1 the player never tires.
    /// It also weights the random ball contest in OnCollisionEnter.
    /// </summary>
    public float Control = 1;

    public float ThreatheanedDistance = 5.0f;

    /// <summary>
    /// Recomputed every frame as SpeedMultiplicator == 0. While set, the body is fully constrained
    /// and kinematic, and the state machine is not updated.
    /// </summary>
    public bool IsFrozen = false;

    /// <summary>
    /// Read from the receiver, not the passer: PassTo copies the target player's Precision into
    /// PassToTargetState.PassPrecision.
    /// </summary>
    public float Precision = 1.0f;

    public float AngleToPass = 5.0f;


    public float EnemyDistanceInPassPosition = 5.0f;


    public float RadiusRayToShoot = 1.0f;
    /// <summary>
    /// Sphere-cast radius Uncheck uses to find opponents lying along a pass line.
    /// </summary>
    public float RadiusRayToPass = 4.0f;

    public float MaxSpeedWithBall = 5.0f;
    /// <summary>
    /// Both speed values are upper limits before stamina is applied. Update also uses the unreduced
    /// value to normalise the animator Speed parameter.
    /// </summary>
    public float MaxSpeedWithoutBall = 6.5f;

    public float Agresivity = 0.0f;

    public float DistanceSQRToAttackToEnemies = 10.0f;

    public float PredictionToAttackToEnemies = 0.1f;

    public float ForceToAttackToEnemies = 10.0f;

    public float NormalizedTimeToShoot = 0.3f;
    public float NormalizedTimeToPass = 0.4f;
    public float NormalizedTimeToLongPass = 0.3f;
    public float NormalizedTimeToHandPass = 0.3f;


    public float InterpolateValueToAim = 5.0f;
    

    /// <summary>
    /// Seconds between refreshes of EnemiesByDistance in the CalculateDistanceToEnemies coroutine.
    /// </summary>
    public float TimeToUpdateDistanceOfEnemies = 0.5f;

    public BehaviourCallbacks AnimatorStMachine;
    public Animator Animator;

    /// <summary>
    /// True while Ball.Owner is this player. LastControllingBall holds the previous frame's value
    /// so Update can detect a change.
    /// </summary>
    public bool ControllingBall;
    public bool LastControllingBall;
    public Transform AttachNode;
    public FieldBall Ball;

    //Estados para pasar

    public StateMachine<BasePlayer> BasePlayerStateMachine;
    /// <summary>
    /// Each state object is created once per player and reconfigured before every SetState, so its
    /// fields carry the parameters of the next action.
    /// </summary>
    public Celebration CelebrationState = new Celebration();
    public AimingToTarget AimingToTargetState = new AimingToTarget();
    public PassToTarget PassToTargetState = new PassToTarget();
    public InterceptTheBall InterceptTheBallState = new InterceptTheBall();
    public Sliding SlidingState = new Sliding();
    public ShootToTarget ShootToTarget = new ShootToTarget();
    public SuperShootToTarget SuperShootToTarget = new SuperShootToTarget();
    public KickOffState KickOffState = new KickOffState();
    public PenaltyPlayerState PenaltyState = new PenaltyPlayerState();
    public Transform HomeRegion;
	/// <summary>
	/// Name of the current state for inspection, or "null" when the machine has no state; refreshed
	/// every Update.
	/// </summary>
	public string BasePlayerStateMachineCS = string.Empty;

    public Team MyTeam;
    /// <summary>
    /// Squared distance to the ball on the horizontal plane, with y ignored. CompareTo sorts
    /// players by it.
    /// </summary>
    public float DistanceSQRToBall;
    public string AnimatorShootAnim = "Shoot";
    public string AnimatorPassAnim = "Pase_Bajo";
    public string AnimatorLongPassAnim = "Pase_Alto";
    public string AnimatorSlide = "Slide";
    public string AnimatorHandPass;

    /// <summary>
    /// Hashes of the animation names above, filled in Awake.
    /// </summary>
    [HideInInspector]
    public int AnimatorShootAnimId;
    [HideInInspector]
    public int AnimatorPassAnimId;
    [HideInInspector]
    public int AnimatorLongPassAnimId;
    [HideInInspector]
    public int AnimatorHandPassAnimId;
    [HideInInspector]
    public int AnimatorSlideId;
    public float InterpolatedSpeed;
    /// <summary>
    /// True when this player lies on the positive z side of the ball's local space.
    /// </summary>
    public bool InFrontOfBall;
    public bool IsThreatened;
    /// <summary>
    /// One entry per opponent, sorted nearest first and reused in place, so entries are overwritten
    /// by index rather than reallocated.
    /// </summary>
    public List<EnemyData> EnemiesByDistance = new List<EnemyData>();

    private ManagedCoroutine managedCoroutine;
	
	public AudioSource source;
    public AudioSource CommentaristAudio;
	
	public bool IsGoalKeeper;

    public AudioClip ItsMeSound;
    public AudioClip StopSound;
    /// <summary>
    /// Static, so it is shared by every player. PlayItsMe uses it to avoid repeating the voice clip
    /// for the same player twice in a row.
    /// </summary>
    public static string LastSoundName = string.Empty;

    public ReplayRecord record;

    public Vector3 targetShootPosition;

    public Goal AuxGoal;

    /// <summary>
    /// Constraints saved before freezing, so Update can restore them when the player thaws.
    /// </summary>
    private RigidbodyConstraints constraints;

    #endregion

    /// <summary>
    /// Shoot and GetRandomSuperShoot index this list by position, so each entry's first argument
    /// should match its place in the list.
    /// </summary>
    protected List<SuperShootData> superShootData = new List<SuperShootData>()
    {
        new SuperShootData(0, "SuperShoot1", 0.409f, 0f, SpecialFunctions.OverheadKick),
        new SuperShootData(1, "SuperShoot2", 0.444f, 0.95f,  SpecialFunctions.QuietSuperShoot),
        new SuperShootData(2, "SuperShoot3", 0.412f, 0.95f,  SpecialFunctions.AdvanceTumble),
    };

    /// <summary>
    /// Order matters: Celebrate draws wins from entries 0 to 4 and losses from 5 to 8.
    /// </summary>
    protected List<CelebrationData> celebrationData = new List<CelebrationData>(){
        new CelebrationData(0, "Celebration1"),
        new CelebrationData(1, "Celebration2"),
        new CelebrationData(2, "Celebration3"),
        new CelebrationData(3, "Celebration4"),
        new CelebrationData(4, "Celebration5"),
        new CelebrationData(5, "Frustation1"),
        new CelebrationData(6, "Frustation2"),
        new CelebrationData(7, "Frustation3"),
        new CelebrationData(8, "Frustation4")
    };

    public int myId;
    public int TeamId;

    public void Celebrate(bool win)
    {
        // The integer Random.Range excludes its upper bound, so Range(0, 5) picks one of the five
        // celebrations and Range(5, 9) one of the four frustrations.
        CelebrationState.data = win ? celebrationData[UnityEngine.Random.Range(0, 5)] : celebrationData[UnityEngine.Random.Range(5, 9)];
        BasePlayerStateMachine.SetState(CelebrationState);
    }

    #region Unity_Methods

    /// <summary>
    /// Clears movement, ball and action parameters so a re-enabled player does not resume a stale
    /// animation.
    /// </summary>
    void OnDisable()
    {
        if (Animator != null)
        {
            Animator.SetBool("ControllingBall", false);
            Animator.SetFloat("Speed", 0);
            Animator.ResetTrigger("Action1");
            Animator.ResetTrigger("Action2");
            Animator.ResetTrigger("Action3");
        }
    }

    public override void Awake()
    {
        base.Awake();

        source = gameObject.GetComponent<AudioSource>();
        source.loop = false;
        source.playOnAwake = false;

        CommentaristAudio = gameObject.AddComponent<AudioSource>();
        CommentaristAudio.outputAudioMixerGroup = source.outputAudioMixerGroup;
        CommentaristAudio.spatialBlend = 0;


        // Written this way, Animator.StringToHash binds to the static method on the
        // UnityEngine.Animator type, so these hashes are valid even before the Animator field is
        // assigned.
        AnimatorShootAnimId = Animator.StringToHash(AnimatorShootAnim);
        AnimatorPassAnimId = Animator.StringToHash(AnimatorPassAnim);
        AnimatorLongPassAnimId = Animator.StringToHash(AnimatorLongPassAnim);
        AnimatorSlideId = Animator.StringToHash(AnimatorSlide);
        AnimatorHandPassAnimId = Animator.StringToHash(AnimatorHandPass);
        if (Animator != null)
        {
            AnimatorStMachine = Animator.GetBehaviour<BehaviourCallbacks>();
        }

        // Assumes the scene contains a single FieldBall; the first one found becomes this player's
        // ball.
        Ball = FindObjectOfType<FieldBall>();

        BasePlayerStateMachine = new StateMachine<BasePlayer>(this);
        // Starts in kick-off; Start sets the same state again after registering with the team
        // mail.
        BasePlayerStateMachine.SetState(KickOffState);

        // The enemy-distance loop runs for the player's lifetime and is wrapped in
        // ManagedCoroutine.
        managedCoroutine = new ManagedCoroutine(CalculateDistanceToEnemies());

        StartCoroutine(managedCoroutine.Start());
        // Snapshot of the initial constraints, so an unfreeze has something to restore if the
        // player was frozen before Update saved a newer value.
        constraints = Body.constraints;

    }

    public void PlayItsMe()
    {
        // Without a team or field the clip plays regardless of who spoke last. In a match it plays
        // only when a different player spoke last, and never over a clip already playing.
        bool noField = MyTeam == null || (MyTeam != null && MyTeam.Field == null);
        if ((noField || (LastSoundName != name)) && !CommentaristAudio.isPlaying)
        {
            CommentaristAudio.clip = ItsMeSound;
            CommentaristAudio.volume = 0.13f;
            CommentaristAudio.Play();
            LastSoundName = this.name;
        }
    }

    public virtual void LoadCharacter( ref List<AssetBundle> bundles , PlayerDataJSON data, int i)
    {
        // Wires in data for one player: sounds from Resources, then the model prefab from an asset
        // bundle. Bundles this call touches are recorded in the caller's list, each added only
        // once.
        TeamId = i;
        myId = data.Id;

        ItsMeSound = Resources.Load<AudioClip>(data.ItsMeSound);
        StopSound = Resources.Load<AudioClip>(data.StopSound);

		string prefabPath = data.PlayerPrefab;
		// PlayerPrefab is expected as "folder/name"; it needs at least one '/' or indexing
		// prefabPathParts[1] throws.
		string[] prefabPathParts = prefabPath.Split(new char[]{'/'});
		string assets = prefabPathParts[0].ToLower();
		// For example "Red/Ace" gives the bundle "red_models" and the asset "Ace_p".
		string player = prefabPathParts[1] + "_p";

		assets += "_models";
	
		// Loads the bundle only if it is absent or was unloaded; otherwise the cached bundle is
		// reused.
		if (!AssetBundleLoaderMgr.bundles.ContainsKey(assets) || AssetBundleLoaderMgr.bundles[assets] == null)
		{
			AssetBundleLoaderMgr.LoadBundle(assets);
		}
		
		if (bundles.IndexOf(AssetBundleLoaderMgr.bundles[assets]) < 0)
		{
			bundles.Add(AssetBundleLoaderMgr.bundles[assets]);
		}
		

		GameObject Prefab = AssetBundleLoaderMgr.bundles[assets].LoadAsset<GameObject>(player);
		

        GameObject aux = Instantiate(Prefab);
		aux.ReloadShader();
		
        if (aux == null)
            return;

        // The model becomes a child with its transform reset, so it sits exactly on this player's
        // root.
        aux.transform.parent = transform;
        aux.transform.localPosition = Vector3.zero;
        aux.transform.localScale = Vector3.one;
        aux.transform.localRotation = Quaternion.identity;

       

        Transform AttachPoint = aux.transform.Find("Ball");

        if (AttachPoint != null)
        {
            // Moves AttachNode under the model's "Ball" bone, so the attach point follows the
            // animation; models without that bone keep the old parent.
            AttachNode.transform.parent = AttachPoint;
            AttachNode.localPosition = Vector3.zero;
        }

        Animator = aux.GetComponentInChildren<Animator>();
        // Replaces the model's controller with the one at the Resources path named by its
        // SkelegonSelector component.
        LoadInProjectAnimator();
        Animator.updateMode = AnimatorUpdateMode.Normal;
        Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        if (Animator != null)
        {
            AnimatorStMachine = Animator.GetBehaviour<BehaviourCallbacks>();
        }

        // The replay recorder sits on the Animator's parent object and records that Animator.
        ReplayRecord record = Animator.transform.parent.gameObject.AddComponent<ReplayRecord>();
        record.animasyon = Animator;

        this.record = record;

        var goals = FindObjectsOfType<Goal>();
        // AuxGoal becomes the first goal found on the negative z side of the field, in
        // FindObjectsOfType order.
        foreach( Goal g in goals)
        {
            if( g.transform.position.z < 0 )
            {
                AuxGoal = g;
                break;
            }
        }


        // The lookups go by substring match: PowerUpTransform takes the first child whose name
        // contains "Pelvis", and Pelvis the first containing "PlayerRoot".
        PowerUpTransform = GetChildWhoContainsTheName(Animator.gameObject, "Pelvis");
        Pelvis = GetChildWhoContainsTheName(Animator.gameObject, "PlayerRoot");
        
        OnSetupPelvis();
    }


    public static void RenameChilds( GameObject mono)
	{
		// GetComponentsInChildren includes the root itself, so the root can be renamed too. Every
		// "Bip001" within a name becomes "Bip003".
		Transform[] childs = mono.GetComponentsInChildren<Transform>();
	
		foreach( Transform child in childs)
		{
			if( child.name.Contains("Bip001"))
			{
				child.name = child.name.Replace("Bip001", "Bip003");
			}
		}
	}

    public void LoadInProjectAnimator()
    {
        Animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(Animator.GetComponent<SkelegonSelector>().skelegonPath);
    }

    /// <summary>
    /// Hook for subclasses, called at the end of LoadCharacter once PowerUpTransform and Pelvis are
    /// set.
    /// </summary>
    public virtual void OnSetupPelvis()
    {
    }

    public static Transform GetChildWhoContainsTheName(GameObject fromGameObject, string Name )
    {
       // Searches the object and its active descendants in hierarchy order and returns the first
       // whose name contains Name, or null if none does.
       Transform[] childs = fromGameObject.transform.GetComponentsInChildren<Transform>();

       foreach( Transform t in childs )
       {
            if( t.gameObject.name.Contains(Name))
                return t;

       }

       return null;
    }


    public virtual void ShowInfo(bool yes, bool forceSelection = false)
    {
        if (InfoAnimator != null)
            InfoAnimator.SetBool("Show", yes);
    }

    public float GetBallNormalizedDistanceInX()
    {
        // Measured along world z, from this team's goal centre toward the opponent's. With goals
        // at z -15 and 15 and the ball at 0, the result is 15 / 30 = 0.5.
        float maxDistance = Mathf.Abs(MyTeam.OpponentTeam.MyGoal.Center.transform.position.z - MyTeam.MyGoal.Center.position.z);

        float normalizedDistance = Mathf.Abs(Ball.transform.position.z - MyTeam.MyGoal.Center.transform.position.z) / maxDistance;
        return normalizedDistance;
    }

    public float GetBallDistanceInX()
    {
        float distance = Mathf.Abs(Ball.transform.position.z - MyTeam.MyGoal.Center.transform.position.z);
        return distance;
    }

    public void CallToStartGameWhenNotHasReceiver()
    {
        // Started by name, so it can also be stopped by name.
        StartCoroutine("StartGame");
    }

    protected IEnumerator StartGame()
    {
        // Waits until the ball has moved at least 0.8 units from where it was when the coroutine
        // began, then tells the field the game has started.
        Vector3 InitialBallPosition = Ball.transform.position;
        while ((InitialBallPosition - Ball.transform.position).magnitude < 0.8f)
        {
            yield return null;
        }

        if (MyTeam != null && MyTeam.Field != null)
        {
            MyTeam.Field.StartGame();
        }
    }

    IEnumerator CalculateDistanceToEnemies()
    {
        bool firstTime = true;
        // Runs forever. Each pass measures every opponent, sorts the list nearest first, decides
        // IsThreatened, then sleeps for TimeToUpdateDistanceOfEnemies.
        while (true)
        {
            int index = 0;
            if (MyTeam != null && MyTeam.OpponentTeam != null)
            {
                // Holds off until both teams have at least four players, so the list is built from
                // full rosters.
                while (MyTeam.Players.Count < 4 || MyTeam.OpponentTeam.Players.Count < 4)
                    yield return null;

                for (int i = 0; i < MyTeam.OpponentTeam.Players.Count; ++i)
                {
                    BasePlayer player = MyTeam.OpponentTeam.Players[i];
                    // A destroyed opponent ends the whole coroutine, not just this pass.
                    if (!player)
                        yield break;

                    Vector3 TargetToMove = player.transform.position - transform.position;

                    // The first pass adds one entry per opponent; later passes overwrite entries
                    // by position, because sorting has already reordered them.
                    if (firstTime)
                        EnemiesByDistance.Add(new EnemyData(TargetToMove.magnitude, player));
                    else
                    {
                        EnemiesByDistance[index].distance = TargetToMove.magnitude;
                        EnemiesByDistance[index].basePlayer = player;
                    }
                    index++;
                }

                firstTime = false;
                EnemiesByDistance.Sort(EnemyData.OrderByDistance);

                if (EnemiesByDistance.Count > 0)
                {
                    // A threat only matters while this player owns the ball or the team has
                    // possession. The one-frame wait comes before the check, so it is repeated.
                    if (Ball.Owner == this || MyTeam.HasPossesion)
                    {

                        yield return null;
                        if (EnemiesByDistance.Count > 0 && EnemiesByDistance[0] != null && EnemiesByDistance[0].basePlayer != null)
                        {
                            Vector3 posInLocalSpace = transform.InverseTransformPoint(EnemiesByDistance[0].basePlayer.transform.position);

                            // Threatened means the nearest opponent is ahead (positive local z)
                            // and closer than ThreatheanedDistance.
                            IsThreatened = posInLocalSpace.z > 0 && EnemiesByDistance[0].distance < ThreatheanedDistance;
                        }
                    }
                    else
                        IsThreatened = false;
                }
                else
                    IsThreatened = false;
            }


            yield return new WaitForSeconds(TimeToUpdateDistanceOfEnemies);
        }

    }

    /// <summary>
    /// Immediate version of the coroutine's work. It grows the list when there are more opponents
    /// than entries, so it is also usable before the coroutine's first pass.
    /// </summary>
    public void CalculateEnemiesByDistance()
    {
        int index = 0;
        if (MyTeam != null && MyTeam.OpponentTeam != null)
        {
            for (int i = 0; i < MyTeam.OpponentTeam.Players.Count; ++i)
            {
                BasePlayer player = MyTeam.OpponentTeam.Players[i];
                Vector3 TargetToMove = player.transform.position - transform.position;

                if (index < EnemiesByDistance.Count)
                {
                    EnemiesByDistance[index].distance = TargetToMove.magnitude;
                    EnemiesByDistance[index].basePlayer = player;
                }
                else
                    EnemiesByDistance.Add(new EnemyData(TargetToMove.magnitude, player));

                index++;
            }

            EnemiesByDistance.Sort(EnemyData.OrderByDistance);

            // Reads EnemiesByDistance[0], so while this side has the ball the opponent team needs
            // at least one player.
            if (Ball.Owner == this || MyTeam.HasPossesion)
            {
                Vector3 posInLocalSpace = transform.InverseTransformPoint(EnemiesByDistance[0].basePlayer.transform.position);

                IsThreatened = posInLocalSpace.z > 0 && EnemiesByDistance[0].distance < ThreatheanedDistance;
            }
            else
                IsThreatened = false;
        }
    }

    public void RegisterToTeamMail()
    {
        if (MyTeam != null && MyTeam.Mail != null)
        {
            // Registration is keyed by this transform and done at most once, so calling this again
            // is harmless.
            if (!MyTeam.Mail.IsRegistered(transform))
                MyTeam.Mail.Register(transform, OnReceiveSMS);
        }
    }

    public override void Start()
    {
        RegisterToTeamMail();
        BasePlayerStateMachine.SetState(KickOffState);
        bg = FindObjectOfType<BaseGame>();
        base.Start();
    }

    public virtual void OnReceiveSMS(MessageBox mail, object sms)
    {

    }

    #endregion

    /// <summary>
    /// Sorting by DistanceSQRToBall puts the closest player first. Mathf.Sign returns 1 for zero,
    /// so equal distances give 1.
    /// </summary>
    public int CompareTo(BasePlayer player)
    {
        return (int)Mathf.Sign(DistanceSQRToBall - player.DistanceSQRToBall);
    }

    /// <summary>
    /// Reduced update for players driven over the network: it refreshes the flags and ball distance
    /// and steps the state machine, but skips physics, animation and stamina. Unlike Update, it
    /// steps the machine even while frozen.
    /// </summary>
    public void UpdateNetPLayer()
    {
        IsFrozen = SpeedMultiplicator == 0;

        if (Ball != null)
            ControllingBall = Ball.Owner == this;

        if (Ball != null)
        {
            Vector3 dist = transform.position - Ball.transform.position;
            dist.y = 0;
            DistanceSQRToBall = dist.sqrMagnitude;

            Vector3 posInLocalSpace = Ball.transform.InverseTransformPoint(transform.position);

            InFrontOfBall = posInLocalSpace.z > 0;
        }
        BasePlayerStateMachine.Update();
    }

    public override void Update()
    {
        if (isANetNPJ)
        {
            UpdateNetPLayer();
            return;
        }

        if (Animator != null && AnimatorStMachine == null)
        {
            AnimatorStMachine = Animator.GetBehaviour<BehaviourCallbacks>();
        }

        IsFrozen = SpeedMultiplicator == 0;

        // Comparing with the full freeze mask makes the save-and-freeze happen once per freeze,
        // not every frame. A repeated save would overwrite the saved constraints with the frozen
        // mask.
        if (IsFrozen && Body.constraints != (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ))
        {
            constraints = Body.constraints;
            Body.constraints = ((RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ));
            Body.isKinematic = true;
        }
        else if(!IsFrozen && Body.constraints == (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ))
        {
            Body.constraints = constraints;
            Body.isKinematic = false;
        }

        if (Ball != null)
            ControllingBall = Ball.Owner == this;

        float maxSpeed = 0;

        if (ControllingBall)
        {
			// Stamina lowers the top speed: with Performance 0.5 the limit is 5 - 1 = 4 with the
			// ball and 6.5 - 1 = 5.5 without it.
			MaxSpeed =( MaxSpeedWithBall - (2.0f * (1.0f - Performance) ));
			maxSpeed = MaxSpeedWithBall;
        }
        else
        {
			MaxSpeed =( MaxSpeedWithoutBall - (2.0f * (1.0f - Performance)));
			maxSpeed = MaxSpeedWithoutBall;
        }
        

        if (Animator != null)
        {
            Animator.enabled = !(SpeedMultiplicator == 0.0f);
            // Speed is normalised by the unreduced limit and eased toward it at rate 6 per second,
            // so a tired player's run animation never reaches 1.
            InterpolatedSpeed = Mathf.Lerp(InterpolatedSpeed, CurrentSpeed / maxSpeed, 6.0f * Time.deltaTime);
            Animator.SetFloat("Speed", InterpolatedSpeed);
            Animator.SetBool("ControllingBall", ControllingBall);
            Animator.SetBool("IsGoalKeeper", IsGoalKeeper);
        }

        // The inherited movement update runs only while no state is active; an active state takes
        // over movement itself.
        if (BasePlayerStateMachine.IsState( null ) && !IsFrozen)
            base.Update();

        if (!IsFrozen)
            BasePlayerStateMachine.Update();
		
		BasePlayerStateMachineCS = BasePlayerStateMachine.GetCurrentState() == null ? "null" : BasePlayerStateMachine.GetCurrentState().ToString();

        if (Ball != null)
        {
            Vector3 dist = transform.position - Ball.transform.position;
            dist.y = 0;
            DistanceSQRToBall = dist.sqrMagnitude;

            Vector3 posInLocalSpace = Ball.transform.InverseTransformPoint(transform.position);

            InFrontOfBall = posInLocalSpace.z > 0;
        }

        // Fires whenever ball control changes, on losing the ball as well as on gaining it.
        if (ControllingBall != LastControllingBall)
        {
            OnTakeBall();
        }

        //? calculo de cansancio, actualmente se baso en que a mayor velocidad gasta mas, y a menor menos se recupera
        if (SpeedMultiplicator == 1 )
        {
            // Stamina changes only at full speed multiplier, and only while the game is on.
            // Without a team or field, or for a team flagged stupidTeam, it changes at any time.
            if (MyTeam == null || MyTeam.stupidTeam || (MyTeam.Field == null || (MyTeam.Field != null && MyTeam.Field.GameOn)))
            {
                // Running counts as effort above 40% of MaxSpeed for AI teams and above 80% for
                // others.
                float factor = (MyTeam == null || MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA) ? 0.4f : 0.8f;
                if (CurrentSpeed >= (MaxSpeed * factor))
                {
                    if (MyTeam == null || MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA)
                    {
                        var IAComponent = (IAPlayer)this;
                        if (IAComponent.IsControlledByPlayer())
                        {
                            // AI-team players tire only while IsControlledByPlayer() is true. With
                            // Control 0.5 that costs 0.0035 per second.
                            Performance -= Time.deltaTime * 0.007f * (1.0f - Control);    
                        }
                    }
                    else
                    {
                        // Other teams tire at 0.1 × (1 - Control) per second. With Control 0.5,
                        // one second of running costs 0.05.
                        Performance -= Time.deltaTime * 0.1f * (1.0f - Control);
                    }
                  
                }
                else
                {
                    if (MyTeam == null || MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA)
                    {
                        // AI-team players recover only when nearly stopped, below 0.1 speed, and
                        // very slowly. Other players recover whenever they are under the effort
                        // threshold.
                        if (CurrentSpeed < 0.1f)
                        Performance += Time.deltaTime * 0.001f * Control;
                    }
                    else
                    {
                        Performance += Time.deltaTime * 0.1f * Control; 
                    }
                   
                   
                }

                Performance = Mathf.Clamp(Performance, 0.0f, 1.0f);
            }
        }

        // Updated last, so the comparison above sees the previous frame's value.
        LastControllingBall = ControllingBall;

    }

    public void ResetAnimation()
    {
        if (Animator != null)
        {
            // Forces the "Run" state at time 0 and evaluates the Animator once, so the pose
            // updates immediately rather than on the next frame.
            Animator.ResetAnimator("Run", 0);
            Animator.Update(0.01f);
        }
    }

    protected virtual void OnTakeBall()
    {
        // Sends an INeedASupporter message through the team mail on each change in ball control.
        if (MyTeam)
            MyTeam.Mail.SendSMS(new INeedASupporter(transform, this));
    }

    public override void FixedUpdate()
    {
        if (!IsFrozen)
        {
            base.FixedUpdate();
            BasePlayerStateMachine.FixedUpdate();

            if (!isANetNPJ)
            {
                // Damps velocity by Friction on every physics step for locally simulated players;
                // network players keep the velocity they are given.
                Body.velocity *= Friction;
            }
        }
        
    }

    #region Functions_for_passes


    public void PassTo(BasePlayer player, Vector3 Position, PassToTarget.PASS_TYPE passType, bool isKickOff = false)
    {
        // For receivers on a normal team, the target point may first be nudged sideways around
        // opponents lying on the pass line.
        if (player.MyTeam != null && !player.MyTeam.stupidTeam)
            Uncheck(player, ref Position, passType);
        AimingToTargetState.TargetPosition = Position;
        AimingToTargetState.NextState = PassToTargetState;

        // The pass is configured here but not started: aiming turns toward Position first, then
        // its NextState performs the pass.
        PassToTargetState.PassPrecision = player.Precision;
        PassToTargetState.PassPosition = Position;
        PassToTargetState.Target = player;
        PassToTargetState.type = passType;
        PassToTargetState.IsKickOff = isKickOff;
        BasePlayerStateMachine.SetState(AimingToTargetState);
    }

    private void Uncheck(BasePlayer player, ref Vector3 Position, PassToTarget.PASS_TYPE passType, int depth = 0)
    {
        IAPlayer thisPlayer = this as IAPlayer;
        // Adjusts only for IAPlayer instances whose control is IA and which IsControlledByPlayer()
        // reports as player-controlled; everyone else passes to Position unchanged.
        if (thisPlayer != null && thisPlayer.control == HumanPlayer.CONTROL_TYPE.IA && thisPlayer.IsControlledByPlayer()  )
        {
            Vector3 dir = Position - this.transform.position;
            // The cast covers the whole path to the target, on the Player layer only.
            RaycastHit[] hits = Physics.SphereCastAll(new Ray(transform.position, dir), RadiusRayToPass * 1.0f, dir.magnitude, 1 << LayerMask.NameToLayer("Player"));
            if (hits != null && hits.Length > 0)
            {
                foreach (var hit in hits)
                {
                    // Ignores the passer, the receiver, teammates and anyone behind the passer;
                    // the first remaining hit triggers an adjustment.
                    if (hit.collider.gameObject != this.gameObject && hit.collider.gameObject != player.gameObject)
                    {
                        var p = hit.collider.GetComponent<BasePlayer>();
                        if (p != null && p.MyTeam == this.MyTeam)
                            continue;

                        float dot = transform.InverseTransformPoint(hit.collider.transform.position).z;
                        if (dot < 0)
                            continue;

                        // offset = (1 - passLength/50) × (1 - obstacleDistance/50), with a zero
                        // result replaced by 0.001. For a 20-unit pass and an opponent 10 units
                        // away: 0.6 × 0.8 = 0.48 units.
                        float ax = (transform.position - Position).magnitude;
                        ax = 1f - ax / 50f;
                        if (ax == 0f)
                        {
                            ax = 0.001f;
                        }
                        float z = (transform.position - hit.collider.transform.position).magnitude;
                        z = 1f - z / 50f;
                        if (z == 0f)
                        {
                            z = 0.001f;
                        }
                        float offset = ax * z;
                        bool hitOnRight = transform.InverseTransformPoint(hit.collider.transform.position).x > 0f;
                        Vector3 toPosition = Position - transform.position;
                        // Moves the target sideways away from the obstacle: an opponent to the
                        // right (positive local x) shifts the point left, and one to the left
                        // shifts it right.
                        Position = (transform.position + toPosition) + ((!hitOnRight) ? (offset * transform.right) : (-offset * transform.right));

                        // Rechecks the moved target, up to ten more times. If the path is still
                        // blocked after that, the pass goes to the receiver's current position.
                        if (depth < 10)
                            Uncheck(player, ref Position, passType, 1 + depth);
                        else
                            Position = player.transform.position;
                        break;
                    }
                }
            }
        }
    }

    #endregion

    #region Collision_Methods

    protected void OnCollisionEnter(Collision collision)
    {
        if (Ball == null)
            return;

        if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "GoalKeeper")
        {
            // Only the ball owner resolves contact, and an Invencible owner never loses the ball
            // here.
            if (!Invencible && Ball.Owner == this)
            {
                BasePlayer player = collision.gameObject.GetComponent<BasePlayer>();

                if (!Ball.ICanBeOwner(player))
                {
                    return;
                }


                // When the opponent is frozen and this player is not, this player stops dead and
                // is set as owner again.
                if (player != null && player.IsFrozen)
                {
                    if (IsFrozen)
                        return;
                    Body.velocity = Vector3.zero;
                    Body.angularVelocity = Vector3.zero;
                    Ball.SetOwner(this);
                }

                if (player != null && this != null && player.MyTeam != null && MyTeam != null && player != this && player.MyTeam == MyTeam)
                {
                    return;
                }
                

                // A goalkeeper inside his area takes the ball outright on contact.
                if (player.IsGoalKeeper && ((IAGoalKeeper)player).IsInArea)
                {
                    player.Body.velocity = Vector3.zero;
                    Ball.SetOwner(player);
                    return;
                }

                // Beyond the goalkeeper case, only a sliding tackle near a wall can win the ball.
                if (player.MyTeam != null && player.MyTeam.Field != null && MyTeam.Field.IsNearFromWall(transform.position) && player.BasePlayerStateMachine.IsState(player.SlidingState))
                {
                    IAPlayer i = this as IAPlayer;
                    IAPlayer j = player as IAPlayer;
                    if (i.IsFrozen && j.BasePlayerStateMachine.IsState(j.SlidingState))
                    {
                        Ball.SetOwner(player);
                        return;
                    }

                    // Random contest: the owner draws from 0 to Control and the tackler from 0 to
                    // 4 × Control. With both at 1, the tackler wins 7 times in 8.
                    float ourchance = UnityEngine.Random.Range(0, Control);
					
					float otherchance = UnityEngine.Random.Range(0, player.Control * 4);

                    if (otherchance > ourchance)
                        Ball.SetOwner(player);
                }
            }
        }
    }

    #endregion

    #region Functions_for_shoot
    public void Shoot(Vector3 force, int index)
    {
        // Inside its own area, outside a penalty, a shot pointing more than 90° from the goal's
        // forward has its z reversed and its x zeroed, sending it straight back upfield.
        if (MyTeam != null && MyTeam.MyGoal != null && MyTeam.MyGoal.IsInArea(transform.position) && 
                MyTeam != null && MyTeam.Field != null && !MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState))
        {
            float angle = Vector3.Angle(MyTeam.MyGoal.transform.forward, force);

            if (angle > 90)
            {
                force.z *= -1;
                force.x = 0;
            }
        }

        

        bool isSpecial = MyTeam != null && MyTeam.NextIsSuperShoot;

        // A super shot is used up by one shot: the flag is cleared and the game is notified. On an
        // AI team, this player's AI machine also switches to ControlKinesisState.
        if( MyTeam != null && MyTeam.NextIsSuperShoot )
        {
            MyTeam.NextIsSuperShoot = false;
            bg.OnSpecialShoot( this );

            if ( MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA )
            {
                IAPlayer p = this as IAPlayer;
                p.IA_ST_Machine.SetState(p.ControlKinesisState);
            }
        }

        if (MyTeam != null)
            MyTeam.teamStadistics.Shoots++;


		// Aiming turns toward the point one force vector ahead, then hands over to a normal or
		// super shot.
		AimingToTargetState.TargetPosition = transform.position + force;
        if (!isSpecial)
        {
            AimingToTargetState.NextState = ShootToTarget;
            ShootToTarget.Intensity = force;
        }
        else
        {
            AimingToTargetState.NextState = SuperShootToTarget;
            SuperShootToTarget.data = superShootData[index];

            // Lift is scaled per super shot: index 0 keeps 30% of force.y and index 2 keeps 40%,
            // while index 1 keeps all of it. A y of 10 on index 0 becomes 3.
            float factor = 1.0f;

            
            if (MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA)
            {
                if (index == 0)
                    factor = 0.3f;
                else if (index == 2)
                    factor = 0.4f;
            }
            else
            {
                if (index == 0)
                    factor = 0.3f;
                else if (index == 2)
                    factor = 0.4f;
            }

            force.y *= factor;

            SuperShootToTarget.Intensity = force;
        }

        BasePlayerStateMachine.SetState(AimingToTargetState);
    }

    public bool IsMiniGame()
    {
        return MyTeam == null || MyTeam.stupidTeam;
    }

    public SuperShootData GetRandomSuperShoot( ref int index)
    {
        // Mini-games and penalties always use super shot 1. Otherwise one of the three is picked
        // at random, since the integer Range excludes Count. The index is passed back so it can go
        // to Shoot.
        if (IsMiniGame() || (MyTeam != null && MyTeam.Field != null && MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState)))
        {
            index = 1;
        }
        else
        {
            index = UnityEngine.Random.Range(0, superShootData.Count);
        }
        
        return superShootData[index];
    }

    /// <summary>
    /// The arguments are not used; the result is just the team's NextIsSuperShoot flag.
    /// </summary>
    public bool IsSpecialShoot(Vector3 force, ref Vector3 GoalPoint)
    {
        return MyTeam.NextIsSuperShoot;
    }
    #endregion

    #region Functions_for_slide
    public void Slide(float force, Vector3 target)
    {
        // Aiming runs first, then SlidingState is entered with this force.
        SlidingState.force = force;
        AimingToTargetState.TargetPosition = target;
        AimingToTargetState.NextState = SlidingState;

        BasePlayerStateMachine.SetState(AimingToTargetState);
    }
    #endregion

    /// <summary>
    /// Predicts where a pass receiver will be after time seconds, so the passer can aim at that
    /// point.
    /// </summary>
    public Vector3 WhereIWillStay(float time, BasePlayer PlayerToMakePass)
    {
        Vector3 Position = transform.position;
        // Off the main field area (|x| > 7.71 or |z| > 15), velocity is simply extrapolated over a
        // time clamped to 0.5–1 s.
        if( Mathf.Abs(transform.position.x) > 7.71f || Mathf.Abs(transform.position.z) > 15 )
        {
            time = Mathf.Clamp(time, 0.5f, 1.0f);
            Position = transform.position + time * Velocity;
            return Position;
        }

        // Very short passes also use extrapolation, and the clamp raises time to 0.5 s: a velocity
        // of (2, 0, 0) moves the point 1 unit along x.
        if (time < 0.3f && MyTeam != null && !MyTeam.stupidTeam )
        {
            time = Mathf.Clamp(time, 0.5f, 1.0f);
            Position = transform.position + time * Velocity;
            return Position;
        }

        if (MyTeam != null && MyTeam.stupidTeam)
        {
            time = Mathf.Clamp(time, 0.5f, 1.0f);
            Position = transform.position + time * Velocity;
            return Position;
        }


        if (MyTeam == null || MyTeam.Field == null)
        {
            time = Mathf.Clamp(time, 0.5f, 1.0f);
            Position = transform.position + time * Velocity;
            return Position;
        }

        // A human goalkeeper inside his area is expected to stay where he is.
        if(PlayerToMakePass is HumanGoalKeeper && (PlayerToMakePass as HumanGoalKeeper).IsInArea)
        {
            return transform.position;
        }

        Vector3 Dir = (MyTeam.OpponentTeam.MyGoal.transform.position - transform.position);
        Dir.y = 0;
        Dir.Normalize();

        // Otherwise the receiver is assumed to run toward the opponent goal at 60% of
        // MaxSpeedWithoutBall, plus 0.15 s of current velocity. With time 1 and the default speed,
        // that is 3.9 units goalward.
        Position = transform.position + Dir * time * (MaxSpeedWithoutBall * 0.6f) + Velocity * 0.15f;
        Vector3 Distance = (MyTeam.OpponentTeam.MyGoal.transform.position - Position);
        Distance.y = 0;
        // If that prediction lands within 3 units of the opponent goal (squared 9), the current
        // position is used instead.
        if (Distance.sqrMagnitude < 9)
        {
            return transform.position;
        }

        return Position;
    }

    #region Functions_For_Check

    public bool CanPass()
    {
        if (Ball == null || MyTeam == null || BasePlayerStateMachine.IsState(PenaltyState))
            return false;

        // Passing needs the ball at the attach point, ball control, and either no active state or
        // kick-off. It is never allowed in the penalty state.
        return Ball.IsBallNearToAttachPoint() && ControllingBall && (BasePlayerStateMachine.IsState(null) || BasePlayerStateMachine.IsState(KickOffState));
    }

    public bool CanDoMagic()
    {
        // Blocked only while waiting in the penalty state before the penalty has started.
        if (BasePlayerStateMachine.IsState(PenaltyState) && MyTeam != null && !MyTeam.Field.penaltyState.penaltyHasStarted)
            return false;
        return true;
    }

    public bool CanChangeOfPlayer()
    {
        // A frozen player without the ball can always be switched away from. Otherwise switching
        // needs no ball and either no active state or a slide.
        if (IsFrozen && !ControllingBall)
            return true;

        return !ControllingBall && (BasePlayerStateMachine.IsState(null) || BasePlayerStateMachine.IsState(SlidingState));
    }
    public bool CanSlide()
    {
        return !ControllingBall && !BasePlayerStateMachine.IsState(SlidingState);
    }

    public bool CanShoot()
    {
        // Like CanPass, but also allowed during a penalty once it has started.
        return Ball != null && Ball.IsBallNearToAttachPoint() && ControllingBall && (BasePlayerStateMachine.IsState( null ) || BasePlayerStateMachine.IsState(KickOffState) || (BasePlayerStateMachine.IsState(PenaltyState) && MyTeam.Field.penaltyState.penaltyHasStarted));
    }

    public virtual void SetTargetWhereYouLookAt()
    {
        if (Body != null)
            Body.velocity = Vector3.zero;
       
        // The steering target is put a negligible step ahead, so the player keeps facing the same
        // way without moving.
        Steering.SetTarget(transform.position + 0.00001f * transform.forward);
    }
    #endregion

    #region Functions_for_team
    public void Setup(Team team)
    {
        // Many methods above check MyTeam for null and fall back to mini-game behaviour, so
        // calling Setup is what enables the team logic.
        MyTeam = team;
    }
    #endregion
}
