/*
 * Turns the listed behaviours on when a MENU_IN message arrives and off on MENU_OUT. Other message
 * types get only the base handling.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapInputMgr: SceneMailer
{
    public List<MonoBehaviour> monos = new List<MonoBehaviour>();

    protected override void Start()
    {
        base.Start();
    }

    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS(mail, type);
        switch (type)
        {
            case ENUMSMS_TYPE.MENU_IN:
                Active(true);
                break;
            case ENUMSMS_TYPE.MENU_OUT:
                Active(false);
                break;
        }
    }

    void Active(bool yes)
    {
        foreach(MonoBehaviour mb in monos)
        {
            mb.enabled = yes;
        }
    }
}
