using System;
using System.Collections.Generic;

/// <summary>
/// Answer of a Facebook app request: the ids the invitation went to.
/// </summary>
[Serializable]
public class FriendSelectorResponse
{
    public List<string> to;
}
