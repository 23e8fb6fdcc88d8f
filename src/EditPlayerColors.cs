using UnityEngine;
using UnityEngine.EventSystems;

public class EditPlayerColors : BaseState<EditTeam> {
	float InitTime;
	public override void OnBegin (EditTeam Owner, BaseState<EditTeam> fromState)
	{
		InitTime = Time.unscaledTime;
		Singletons.LogTiming("Edit Team",0,"EditPlayerColors","EditPlayerColors_Timer");
		Owner.ActivateButton(Owner.AttributesButton, true);
		Owner.ActivateButton(Owner.StrategyButton, true);
		Owner.ActivateButton(Owner.PaletteButton, false);
		
		Owner.StrategyAnimator.SetBool("show", false);
		Owner.AttributesAnimator.SetBool("show", false);
		Owner.PaletteAnimator.SetBool("show", true);
		Owner.PlayerAnimator.SetBool("show", true);

		if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
		{
#if UNITY_STORE
			Owner.AttributesButton.GetComponent<SoundButton>().ignoreNext = true;
#endif
			EventSystem.current.SetSelectedGameObject(Owner.AttributesButton.gameObject);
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
		long v = (long)((Time.unscaledTime- InitTime)*1000);
		Singletons.LogTiming("Edit Team",v,"EditPlayerColors","EditPlayerColors_Timer");
	}
	public override void OnDisactivateStateMachine (EditTeam Owner)
	{
		
	}
	public override void OnActivateStateMachine (EditTeam Owner)
	{
		
	}
}
