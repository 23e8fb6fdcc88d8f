using UnityEngine;
using UnityEngine.EventSystems;

public class EditPlayerAttributes : BaseState<EditTeam> {
	float InitTime;
	public override void OnBegin (EditTeam Owner, BaseState<EditTeam> fromState)
	{
		InitTime = Time.unscaledTime;
		Singletons.LogTiming("Edit Team",0,"EditPlayerAttributes","EditPlayerAttributes_Timer");
		Owner.ActivateButton(Owner.AttributesButton, false);
		Owner.ActivateButton(Owner.StrategyButton, true);
		Owner.ActivateButton(Owner.PaletteButton, true);
		
		Owner.StrategyAnimator.SetBool("show", false);
		Owner.AttributesAnimator.SetBool("show", true);
		Owner.PaletteAnimator.SetBool("show", false);
		Owner.PlayerAnimator.SetBool("show", true);

		if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
		{
#if UNITY_STORE
			Owner.StrategyButton.GetComponent<SoundButton>().ignoreNext = true;
#endif
			EventSystem.current.SetSelectedGameObject(Owner.StrategyButton.gameObject);
		}
	}
	public override void OnUpdate (EditTeam Owner)
	{

	}
	public override void OnFixedUpdate (EditTeam Owner)
	{

	}
	public override void OnFinish (EditTeam Owner, BaseState<EditTeam> toState)
	{
		long v = (long)((Time.unscaledTime-InitTime)*1000);
		Singletons.LogTiming("Edit Team",v,"EditPlayerAttributes","EditPlayerAttributes_Timer");
	}
	public override void OnDisactivateStateMachine (EditTeam Owner)
	{

	}
	public override void OnActivateStateMachine (EditTeam Owner)
	{
		
	}
}
