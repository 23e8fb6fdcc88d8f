/*
 * Menu state for the cylinder gamepad manager. On entry it enables automatic button selection,
 * disables world input and selects the home button. Each frame, if the selected object is a Button
 * that has become non-interactable, focus falls back to the home button.
 */
using UnityEngine;
using UnityEngine.UI;



public class InMenuCylinderState : BaseState<CylinderGamepadMgr>
{
	public override void OnBegin (CylinderGamepadMgr mgr, BaseState<CylinderGamepadMgr> fromState)
	{
		Object.FindObjectOfType<BaseScene>().AutoSelectButton = true;
		mgr.ActivateWorldInput(false);
		mgr.system.SetSelectedGameObject(mgr.HomeButton);
		Button button = mgr.HomeButton.GetComponent<Button>();
		button.Select();
		button.OnSelect(null);
	}

	public override void OnActivateStateMachine (CylinderGamepadMgr mgr)
	{
	}
	
	public override void OnDisactivateStateMachine (CylinderGamepadMgr mgr)
	{
	}

	public override void OnUpdate (CylinderGamepadMgr mgr)
	{
		if (mgr.system.currentSelectedGameObject != null)
		{
			Button button = mgr.system.currentSelectedGameObject.GetComponent<Button>();
			if (button != null)
			{
				// Only a selected Button that is non-interactable triggers the fallback; selected
				// objects without a Button are left alone.
				if (!button.interactable)
				{
					Button home = mgr.HomeButton.GetComponent<Button>();
					home.Select();
					home.OnSelect(null);
				}
			}
		}
	}
	
	public override void OnFixedUpdate (CylinderGamepadMgr mgr)
	{
	}
	
	public override void OnFinish (CylinderGamepadMgr mgr, BaseState<CylinderGamepadMgr> toState)
	{
	}
}
