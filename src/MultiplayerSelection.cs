/*
 * Menu screen that returns to the main menu or, depending on the Side toggle, loads the server or
 * the client multiplayer screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using System.Net.Sockets;
public class MultiplayerSelection : UIScreen
{
    private LocalizationMgr localization;
    public Toggle Side;
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        localization = FindObjectOfType<LocalizationMgr>();
    }

    public void OnPressBack()
    {
        ScreenMgr.LoadScreen("MainMenu");
    }

    public void OnPressStartMatch()
    {
        if (Side.isOn)
        {
            ScreenMgr.LoadScreen("Multiplayer_Server");
        }
        else
            ScreenMgr.LoadScreen("Multiplayer_Client");
    }
}
