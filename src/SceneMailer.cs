/*
 * Hooks a component into the scene's message system. Start finds the BaseScene and its MessageBox,
 * and registers this transform with OnReceiveSMS as the callback; OnDestroy unregisters it.
 * OnReceiveSMS converts enum messages into typed calls to OnReceiveEnuSMS or OnReceiveEnuSMSExtra,
 * which subclasses override.
 */
using UnityEngine;

public class SceneMailer : MonoBehaviour
{
    public MessageBox SceneMail;
    private BaseScene baseScene;
    /// <summary>
    /// A subclass that overrides Start must call this base version, or it is never registered and
    /// never receives messages.
    /// </summary>
    protected virtual void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        baseScene = FindObjectOfType<BaseScene>();
        if (baseScene != null)
        {
            SceneMail = baseScene.GetComponent<MessageBox>();
            if (SceneMail != null)
            {
                SceneMail.Register(transform, new Receiver.ReceiverCallBack(OnReceiveSMS));
            }
        }

    }

    protected virtual void OnDestroy()
    {
        if (baseScene != null && SceneMail)
        {
            SceneMail.UnRegister(transform);
        }
    }

    public virtual void OnReceiveSMS(MessageBox mail, object sms)
    {
        if (sms is EnumSMS)
        {
            // The extra variant is tested first. A message reaches this branch only when it also
            // passed the EnumSMS test above.
            if (sms is EnumSMSExtra)
            {
                EnumSMSExtra enumSMSExtra = sms as EnumSMSExtra;
                ENUMSMS_TYPE type = (ENUMSMS_TYPE)enumSMSExtra.Data;
                OnReceiveEnuSMSExtra(mail, type, enumSMSExtra.parameter);
            }
            else
            {
                EnumSMS enumSMS = sms as EnumSMS;
                ENUMSMS_TYPE type = (ENUMSMS_TYPE)enumSMS.Data;
                OnReceiveEnuSMS(mail, type);
            }
        }
    }

    public virtual void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
    }
    public virtual void OnReceiveEnuSMSExtra(MessageBox mail, ENUMSMS_TYPE type, object Param)
    {
    }
}
