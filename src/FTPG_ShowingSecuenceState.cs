/*
 * Hides the user UI and plays the owner's colour sequence on the Simon device, then switches to
 * user interaction when the sequence ends. On leaving the state, OnFinish shows the UI again and
 * starts AI movement through StartIteraction.
 */
using UnityEngine;

public class FTPG_ShowingSecuenceState : BaseState<FreezeThePatnersGame>
{
    /// <summary>
    /// Kept from OnBegin because the sequence-end callback receives only the sequencer, not the
    /// owner.
    /// </summary>
    private FreezeThePatnersGame Owner;
    public FTPG_ShowingSecuenceState()
    {

    }

    public override void OnBegin(FreezeThePatnersGame Owner, BaseState<FreezeThePatnersGame> fromState)
    {
        MessageBox.SendEnumSMS(Owner.transform, ENUMSMS_TYPE.USER_HIDE_UI);
        this.Owner = Owner;
        Owner.simon.OnEndSequence += Simon_OnEndSequence;
        Owner.simon.PlaySequence(Owner.Sequence);
    }

    private void Simon_OnEndSequence(SimonDice Secuencer)
    {
        // Unsubscribes first so that each round's OnBegin leaves a single handler attached.
        Secuencer.OnEndSequence -= Simon_OnEndSequence;
        Owner.SimonAnimator.SetBool("Show", false);
        Owner.stateMachine.SetState(Owner.UserInteractionState);
        Owner.CallToStartGameBase();
    }

    public override void OnUpdate(FreezeThePatnersGame Owner)
    {
    }

    public override void OnFixedUpdate(FreezeThePatnersGame Owner)
    {
    }

    public override void OnFinish(FreezeThePatnersGame Owner, BaseState<FreezeThePatnersGame> toState)
    {

        MessageBox.SendEnumSMS(Owner.transform, ENUMSMS_TYPE.USER_SHOW_UI);

        Owner.StartIteraction();
    }

    public override void OnDisactivateStateMachine(FreezeThePatnersGame Owner)
    {
       
    }

    public override void OnActivateStateMachine(FreezeThePatnersGame Owner)
    {

    }
}
