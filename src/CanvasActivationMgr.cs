/*
 * Shows or hides a UI canvas depending on whether any watched animator is out of its "OnHidden"
 * state, polling them every frame. A shown canvas goes to the VR or non-VR state according to the
 * glasses mode in GameSetup, and a hidden one goes to Disactivated. States are set only on a
 * change, so each state's OnBegin runs once per switch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasActivationMgr : MonoBehaviour
{
    public FalseStereoscopicVision stereoscopic;
    public List<Animator> animators = new List<Animator>();
    public Canvas canvas;
    public GraphicRaycaster raycaster;
    public ActivatedWithVR activatedWithVRState=new ActivatedWithVR();
    public ActivatedWithoutVR activatedWithoutVRState = new ActivatedWithoutVR();
    public Disactivated disactivated = new Disactivated();
    public Camera cam;
    GameSetup setup;
    public StateMachine<CanvasActivationMgr> stMachine;

    bool activate;

    private void Start()
    {
        this.stMachine = new StateMachine<CanvasActivationMgr>(this);
        setup = FindObjectOfType<GameSetup>();
    }

    bool someOneShown()
    {

       

        // Only layer 0 is checked, and an empty list counts as nothing shown.
        foreach (var val in animators)
            if (!val.GetCurrentAnimatorStateInfo(0).IsName("OnHidden"))
                return true;


        return false;
    }

    private void Update()
    {
        // Nothing runs until Start has built the state machine.
        if (this.stMachine == null)
            return;

        bool someOneIsShown = someOneShown();

        if(someOneIsShown)
        {
            // Only eye_magic counts as VR; every other glasses mode uses the plain camera.
            bool vr = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;

            if (vr && !stMachine.IsState(this.activatedWithVRState))
                this.stMachine.SetState(this.activatedWithVRState);
            else if (!vr && !stMachine.IsState(this.activatedWithoutVRState))
                this.stMachine.SetState(this.activatedWithoutVRState);
        }
        else
        {
            if(!stMachine.IsState(this.disactivated))
                this.stMachine.SetState(this.disactivated);
        }



        // The machine's current state is updated only while the machine is enabled.
        if (stMachine.Enabled)
            this.stMachine.Update();
    }

    void Reactivate()
    {
        
    }
}
