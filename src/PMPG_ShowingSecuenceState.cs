/*
 * Plays the game's stored sequence with the user UI hidden, then hands over to user interaction.
 * OnBegin subscribes to the sequencer's end event and starts playback. The handler unsubscribes,
 * hides the sequencer's animator and switches state; leaving this state shows the UI again and
 * starts the interaction.
 */
using UnityEngine;

public class PMPG_ShowingSecuenceState : BaseState<PassMePleaseGame>
{
	public PMPG_ShowingSecuenceState() { }
	private PassMePleaseGame Owner;

	public override void OnBegin (PassMePleaseGame Owner, BaseState<PassMePleaseGame> fromState)
	{
		if (Owner != null) 
		{
			MessageBox.SendEnumSMS (Owner.transform, ENUMSMS_TYPE.USER_HIDE_UI);

			// Kept because the end-of-sequence callback receives only the sequencer, not the game.
			this.Owner = Owner;
			Owner.simon.OnEndSequence += Simon_OnEndSequence;
			Owner.simon.PlaySequence (Owner.Sequence);
		}
	}

	private void Simon_OnEndSequence (SimonDice Secuencer)
	{
		Secuencer.OnEndSequence -= Simon_OnEndSequence;
		Owner.SimonAnimator.SetBool ("Show", false);
		Owner.stateMachine.SetState (Owner.UserInteractionState);
		Owner.CallToStartGameBase ();
	}

	public override void OnUpdate (PassMePleaseGame Owner)
	{
	}

	public override void OnFixedUpdate (PassMePleaseGame Owner)
	{
	}

	public override void OnFinish (PassMePleaseGame Owner, BaseState<PassMePleaseGame> toState)
	{
		MessageBox.SendEnumSMS (Owner.transform, ENUMSMS_TYPE.USER_SHOW_UI);
		Owner.StartIteraction ();
	}

	public override void OnDisactivateStateMachine(PassMePleaseGame Owner)
	{
	}

	public override void OnActivateStateMachine(PassMePleaseGame Owner)
	{
	}

}
