/*
 * Canvas states used by CanvasActivationMgr. ActivatedWithVR hands rendering to the stereoscopic
 * component: it enables that component and turns off the manager's camera, while keeping that
 * camera as the canvas camera. Once per entry, it also renders the second UI camera by hand.
 * ActivatedWithoutVR turns the stereoscopic component off and shows the canvas through the
 * manager's camera.
 */
using UnityEngine;


public class ActivatedWithVR : BaseState<CanvasActivationMgr>
{
    /// <summary>
    /// Reset on each entry, so the manual render below happens once per entry into this state.
    /// </summary>
    private bool Updated = false;

    public override void OnBegin(CanvasActivationMgr canvasActivation, BaseState<CanvasActivationMgr> fromState)
    {
        canvasActivation.stereoscopic.enabled = true;
        canvasActivation.cam.enabled = false;
        canvasActivation.canvas.enabled = true;
        canvasActivation.canvas.worldCamera = canvasActivation.cam;
        canvasActivation.cam.clearFlags = CameraClearFlags.Depth;
        Updated = false;

    }

    public override void OnActivateStateMachine(CanvasActivationMgr canvasActivation)
    {
    }

    public override void OnDisactivateStateMachine(CanvasActivationMgr canvasActivation)
    {
    }

    public override void OnUpdate(CanvasActivationMgr canvasActivation)
    {
        // If the second UI camera does not exist yet, the check repeats on each update until it
        // does.
        if (!Updated && canvasActivation.stereoscopic.UICamera2 != null)
        {
            canvasActivation.stereoscopic.UICamera2.clearFlags = CameraClearFlags.Depth;
            canvasActivation.stereoscopic.UICamera2.enabled = false;
            // Renders one frame by hand while the camera is disabled, then enables it so it
            // renders normally from then on.
            canvasActivation.stereoscopic.UICamera2.Render();
            canvasActivation.stereoscopic.UICamera2.enabled = true;

            Updated = true;

            
        }

    }

    public override void OnFixedUpdate(CanvasActivationMgr canvasActivation)
    {
    }

    public override void OnFinish(CanvasActivationMgr canvasActivation, BaseState<CanvasActivationMgr> toState)
    {
    }
}

public class ActivatedWithoutVR : BaseState<CanvasActivationMgr>
{
    public override void OnBegin(CanvasActivationMgr canvasActivation, BaseState<CanvasActivationMgr> fromState)
    {

        canvasActivation.stereoscopic.enabled = false;
        canvasActivation.cam.enabled = true;
        canvasActivation.canvas.enabled = true;
        canvasActivation.canvas.worldCamera = canvasActivation.cam;
        // Clearing only depth draws the UI over whatever earlier cameras rendered.
        canvasActivation.cam.clearFlags = CameraClearFlags.Depth;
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
