using UnityEngine;

public class IAFieldPlayer : IAPlayer
{
    #region Static Variables

    /// <summary>
    /// Shared by every field player, so toggling it in one instance affects all of them.
    /// </summary>
    public static bool pass = false;

    #endregion

    #region Callbacks

    public override void Awake()
    {
        base.Awake();

        IsIA = true;
    }

    public override void Start()
    {
        base.Start();
    }

    /** 
      * This message is sent when a player receive a message 
      * @param mail : the messagebox
      * @param sms : the receivd message
      **/
    public override void OnReceiveSMS(MessageBox mail, object sms)
    {
        // On game start, every player except the ball owner and the designated receiver drops its
        // current state.
        if(sms is StartGameSms && Ball.Owner != this && MyTeam.ReceivingPlayer != this)
        {
            BasePlayerStateMachine.SetState(null);
        }

        // Only human-controlled teams forward messages to the base handler.
        if (MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER)
            base.OnReceiveSMS(mail, sms);

        if (!IA_ST_Machine.Enabled)
            return;

        if (sms is KickOffSMS)
        {
            BasePlayerStateMachine.SetState(KickOffState);
        }
        //Cuando el balon entra en el area relinquishcontrol y el newOwner es igual a NULL por lo tanto el portero jamas va a ir hacia la posesion del NULL en vez de eso va a regresar a su posicion                
        else if (sms is StartGameSms && !BasePlayerStateMachine.IsState(KickOffState))
        {
            if (!IsGoalKeeper)
                IA_ST_Machine.SetState(gotoHomeState);
            else
                IA_ST_Machine.SetState(GKTendGoalState);
        }
        else if (sms is GotoBallSms)
        {
            GotoBallSms gotoball = sms as GotoBallSms;

            BasePlayer toSt = gotoball.Data as BasePlayer;
            if (this == toSt)
                IA_ST_Machine.SetState(gotoBallState);
        }
        else if (sms is PassMeSMS && this.ControllingBall && CanPass())
        {
            PassMeSMS passRequest = sms as PassMeSMS;
            BasePlayer player = passRequest.Data as BasePlayer;
            Vector3 to = player.transform.position;
            PassToTarget.PASS_TYPE passTypo = (to - transform.position).sqrMagnitude > 200f ? PassToTarget.PASS_TYPE.HIGH : PassToTarget.PASS_TYPE.LOW;
            // The pass aims at where the requester will be; the lead factor runs from 1.5 at
            // Control 0 down to 1.0 at Control 1.
            to = player.WhereIWillStay(1.5f - 0.5f * Control, this);

            if (IsNetPlayer())
                NetPlayer.CmdPassTo(player.NetWorkIdentity.netId, to, passTypo, false);
            else
                PassTo(player, to, passTypo, false);
            // After passing, the team's supporting player is cleared.
            MyTeam.SupportingPlayer = null;
        }
        
    }

    protected override void OnRotatePhysiqueNode(Quaternion MovementRotation)
    {
        base.OnRotatePhysiqueNode(MovementRotation);
    }

    public override void Update()
    {
        base.Update();
    }

    #endregion
}
