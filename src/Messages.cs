/*
 * Message payload types for MessageBox. The base Message carries the sending Transform and an
 * untyped Data value. Each subclass marks a kind of message, and WinLoseWindowSMS and EnumSMSExtra
 * add extra fields.
 */
using UnityEngine;

public class WinLoseWindowSMS : Message
{
    public string Description;
    public string Another;
    public bool win = false;

    public WinLoseWindowSMS(Transform owner, object data) : base(owner, data)
    { }
}

public class EnumSMS : Message
{
    /// <summary>
    /// SendEnumSMS passes an ENUMSMS_TYPE as data, so it arrives boxed in Data.
    /// </summary>
    public EnumSMS(Transform owner, object data) : base(owner, data)
    { }
}

public class EnumSMSExtra : EnumSMS
{
    public object parameter;
    public EnumSMSExtra(Transform owner, object data, object param) : base(owner, data)
    { parameter = param; }
}

public class CameraMgrSMS : Message
{
    public CameraMgrSMS(Transform owner, object data) : base(owner, data)
    { }
}

public class CloseInstructions : Message
{
    public CloseInstructions(Transform owner, object data) : base(owner, data)
    { }
}

public class Message
{
    public Transform Owner;
    public object Data;
    public Message(Transform owner, object data)
    {
        Owner = owner; Data = data;
    }
}
