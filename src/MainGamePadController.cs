/*
 * Moves gamepad focus between a ButtonGroup and SelectItem. With a joystick connected and no
 * system window counted, the shoot axis presses the focused group and hands focus to SelectItem,
 * and the pass axis forces the group out; the pressed flag records which of these states is
 * active.
 */
using UnityEngine;
using static MyInputScript;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainGamePadController : SceneMailer
{
    public ButtonGroup group;
    public bool pressed = false;
    public GameObject SelectItem;
    public GameObject Back;
    CanvasActivationMgr act;
	// Use this for initialization
	protected override void Start ()
    {
        base.Start();
        if(group)
        {
            // Unsubscribed again in OnDestroy, behind the same null check on group.
            group.onClose += OnCloseGroup;
        }
        act = GameObject.FindObjectOfType<CanvasActivationMgr>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (group)
        {
            group.onClose -= OnCloseGroup;
        }
    }

    
    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS(mail, type);
        switch(type)
        {
            case ENUMSMS_TYPE.SYSTEM_SMS_IN:                
                break;
            case ENUMSMS_TYPE.SYSTEM_SMS_OUT:
              // When no system window remains, focus returns to the group button; calling OnSelect
              // directly makes it show its selected state at once.
              if(SystemWindow.GetCurrentWindowNumber() == 0 && EventSystem.current != null)
              {

                EventSystem.current.SetSelectedGameObject(group.gameObject);
                Button btn = group.GetComponent<Button>();
                btn.Select();
                btn.OnSelect(null);
              }
                
                break;
        }
    }
    void OnCloseGroup(ButtonGroup group)
    {
        SelectGroup();
        // Cleared after reselecting so Update treats the group as idle again and the shoot axis
        // can press it once more.
        pressed = false;
    }
    public void PutSelection()
    {       
        EventSystem.current.SetSelectedGameObject(SelectItem.gameObject);
        Button btn = SelectItem.GetComponent<Button>();
        btn.Select();
        btn.OnSelect(null);
    }
    void SelectGroup()
    {
        if (group != null && EventSystem.current != null && SystemWindow.CurrentWindowNumberInUse == 0)
        {            
            EventSystem.current.SetSelectedGameObject(group.gameObject);
            Button btn = group.GetComponent<Button>();
            if (btn != null)
            {
                btn.Select();
                btn.OnSelect(null);
            }            
        }
    }
    void Update()
    {
        if (EventSystem.current == null)
            return;
        // A gamepad counts as present when more than one joystick name is reported, or when the
        // only one is non-empty.
        bool gamepad = Input.GetJoystickNames().Length > 1 || (Input.GetJoystickNames().Length > 0 && !string.IsNullOrEmpty(Input.GetJoystickNames()[0]));
        if (gamepad && group != null && SystemWindow.GetCurrentWindowNumber() == 0)
        {            
            // The pressed flag keeps a held shoot axis from pressing the group again on every
            // frame.
            if (!pressed && Input.GetAxis(InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT]) != 0)
            {
                if (EventSystem.current.currentSelectedGameObject == group.gameObject)
                {
                    pressed = true;
                    PutSelection();
                    group.Press();
                }
            }
            if (pressed && Input.GetAxis(InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS]) != 0)
            {
                pressed = false;
                group.ForceExit();
            }
        }        
        // Outside a press, SelectItem must not keep focus, so it is handed back to the group.
        if(!pressed && EventSystem.current.currentSelectedGameObject == SelectItem)
        {
            EventSystem.current.SetSelectedGameObject(group.gameObject);
        }
    }

    void Select()
    {

    }
}
