/*
 * Adds nothing to Message; owner and data go straight to its constructor.
 */
using UnityEngine;

public class StartGameSms: Message
{
	public StartGameSms(Transform owner, object data):base(owner, data)
	{
	}
}
