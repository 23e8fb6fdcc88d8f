/*
 * Keeps gamepad navigation working on this screen: when either mapped axis moves past a small dead
 * zone and nothing is selected, SelectGO becomes the selected object. Mailbox messages turn this
 * polling off and back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditTeamGamePadController : SceneMailer
{
    public GameObject SelectGO;
    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS(mail, type);

        switch (type)
        {
            case ENUMSMS_TYPE.SYSTEM_SMS_IN:

                // While disabled, Update stops running, so no selection is forced until
                // SYSTEM_SMS_OUT turns the component back on.
                this.enabled = false;
            break;

            case ENUMSMS_TYPE.SYSTEM_SMS_OUT:
                this.enabled = true;
            break;
        }

    }

    public void Disactivate()
    {
        this.enabled = false;
    }


    void Update()
    {
        EventSystem eventSystem = EventSystem.current;
        // A 0.1 threshold ignores slight stick drift.
        if (Mathf.Abs(Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS])) > 0.1F || Mathf.Abs(Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.Y_AXIS])) > 0.1F)
        {
            if (eventSystem != null && eventSystem.currentSelectedGameObject == null)
                eventSystem.SetSelectedGameObject(SelectGO);
        }
    }


}
