/*
 * Arms a super shot for the using player's team. The power-up does not expire by time; it ends
 * when a bullet-time exit message arrives for the matching side, or when Abort disarms the shot
 * and returns the ball to normal mode.
 */
using UnityEngine;

public class KinesisBall_PowerUp : BasePowerUp
{
    protected override void Awake()
    {
        // duration is set before base.Awake runs. It has no effect on ending, because Update is
        // overridden and no countdown runs.
        duration = 1;
        base.Awake();
    }

    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        switch (type)
        {
            case ENUMSMS_TYPE.USER_BULLET_TIME_EXIT:
                if (this.reference != null)
                {
                    // A user bullet-time exit ends the power-up only for a user-controlled team or
                    // for a player without a team. The IA case below mirrors this for AI teams.
                    if (this.reference.MyTeam == null ||
                        this.reference.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER)
                    {
                        Finish();
                    }
                }
                break;
            case ENUMSMS_TYPE.IA_BULLET_TIME_EXIT:
                if (this.reference != null)
                {
                    if (this.reference.MyTeam == null ||
                        this.reference.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA)
                    {
                        Finish();
                    }
                }
                break;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
        if (reference != null)
        {
            reference.MyTeam.NextIsSuperShoot = true;
        }
    }

    protected override void Update()
    {
    }

    public override void Abort(bool AbortParticles = false)
    {
        reference.MyTeam.NextIsSuperShoot = false;
        // The manager skips aborting this power-up while NextIsSuperShoot is set, so these resets
        // run only when that flag is already false or when Abort is called directly.
        reference.MyTeam.Field.StopSpecialShoot = true;
        reference.MyTeam.Field.Ball.SetMode(FieldBall.MODE.NORMAL);
        base.Abort(AbortParticles);
    }

    public override void Finish()
    {
        RaiseEnd();
    }
}
