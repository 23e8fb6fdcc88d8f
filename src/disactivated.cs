/*
 * Hidden canvas state: turns off the stereoscopic component, the manager's camera and the canvas,
 * and detaches the canvas camera. The camera goes back to solid-color clearing, undoing the
 * depth-only clearing that both activated states set.
 */
using UnityEngine;

public class Disactivated : BaseState<CanvasActivationMgr>
{
    public override void OnBegin(CanvasActivationMgr canvasActivation, BaseState<CanvasActivationMgr> fromState)
    {
        canvasActivation.stereoscopic.enabled = false;
        canvasActivation.cam.clearFlags = CameraClearFlags.SolidColor;
        canvasActivation.cam.enabled = false;
        canvasActivation.canvas.enabled = false;
        canvasActivation.canvas.worldCamera = null;
    }

    public override void OnActivateStateMachine(CanvasActivationMgr canvasActivation)
    {
    }

    public override void OnDisactivateStateMachine(CanvasActivationMgr canvasActivation)
    {
    }

    public override void OnUpdate(CanvasActivationMgr canvasActivation)
    {
    }

    public override void OnFixedUpdate(CanvasActivationMgr canvasActivation)
    {
    }

    public override void OnFinish(CanvasActivationMgr canvasActivation, BaseState<CanvasActivationMgr> toState)
    {
    }
}
