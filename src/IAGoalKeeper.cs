using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class IAGoalKeeper: HumanFieldPlayer
{
    private bool launchFirstTime;

    #region Serialized atributes
    public List<SphereCollider> colliders;
    bool hasLastFrameTHeBall;
    #endregion

    #region Non-serialized atributes
    #region Caching
    public List<string> StopStates;
    public List<int> AnimIds;
    public List<float> StopTimes;
    private int lastState;
    public bool cancelRotation;
    BaseState<IAPlayer> state;
    public bool IsTackling;
    private bool lastControllingBall;
    private bool lastBodyEnabled;
    protected int animIndex;
    public string AnimatorCatchBallStr = "recoge_pelota";
    public int AnimatorCatchBallId;
    public bool IsInArea = true;
    public float TacklingTimer = 0;
    public STOPS stop;
    #endregion
    #endregion

    #region Methods
    #region Build-in
    public override void Awake()
    {
        AnimatorCatchBallId = Animator.StringToHash(AnimatorCatchBallStr);
        IsGoalKeeper = true;
        base.Awake();
        IsIA = true;
    }

    public override void LoadCharacter(ref List<AssetBundle> bundles, PlayerDataJSON data, int id)
    {
        base.LoadCharacter(ref bundles, data, id);
        if (Animator == null) return;

        Transform PlayerRoot = Animator.transform.transform.Find("PlayerRoot");
        if (PlayerRoot != null)
        {
            AddSphereRK(PlayerRoot);
            colliders.AddRange(PlayerRoot.GetComponentsInChildren<SphereCollider>());
        }
        foreach (SphereCollider co in colliders)
        {
            co.gameObject.layer = LayerMask.NameToLayer("OnlyWithBall");
            co.isTrigger = true;
            TriggerCallbacks tcs = co.gameObject.AddComponent<TriggerCallbacks>();
            tcs.OnEnterEvt += Callback_OnEnterEvt;
            tcs.OnStayEvt += Callback_OnEnterEvt;
        }

        if (StopStates.Count > 0 && AnimatorStMachine != null)
        {
            AnimIds = new List<int>(StopStates.Count);
            for (int i = 0; i < StopStates.Count; i++)
            {
                AnimIds.Add(Animator.StringToHash(StopStates[i]));
                AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, AnimIds[i], OnTackleBegin);
                AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_EXIT, AnimIds[i], OnTackleEnd);
                AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, AnimIds[i], OnTackleUpdate);
            }
        }

        IsTackling = false;

        lastBodyEnabled = true;
        ActivateBody(!lastBodyEnabled);


        IA_ST_Machine.SetState(null);
        ActivateSpheres(false);
    }

    void Callback_OnEnterEvt(TriggerCallbacks mono, Collider other)
    {
        if (other.tag != "Ball")
            return;
        bool iAmInside = transform.InverseTransformPoint(Ball.transform.position).z < 0;

        if (iAmInside || Ball.Owner == this || IsFrozen || (!BasePlayerStateMachine.IsState(null) && !BasePlayerStateMachine.IsState(PenaltyState)))
        {
            if (IsFrozen || iAmInside)
            {
                float clampedSpeed = Mathf.Clamp(Ball.Body.velocity.magnitude, 1f, 8);
                Ball.Body.velocity = (Ball.transform.position - mono.transform.position).normalized * clampedSpeed;
            }
        }
        else
        {
            if (isANetNPJ && other.gameObject.tag == "Ball" && Ball.ICanBeOwner(this))
            {
                ActivateBody(false);
                Body.velocity = Vector3.zero;
                Ball.SetOwner(this);
                stop = STOPS.NONE;
                SetTargetWhereYouLookAt();
            }
            else if (other.gameObject.tag == "Ball" && stop != STOPS.NONE && Ball.ICanBeOwner(this))
            {
                bool leftHand = mono.name.ToLower().Contains("l finger") || mono.name.ToLower().Contains("l hand");
                bool rightHand = mono.name.ToLower().Contains("r finger") || mono.name.ToLower().Contains("r hand");
                bool leftStop = stop == STOPS.LEFT_UP || stop == STOPS.LEFT || stop == STOPS.LEFT_DOWN;
                bool rightStop = stop == STOPS.RIGHT_UP || stop == STOPS.RIGHT || stop == STOPS.RIGHT_DOWN;

                float hability = Mathf.Max(0, 1.35f - Control);
                float random = UnityEngine.Random.Range(0f, hability);
                bool noHabilityStoppedNotSoStrongFromTheWrongSide = (leftStop || rightStop) && random > 0.35f && Ball.Speed > 7f;

                if (noHabilityStoppedNotSoStrongFromTheWrongSide)
                {
                    Ball.BallSTMachine.SetState(Ball.FreeState);
                    Ball.Body.velocity = UnityEngine.Random.Range(3f, 7f) * (leftStop ? (-transform.right + 0.3f * transform.up) : (transform.right + 0.3f * transform.up));
                    Body.velocity = Vector3.zero;
                }
                else
                {
                    ActivateBody(false);
                    Body.velocity = Vector3.zero;
                    Ball.SetOwner(this);
                }
                stop = STOPS.NONE;
                SetTargetWhereYouLookAt();
            }
        }
    }

    void AddSphereRK(Transform t)
    {
        if (t != null)
        {
            if (t.name != "PlayerRoot")
            {
                SphereCollider sph = t.gameObject.AddComponent<SphereCollider>();
                sph.radius = (0.15f + Control * 0.4f);
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            AddSphereRK(t.GetChild(i));
        }
    }

    public void OnTackleBegin(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Game.Game_Mode != Game.Game_Modes.RECORD && Game.Game_Mode != Game.Game_Modes.WaitingToReplay && Game.Game_Mode != Game.Game_Modes.Waiting && Game.Game_Mode != Game.Game_Modes.Starting)
            return;
        lastState = Steering.GetStatus();
        state = IA_ST_Machine.GetCurrentState();
        IA_ST_Machine.SetState(null);

        lastControllingBall = false;
        IsTackling = true;

        animIndex = AnimIds.IndexOf(stateInfo.shortNameHash);
        source.clip = StopSound;
        source.Play();
    }

    public virtual void Reset()
    {
        if (RemovePhysics != null)
        {
            RemovePhysics.Stop();
            RemovePhysics = null;
        }
        ActivateSpheres(false);
        lastOwner = false;
        lastStop = false;
        ActivateBody(false);
        stop = STOPS.NONE;
        Animator.SetInteger("StopDirection", (int)stop);
    }

    public void OnTackleUpdate(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Game.Game_Mode != Game.Game_Modes.RECORD && Game.Game_Mode != Game.Game_Modes.WaitingToReplay && Game.Game_Mode != Game.Game_Modes.Waiting && Game.Game_Mode != Game.Game_Modes.Starting)
            return;
        if (!CancelledMovement && stateInfo.normalizedTime > StopTimes[animIndex])
        {
            Steering.DisactivateAll();
            CancelledMovement = true;
        }
        lastControllingBall = ControllingBall;
    }

    public void OnTackleEnd(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Game.Game_Mode != Game.Game_Modes.RECORD && Game.Game_Mode != Game.Game_Modes.WaitingToReplay && Game.Game_Mode != Game.Game_Modes.Waiting && Game.Game_Mode != Game.Game_Modes.Starting)
            return;

        Animator.speed = 1;
        CancelledMovement = false;
        ActivateBody(false);

        Steering.RestoreStatus(lastState);

        IA_ST_Machine.SetState(state);
        SetTargetWhereYouLookAt();

        IsTackling = false;
        Animator.SetInteger("StopDirection", 0);
    }

    public void ActivateBody(bool yes)
    {
    }

    public void RealActivateGoalKeeper(bool yes)
    {
        if (lastBodyEnabled != yes)
        {
            for (int i = 0; i < colliders.Count; i++)
            {
                SphereCollider col = colliders[i];
                col.enabled = yes;
            }
            Collider.enabled = !yes;
        }
        lastBodyEnabled = yes;
    }
    void ActivateSpheres(bool yes)
    {
        for (int i = 0; i < colliders.Count; i++)
        {
            SphereCollider col = colliders[i];
            col.enabled = yes;
        }
    }

    void NewGoalKeeperPhysics()
    {
        if (Ball != null && Ball.Owner != null && !IsTackling)
            stop = STOPS.NONE;

        bool stop_ = stop != STOPS.NONE;
        if (lastStop != stop_)
        {
            ActivateSpheres(stop_);
        }
        lastStop = stop_;
    }

    private float toBallDistanceSQR()
    {
        Vector3 v1 = Ball.transform.position;
        Vector3 v2 = transform.position;
        v1.y = 0;
        v2.y = 0;

        return (v1 - v2).sqrMagnitude;
    }
  
    private bool lastOwner;
    private bool lastStop;
    private ManagedCoroutine RemovePhysics;
    System.Collections.IEnumerator RemoveIgnore(bool IamTheOwner)
    {
        bool another = Ball.owner != null && Ball.owner != this;

        float distance = toBallDistanceSQR();

        while ((!BasePlayerStateMachine.IsState(null) || another) && distance < 1f)
        {
            yield return new WaitForEndOfFrame();
            distance = toBallDistanceSQR();
        }
        if (!another && distance < 1f)
        {
            yield return new WaitForSeconds(0.5f);
        }
        RemovePhysics = null;
    }

    public override void Start()
    {
        base.Start();
    }

    protected override void OnRotatePhysiqueNode(Quaternion MovementRotation)
    {
        if (!IsTackling)
            base.OnRotatePhysiqueNode(MovementRotation);
    }

    private void UpdateNetPlayer()
    {
        IsInArea = MyTeam != null && MyTeam.MyGoal.IsInArea(transform.position);
        IsTackling = TestTackling();
        base.Update();
    }

    public override void Update()
    {
        if (TacklingTimer > 0)
            TacklingTimer -= Time.deltaTime;

        if (Animator == null)
            return;
        if (IsTackling && TacklingTimer <= 0)
            IsTackling = TestTackling();

        if (MyTeam.MyGoal == null)
            return;

        IsInArea = MyTeam != null && MyTeam.MyGoal.IsInArea(transform.position);
        if (IsInArea && !ControllingBall && MyTeam != null && MyTeam != null && !MyTeam.HasPossesion)
            UpdateInArea();

        // reset direction
        if ((ControllingBall || (MyTeam != null && MyTeam.HasPossesion) || !IsTackling) && !IsTackling)
        {
            Animator.SetInteger("StopDirection", 0);
        }
        if (Ball.Owner != null && !IsTackling)
        {
            Animator.SetInteger("StopDirection", 0);
        }

        Animator.SetBool("IsInArea", IsInArea);
        base.Update();
    }

    public override void MovementEquation()
    {
#if true
        if (!ControllingBall && IsInArea)
        {
            if ((Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimatorCatchBallId) == false)
            {
                Vector3 dirSteering = Steering.Calculate();
                Body.velocity = dirSteering;
                float velSqrMag =  Steering.Force().sqrMagnitude;

                if (velSqrMag > 0)
                {
                    float friction = Friction;
                    if( SpeedMultiplicator != 0)
                        Body.velocity = Body.velocity * friction;
                }

                if (!IsTackling && !ControllingBall && !cancelRotation)
                {
                    LookAtBall(3f * Time.fixedDeltaTime);
                }
                currentSpeed = Body.velocity.magnitude;
            }
            else
            {
                base.MovementEquation();
            }
        }
        else
            base.MovementEquation();
#endif
    }
    public override void FixedUpdate()
    {
        if (Animator == null)
            return;
        NewGoalKeeperPhysics();

        #region mirando pelota
        Vector3 lookAt = transform.InverseTransformPoint(Steering.Target());
        Animator.SetBool("Right", lookAt.x > 0);
        #endregion

#if true
        bool isPenaltyState = MyTeam != null && MyTeam.Field != null && MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState);
        if (isPenaltyState)
        {
            if (ControllingBall && !IsTackling)
                ActivateBody(false);
        }
        else
        {
            if (ControllingBall || !IsTackling)
                ActivateBody(false);
        }

        if (IsInArea && !ControllingBall && MyTeam != null)
        {
            // Si estoy en el area durante los penaltis no hago nada más
            if (MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState))
            {
                base.FixedUpdate();
                return;
            }

            // Si soy el más cercano a la pelota voy a por ella
            if (Ball.Owner == null && !IA_ST_Machine.IsState(gotoBallState))
            {
                if( MyTeam.ClosestPlayerInFrontOfBall == null || MyTeam.ClosestPlayerInFrontOfBall.DistanceSQRToBall >= DistanceSQRToBall )
                {
                    if (MyTeam.PlayersPerDistanceToBall.Count > 0 && DistanceSQRToBall < MyTeam.PlayersPerDistanceToBall[0].DistanceSQRToBall)
                    {
                        IA_ST_Machine.SetState(gotoBallState);
                        return;
                    }
                }
            }
            if (Ball.Owner != null && Ball.Owner.MyTeam != MyTeam && DistanceSQRToBall < Control * 4f && BasePlayerStateMachine.IsState(null) && !Ball.Owner.BasePlayerStateMachine.IsState(Ball.Owner.PenaltyState))
            {
                Vector3 desiredPosition = Ball.GetPlanarFuturePosition(0.15f * PredictionToAttackToEnemies);
                Vector3 localFuturePosition = MyTeam.MyGoal.transform.InverseTransformPoint(desiredPosition);

                if (IsNetPlayer())
                {
                    NetPlayer.CmdSlide(ForceToAttackToEnemies, localFuturePosition.z >= 0 ? desiredPosition : Ball.transform.position);
                }
                else
                {
                    Slide(ForceToAttackToEnemies, localFuturePosition.z >= 0 ? desiredPosition : Ball.transform.position);
                }
            }
        }
        else if (!ControllingBall && Ball.Owner != null && IA_ST_Machine.IsState(gotoBallState))
        {
            // si no estoy en el área y otro tiene la pelota vuelvo a mi portería
            IA_ST_Machine.SetState(gotoHomeState);
            return;
        }

        base.FixedUpdate();
