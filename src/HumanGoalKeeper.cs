/*
 * Drives the human-controlled goalkeeper, adding a penalty-save mode on top of the AI keeper.
 * During a penalty the stick only records penaltyDirection, and a button press while the ball is
 * owned arms the tackle flag. FixedUpdate then performs the dive through DoTackle, or the network
 * command, once the ball has no owner. Tackle picks a STOPS animation from that direction and
 * steers sideways by the goal width. Outside penalties, Update passes the ball automatically after
 * a long hold inside the area.
 */
using UnityEngine;

/// <summary>
/// Esta clase controla al jugador humano que tiene el id de goalkeper, basicamente es un IAPlayer con la diferencia que sigue la trayectoria del balon con el cual toca ctrl de el
/// </summary>
public class HumanGoalKeeper : IAGoalKeeper
{
    public Vector3 penaltyDirection;
    /// <summary>
    /// Holds the rigidbody constraints captured in Awake, so Reset can undo the full freeze applied
    /// while holding the ball in a penalty.
    /// </summary>
    private RigidbodyConstraints constraints;

    private bool tackle;
    private float timerInPosession;

    /// <summary>
    /// Activa al humano en IsIA en falso
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        IsIA = false;
        constraints = Body.constraints;
    }

    public override void Reset()
    {
        ActivateBody(false);
        Body.constraints = constraints;
        stop = STOPS.NONE;
        Animator.SetInteger("StopDirection", (int)stop);

        tackle = false;
    }

    protected override void OnMove(Vector3 PadAxis)
    {
        if (!IsTackling)
        {
            // Stick input is ignored while the catch animation plays and while tackling.
            if (Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != this.AnimatorCatchBallId)
            {
                if (BasePlayerStateMachine.IsState(PenaltyState) && IsGoalKeeper && !IsTackling && !tackle)
                {
                    //Para el plano 2D del humano
                    float x = PadAxis.x;
                    // Swaps x and z for the keeper's 2D view; x becomes the lateral aim stored in
                    // penaltyDirection.x and the old x the height stored in penaltyDirection.y.
                    PadAxis.x = PadAxis.z;
                    PadAxis.z = x;
                    penaltyDirection.x = PadAxis.x;
                    penaltyDirection.y = PadAxis.z;
                }
                else if(!BasePlayerStateMachine.IsState(PenaltyState) || !IsGoalKeeper)
                {
                    base.OnMove(PadAxis);
                }
                return;
            }
        }
        
        if (!IsTackling && !tackle)
        {
            SetTargetWhereYouLookAt();
        }
    }

    public bool IsInPenaltyState()
    {
        return BasePlayerStateMachine.IsState(PenaltyState) && IsGoalKeeper;
    }

    private void Tackle()
    {
        if (BasePlayerStateMachine.IsState(PenaltyState) && IsGoalKeeper && stop == STOPS.NONE)
        {
            // Runs only when a dive is armed and none is in progress; clearing the flag makes each
            // press produce one dive.
            if (IsTackling || !tackle)
                return;

            tackle = false;

            int typeStop = (int)STOPS.NONE;
            // Lateral aim within ±0.15 counts as centre.
            if (penaltyDirection.x > 0.15f)
            { typeStop = (int)STOPS.RIGHT; }
            else if (penaltyDirection.x < -0.15f)
            { typeStop = (int)STOPS.LEFT; }
            else
            { typeStop = (int)STOPS.CENTER; }

            // A y of 0.2 or more moves one step down the STOPS values, and below -0.2 one step up;
            // for example RIGHT with y 0.5 becomes the value just before RIGHT.
            if (penaltyDirection.y >= 0.2f)
                typeStop--;
            else if (penaltyDirection.y < -0.2)
                typeStop++;


            IsTackling = true;

            ActivateBody(true);

            Animator.speed = 1.2f;
            Animator.SetInteger("StopDirection", typeStop);
            Steering.ArriveOn();

            float DInPosts = Mathf.Abs(MyTeam.MyGoal.PostLeft.transform.position.x - MyTeam.MyGoal.PostRight.transform.position.x);
            stop = (STOPS)typeStop;
            // The steering target shifts sideways by the aim times the distance between posts;
            // with posts 7 apart and x 0.5 that is 3.5 units.
            Steering.SetTarget(transform.position + new Vector3(penaltyDirection.x * DInPosts, 0, 0));
        }
    }

    public override void OnPressButton0(float intensity)
    {
        bool isPenaltyTime = MyTeam != null && MyTeam.Field != null && MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState);

        if (BasePlayerStateMachine.IsState(PenaltyState) && IsGoalKeeper)
        {
            // Pressing only arms the dive while another player owns the ball; the dive itself
            // waits in FixedUpdate until the ball is loose.
            if (!ControllingBall && Ball.owner != null)//si ya no esta atrapado y esta pasado la linea media, podemos atacar
            {
                tackle = true;
            }
        }
        else if (!isPenaltyTime || (isPenaltyTime && !IsGoalKeeper))
        {
            base.OnPressButton0(intensity);
        }
    }

    protected override void OnPressButton1(float intensity)
    {
        if (BasePlayerStateMachine.IsState(PenaltyState) && IsGoalKeeper)
        {
            if (!ControllingBall && Ball.owner != null)
            {
                tackle = true;
            }
        }
        else
            base.OnPressButton1(intensity);
    }

    protected override void OnPressButton2(float intensity)
    {
        base.OnPressButton2(intensity);
    }

    protected override void OnRotatePhysiqueNode(Quaternion MovementRotation)
    {
        base.OnRotatePhysiqueNode(MovementRotation);
    }

    protected override void OnUserLostControl()
    {
        base.OnUserLostControl();
    }

    protected override void OnUserTakeControl()
    {
        timerInPosession = 0;
        base.OnUserTakeControl();
    }

    protected override void OnTakeBall()
    {
        base.OnTakeBall();
    }

    public override void Update()
    {
        if (Ball == null)
            return;

        if (isANetNPJ)
        {
            base.Update();
            return;
        }

        if (!IA_ST_Machine.Enabled)
        {
            Steering.InterposeOff();
        }

        if (ControllingBall && IsInArea)
        {
            timerInPosession += Time.deltaTime;
            // After more than 10 s holding the ball inside the area, the keeper passes to
            // GetBestPlayerForGoalKeeper's pick and restarts the timer.
            if (timerInPosession > 10)
            {
                BasePlayer changePlayer;
                Vector3 finalPosition = Vector3.zero;
                changePlayer = GetBestPlayerForGoalKeeper(ref finalPosition, PassPrediction, PassCheckRadius);
                PassToTarget.PASS_TYPE passTypo = (finalPosition - transform.position).sqrMagnitude > 200f ? PassToTarget.PASS_TYPE.HIGH : PassToTarget.PASS_TYPE.LOW;

                if (IsNetPlayer())
                {
                    NetPlayer.CmdPassTo(changePlayer.NetWorkIdentity.netId, finalPosition, passTypo, false);
                }
                else
                    PassTo(changePlayer, finalPosition, passTypo, false);

                timerInPosession = 0;
            }
        }

        base.Update();

    }

    public override void FixedUpdate()
    {
        if (Ball == null || MyTeam == null || MyTeam.Field == null)
            return;

        if (BasePlayerStateMachine.IsState(PenaltyState) && IsGoalKeeper)
        {
            CallToFixedUpdateBase();

            if (ControllingBall)
            {
                // While holding the ball during a penalty, position and rotation are frozen; Reset
                // restores the saved constraints.
                Body.constraints = RigidbodyConstraints.FreezePosition |
                    RigidbodyConstraints.FreezeRotationX |
                    RigidbodyConstraints.FreezeRotationY |
                    RigidbodyConstraints.FreezeRotationZ;
            }

            // Fires the armed dive once the ball has no owner, locally or through
            // NetPlayer.CmdDoTackle; remote copies skip this step.
            if (BasePlayerStateMachine.IsState(PenaltyState) && IsGoalKeeper && Ball.Owner == null && tackle && stop == STOPS.NONE && !isANetNPJ)
            {
                if (NetPlayer == null)
                {
                    DoTackle();
                }
                else
                    NetPlayer.CmdDoTackle();
            }
        }
        else
            base.FixedUpdate();
    }

    public void DoTackle()
    {
        Tackle();
        // Clearing the AI state after the dive keeps the AI steering from overriding it.
        IA_ST_Machine.SetState(null);
    }
}
