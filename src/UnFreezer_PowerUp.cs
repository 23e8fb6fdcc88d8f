/*
 * Cancels an opposing Freezer power-up at once. If the opponent's active power-up is a Freezer,
 * particles are placed on the frozen player and the freezer is aborted, which immediately restores
 * that player. This power-up itself ends when its countdown finishes.
 */
using UnityEngine;

public class UnFreezer_PowerUp : BasePowerUp
{
    protected override void OnExecute()
    {
        base.OnExecute();
        if (reference != null &&
            reference.MyTeam.OpponentTeam.PowerUpMgr.ActivePowerUp is Freezer_PowerUp)
        {
            Freezer_PowerUp freezer = reference.MyTeam.OpponentTeam.PowerUpMgr.ActivePowerUp as Freezer_PowerUp;
            GameObject part = AddParticlesToItem(freezer.frozenPlayer.PowerUpTransform, false);
            part.transform.localScale = Vector3.one;
            // Abort in Freezer_PowerUp restores the player's body and speed immediately, instead
            // of waiting for its delayed removal.
            freezer.Abort();
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void Finish()
    {
        RaiseEnd();
    }
}
