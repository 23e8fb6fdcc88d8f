using UnityEngine;

/// <summary>
/// Keeps a pool of power-up components as inactive children and lets only one of them be active at
/// a time. A power-up is lent out by reparenting it under the player, activating it and applying
/// it. Its completion comes back through OnFinishPowerUp, which returns it to the pool and passes
/// the event on to outside listeners.
/// </summary>
public class PowerUpMgr : MonoBehaviour {

    public BasePowerUp ActivePowerUp;
    public event BasePowerUp.OnFinishPowerUp OnFinishPowerUpEvt;
    // Use this for initialization
    void Awake () {
        // Every pooled power-up starts inactive. Being deactivated on return is what stops its
        // Update.
        BasePowerUp[] comps = GetComponentsInChildren<BasePowerUp>();
        foreach (BasePowerUp p in comps)
        {
            p.gameObject.SetActive(false);
        }
    }

    public bool CanUseAPowerUp()
    {
        return ActivePowerUp == null;
    }

	public void UsePowerUp(BasePlayer ReferencePlayer, System.Type type, BasePowerUp.OnFinishPowerUp onFinish)
    {
        if (CanUseAPowerUp())
        {
            if (ReferencePlayer.MyTeam != null)
            {
                ReferencePlayer.MyTeam.teamStadistics.UsedPowerUps++;
            }
            ReplayRecord replay = ReferencePlayer.GetComponent<ReplayRecord>();
            if (replay != null)
            {
                replay.RegisterPowerUp(type);
            }
            // Listeners from the previous use are dropped here. ForceToUsePowerUp only adds a
            // listener, so repeated direct calls to it accumulate handlers.
            OnFinishPowerUpEvt = null;
            ForceToUsePowerUp(ReferencePlayer, type, onFinish);
        }
    }

    public void ForceToUsePowerUp(BasePlayer ReferencePlayer, System.Type type, BasePowerUp.OnFinishPowerUp onFinish)
    {
        // The search includes inactive children but covers only this manager's hierarchy. A
        // power-up that is currently parented to a player cannot be found until it has been
        // returned.
        BasePowerUp PUp = (BasePowerUp)GetComponentInChildren(type, true);
        if (PUp != null)
        {
            this.OnFinishPowerUpEvt += onFinish;
            PUp.gameObject.transform.parent = ReferencePlayer.transform;
            PUp.transform.localPosition = Vector3.up;
            PUp.transform.localRotation = Quaternion.identity;
            PUp.gameObject.SetActive(true);
            ActivePowerUp = PUp;
            // ActivePowerUp is set before Apply. Code that runs inside OnExecute therefore already
            // sees this power-up as the active one.
            PUp.Apply(ReferencePlayer, OnFinishPowerUp);
        }
    }

    public void FinishCurrentPowerUps(bool AbortParticles = false)
    {
        if (ActivePowerUp != null)
        {
            // A KinesisBall power-up with a pending super shot on its team is left running.
            if( !(ActivePowerUp is KinesisBall_PowerUp && ActivePowerUp.reference != null && ActivePowerUp.reference.MyTeam != null && ActivePowerUp.reference.MyTeam.NextIsSuperShoot))
            {
                ActivePowerUp.Abort(AbortParticles);
                // Abort often ends in RaiseEnd, which already calls OnFinishPowerUp. This second
                // call then finds ActivePowerUp null and does nothing.
                OnFinishPowerUp(ActivePowerUp);
            }
        }
    }

    public void OnFinishPowerUp(BasePowerUp powerUp)
    {
        if (ActivePowerUp != null)
        {
            ReplayRecord replay = ActivePowerUp.reference.GetComponent<ReplayRecord>();
            if (replay != null)
            {
                replay.OnFinishPowerUp();
            }
            ActivePowerUp.transform.parent = this.transform;
            ActivePowerUp.transform.gameObject.SetActive(false);
            // ActivePowerUp is cleared before listeners run, so a handler can start a new
            // power-up.
            ActivePowerUp = null;
            if (this.OnFinishPowerUpEvt != null)
            {
                this.OnFinishPowerUpEvt.Invoke(powerUp);
            }
        }
    }
}
