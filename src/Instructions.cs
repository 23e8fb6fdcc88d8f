/*
 * Shows instructions text and, while it is visible, binds the screen manager's submit and cancel
 * buttons to the shoot and pass actions. Start saves the original button names, and the hidden
 * handler restores them. If shown is false when the screen hides, the hidden handler also sends
 * CloseInstructions through the scene's MessageBox.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityEngine;

public class Instructions : UIScreen
{
    public Text textMesh;
    private StandaloneInputModule inputModule;
    protected string OnSubmit;
    protected string OnCancel;
    protected override void Start()
    {
        base.Start();
        OnShown += Instructions_OnShown;
        OnHidden += Instructions_OnHidden;


        // These values are captured once in Start, so they are whatever names the input module
        // held then, and the hidden handler writes them back.
        OnSubmit = ScreenMgr.inputModule.submitButton;
        OnCancel = ScreenMgr.inputModule.cancelButton;

    }

    private void Instructions_OnHidden(UIScreen screen)
    {
        ScreenMgr.inputModule.submitButton = OnSubmit;
        ScreenMgr.inputModule.cancelButton = OnCancel;
        OnHidden -= Instructions_OnHidden;

        //if it was already shown, there is on need to report on this event
        if (!this.shown)
        {
            BaseScene bs = FindObjectOfType<BaseScene>();
            if (bs != null)
            {
                MessageBox mess = bs.GetComponent<MessageBox>();
                if (mess != null)
                {
                    mess.SendSMS(new CloseInstructions(this.transform, null));
                }
            }
        }

    }

    private void Instructions_OnShown(UIScreen screen)
    {
        ScreenMgr.inputModule.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
        ScreenMgr.inputModule.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];

        // Each handler removes itself after its first call, so the rebinding and the restore each
        // happen once per instance.
        OnShown -= Instructions_OnShown;


    }

    public void SetInstructions(string text)
    {
        if (textMesh != null)
        {
            textMesh.text = text;
        }
    }

    public void OnPressExit()
    {
        ScreenMgr.HideAll();
    }
}
