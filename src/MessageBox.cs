/*
 * Broadcast messaging between scene objects: each Transform registers one callback, and SendSMS
 * delivers every message to all registered callbacks without filtering by receiver. SendEnumSMS is
 * a static shortcut that finds the MessageBox on the scene's BaseScene.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public Dictionary<Transform, Receiver> RegisteredReceivers = new Dictionary<Transform, Receiver>();
    /// <summary>
    /// Holds the dictionary keys in registration order; Register and UnRegister keep both
    /// collections in step.
    /// </summary>
    public List<Transform> registered = new List<Transform>();

    public bool IsRegistered(Transform t)
    {
        if (RegisteredReceivers.ContainsKey(t))
        {
            return true;
        }
        return false;
    }

    public void Register(Transform t, Receiver.ReceiverCallBack OnReceiveSms)
    {
        // Registering a Transform again replaces its callback instead of adding a second receiver.
        if (RegisteredReceivers.ContainsKey(t))
        {
            RegisteredReceivers[t].onReceiveSmsCallback = OnReceiveSms;
        }
        else
        {
            registered.Add(t);
            Receiver receiver = new Receiver(t, OnReceiveSms);
            RegisteredReceivers.Add(t, receiver);
        }
    }

    public void UnRegister(Transform t)
    {
        if (RegisteredReceivers.ContainsKey(t))
        {
            registered.Remove(t);
            RegisteredReceivers.Remove(t);
        }
    }

    public void SendSMS(Message message)
    {
        foreach (Receiver receiver in RegisteredReceivers.Values)
        {
            if (receiver.onReceiveSmsCallback != null)
            {
                receiver.onReceiveSmsCallback(this, message);
            }
        }
    }

    public static void SendEnumSMS(Transform t, ENUMSMS_TYPE type)
    {
        // If there is no BaseScene, or it has no MessageBox, the message is dropped without error.
        BaseScene bs = FindObjectOfType<BaseScene>();
        if (bs != null)
        {
            MessageBox mb = bs.GetComponent<MessageBox>();
            if (mb != null)
            {
                mb.SendSMS(new EnumSMS(t, type));
            }
        }
    }
}

public class Receiver
{
    /// <summary>
    /// Callbacks get the sending box and the message; SendSMS skips a receiver whose callback is
    /// null.
    /// </summary>
    public delegate void ReceiverCallBack(MessageBox mail, Message message);
    public Transform receiver;
    public ReceiverCallBack onReceiveSmsCallback;

    public Receiver(Transform receiver, ReceiverCallBack callback)
    {
        this.receiver = receiver;
        onReceiveSmsCallback = callback;
    }
}
