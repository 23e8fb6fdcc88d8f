/*
 * Four Message subclasses with no fields or logic of their own; each forwards owner and data to
 * the Message constructor, so they differ only in type.
 */
using UnityEngine;


public class GotoBallSms: Message
{
	public GotoBallSms(Transform owner, object data): base(owner, data)
	{
	}
}


public class INeedASupporter : Message
{
	public INeedASupporter(Transform owner, object data): base(owner, data)
	{
	}
}

public class PassMeSMS: Message
{
	public PassMeSMS(Transform owner, object data): base(owner, data)
	{
	}
}

public class KickOffSMS: Message
{
	public KickOffSMS(Transform owner, object data): base(owner, data)
	{
	}
}
