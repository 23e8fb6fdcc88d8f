/*
 * Shows an idle hint through the animator's Activate flag. After the controller has kept Speed at
 * zero for longer than timeToJump seconds the flag is set, and leaving the IndicatorIdle state
 * clears it. An open menu or a gamepad keeps it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveTheWorld : SceneMailer {
    public CylinderController controller;
    public Animator animator;
    float time;
    bool inMenu;
    InputMgr input;
    BehaviourCallbacks bh;
    public float timeToJump = 10f;
	// Use this for initialization

 
    protected override void Start () {
        input = FindObjectOfType<InputMgr>();
        bh = animator.GetBehaviour<BehaviourCallbacks>();
        bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_EXIT, Animator.StringToHash("IndicatorIdle"), OnShown);
        base.Start();

        
    }

    void OnDestroy()
    {
        if (bh != null)
        {
            // Passing null clears the callback registered in Start.
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_EXIT, Animator.StringToHash("IndicatorIdle"), null);
        }
    }

    public void OnShown(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        animator.SetBool("Activate", false);
    }

    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS(mail, type);

        switch (type)
        {
            case ENUMSMS_TYPE.SYSTEM_SMS_IN: inMenu=true; break;
            case ENUMSMS_TYPE.SYSTEM_SMS_OUT: inMenu=false; break;
            
        }
    }


    // Update is called once per frame
    void Update()
    {
        // Time is not reset here, so after the menu closes the count resumes where it stopped.
        if(inMenu || (input!=null && input.hasGamePad))
        {
            animator.SetBool("Activate", false);
            return;
        }

        if(controller.Speed==0)
        {
           
            time += Time.deltaTime;

            // With the default 10, the flag is set once more than 10 s of standing still pass, and
            // counting starts again.
            if (time > timeToJump)
            {
                time = 0;
                animator.SetBool("Activate", true);
            }

        }
        else
        {
            animator.SetBool("Activate", false);
            time = 0;
        }
    }
}
