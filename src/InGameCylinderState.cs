/*
 * Game-play state for the cylinder gamepad manager. On entry it enables world input and turns off
 * the scene's automatic button selection. Each frame it clears the event system's selection unless
 * the mouse is over a UI element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class InGameCylinderState : BaseState<CylinderGamepadMgr>
{
	public override void OnBegin (CylinderGamepadMgr mgr, BaseState<CylinderGamepadMgr> fromState)
	{
		mgr.ActivateWorldInput(true);
		Object.FindObjectOfType<BaseScene>().AutoSelectButton = false;
	}

	public override void OnActivateStateMachine (CylinderGamepadMgr mgr)
	{
	}
	
	public override void OnDisactivateStateMachine (CylinderGamepadMgr mgr)
	{
	}

	/// <summary>
	/// Raycasts through every raycaster of the current event system at the mouse position; any hit
	/// at all counts as being over UI.
	/// </summary>
	private bool IsPointerOverUIObject()
	{
		PointerEventData focus =new PointerEventData(EventSystem.current);
		focus.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(focus, results);
		return results.Count > 0;
	}

	public override void OnUpdate (CylinderGamepadMgr mgr)
	{
		if (!IsPointerOverUIObject())
		{
			mgr.system.SetSelectedGameObject(null);
		}
	}
	
	public override void OnFixedUpdate (CylinderGamepadMgr mgr)
	{
	}
	
	public override void OnFinish (CylinderGamepadMgr mgr, BaseState<CylinderGamepadMgr> toState)
	{
	}
}
