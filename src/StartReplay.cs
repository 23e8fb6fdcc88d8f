/*
 * Message whose data must be a boxed bool, or the constructor throws.
 */
using UnityEngine;

public class StartReplay: Message
{
	private bool replayActive;
	public StartReplay(Transform owner, object data): base(owner, data)
	{
		replayActive = (bool)data;
	}
}