#endif
    }

    protected void CallToFixedUpdateBase()
    {
        NewGoalKeeperPhysics();
        base.FixedUpdate();
    }

    protected override void OnUserTakeControl()
    {
        Steering.InterposeOff();
        base.OnUserTakeControl();

    }

    private void UpdateInArea()
    {
        if (BasePlayerStateMachine.IsState(null) || BasePlayerStateMachine.IsState(KickOffState))
            if (!ControllingBall)
                UpdateTackle();
    }

    void UpdateTackle()
    {
        bool isPenaltyState = MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState);
        bool stop_ = stop != STOPS.NONE;
        if (isPenaltyState && stop_)
        {
            return;
        }

        Vector3 predi = Ball.FuturePosition(0.25f);
        int stopCode = (int)STOPS.NONE;
        Vector3 localPrediPos = transform.InverseTransformPoint(predi);
        Vector3 localBallPos = transform.InverseTransformPoint(Ball.transform.position);

        float chance = UnityEngine.Random.Range(0f, 1f);
        bool randomDive = MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState) && chance > Control * 0.65f ? true : false;

        if (randomDive == false & IsTackling == false)
        {
            if (localPrediPos.x > 0.35f)
                stopCode = (int)STOPS.RIGHT;
            else if (localPrediPos.x < -0.35f)
                stopCode = (int)STOPS.LEFT;
            else
                stopCode = (int)STOPS.CENTER;

            if (localPrediPos.y >= 1.3f)
                stopCode -= 1;
            else if (localPrediPos.y < 0.57f)
                stopCode += 1;
        }
        else if (IsTackling == false)
        {
            do
            {
                stopCode = UnityEngine.Random.Range(1, 10);
            }
            while (stopCode == (int)STOPS.CENTER);
        }

        bool randomCondition = localPrediPos.z < 0.7 && localPrediPos.z > -0.5f && MyTeam.MyGoal.IsInArea(predi);
        bool simpleCatch = localBallPos.z > -0.5f && localBallPos.z < 0.7f && MyTeam.MyGoal.IsInArea(Ball.transform.position);
        if (!IsTackling && (randomCondition || simpleCatch))
        {
            if (Ball.Owner == null || Ball.Owner.MyTeam != MyTeam)
            {
                if (!launchFirstTime)
                {
                    Vector3 targetToSteer = new Vector3(randomCondition ? predi.x : Ball.transform.position.x, transform.position.y, transform.position.z);
                    if (randomDive)
                    {
                        switch ((STOPS)stopCode)
                        {
                            case STOPS.LEFT_UP:
                            case STOPS.LEFT:
                            case STOPS.LEFT_DOWN:
                                targetToSteer.x = -Mathf.Abs(targetToSteer.x);
                                break;
                            case STOPS.RIGHT_UP:
                            case STOPS.RIGHT:
                            case STOPS.RIGHT_DOWN:
                                targetToSteer.x = +Mathf.Abs(targetToSteer.x);
                                break;
                            default:
                                targetToSteer.x = 0;
                                break;
                        }
                    }
                    Steering.SetTarget(targetToSteer);
                    TacklingTimer = 0.5f;
                    IsTackling = true;

                    ActivateBody(true);

                    stop = (STOPS)stopCode;
                    Animator.speed = 1;

                    Animator.SetInteger("StopDirection", stopCode);
                }
            }
        }
        if (!IsTackling)
        {
            Animator.SetInteger("StopDirection", 0);
        }
        if (IsTackling && localBallPos.z < 0)
        {
            launchFirstTime = true;
        }
        else
        {
            launchFirstTime = false;
        }
    }
    private bool TestTackling()
    {
        for (int i = 0; i < AnimIds.Count; i++)
        {
            if (Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == AnimIds[i])
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    public enum STOPS
    {
        NONE = 0,
        LEFT_UP,
        LEFT,
        LEFT_DOWN,
        UP,
        CENTER,
        DOWN,
        RIGHT_UP,
        RIGHT,
        RIGHT_DOWN
    }
    #endregion
}
