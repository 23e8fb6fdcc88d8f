using UnityEngine;

/// <summary>
/// Window of the multiplayer file transfer, held by Singletons.transfer. Nothing calls members of its own, so it is
/// a SystemWindow as it stands.
/// </summary>
public class TransferFile : SystemWindow
{
}
