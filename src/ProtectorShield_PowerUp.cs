/*
 * Shields a goal for the length of the power-up. During the penalty state it shields the second
 * goal; otherwise it shields the user's own goal.
 */
using UnityEngine;

public class ProtectorShield_PowerUp : BasePowerUp {

    [SerializeField]
    private Goal affectedGoal;
    protected override void OnExecute()
    {
        base.OnExecute();
        
        if (reference != null)
        {
            
            if (reference.MyTeam.Field.GameStateMachine.IsState(reference.MyTeam.Field.penaltyState))
            {
                // Goals must hold at least two entries for this index.
                affectedGoal = reference.MyTeam.Field.Goals[1];

            }
            else
            {
                affectedGoal = reference.MyTeam.MyGoal;
            }
            affectedGoal.ActivateShield(true);

        }
    }
    public override void Finish()
    {
        // Finish repeats each frame after expiry until the manager deactivates this object.
        // Turning the shield off is therefore applied more than once.
        base.Finish();
        if (affectedGoal != null)
        {
            affectedGoal.ActivateShield(false);
        }
        RaiseEnd();
    }
}
