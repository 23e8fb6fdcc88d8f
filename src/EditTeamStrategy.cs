using UnityEngine;
using UnityEngine.EventSystems;

public class EditTeamStrategy : BaseState<EditTeam> {
	float InitTime;
	public override void OnBegin (EditTeam Owner, BaseState<EditTeam> fromState)
	{
		InitTime = Time.unscaledTime;
		Singletons.LogTiming("Edit Team",0,"EditTeamStrategy","EditTeamStrategy_Timer");
		Owner.ActivateButton(Owner.AttributesButton, true);
		Owner.ActivateButton(Owner.StrategyButton, false);
		Owner.ActivateButton(Owner.PaletteButton, true);
		
		Owner.StrategyAnimator.SetBool("show", true);
		Owner.AttributesAnimator.SetBool("show", true);
		Owner.PaletteAnimator.SetBool("show", false);
		Owner.PlayerAnimator.SetBool("show", false);
		if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
		{
#if UNITY_STORE
			Owner.PaletteButton.GetComponent<SoundButton>().ignoreNext = true;
#endif
			EventSystem.current.SetSelectedGameObject(Owner.PaletteButton.gameObject);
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
		Singletons.LogTiming("Edit Team",v,"EditTeamStrategy","EditTeamStrategy_Timer");
		Singletons.LogEvent("Edit Team","SelectedStrategy",StoryModeData.Singleton.SelectedTactic.ToString(),(long)(int)StoryModeData.Singleton.SelectedTactic);
	}
	public override void OnDisactivateStateMachine (EditTeam Owner)
	{
		
	}
	public override void OnActivateStateMachine (EditTeam Owner)
	{
		
	}
}
