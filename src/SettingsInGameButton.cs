/*
 * Opens the in-game settings screen from a UI press or from the settings input axis. Update
 * watches the axis and reacts only on the frame it changes from zero to non-zero, and only while
 * no screen or system window is open, a match is in progress and the camera is activated. OnPress
 * sends a pause command through the networked field when there is one; otherwise it loads the
 * screen locally.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsInGameButton : MonoBehaviour
{
    ScreenManager mgr;
    CameraMgr camera;
    private Field field;

    /// <summary>
    /// True when the settings axis read zero on the previous frame. It starts false, so the first
    /// frame never triggers.
    /// </summary>
    bool LastnotPressed = false;

    private void Awake()
    {
        camera = FindObjectOfType<CameraMgr>();
        mgr = GetComponent<ScreenManager>();
        field = FindObjectOfType<Field>();

    }

    public void OnPress()
    {
        if (field != null && field.netField != null)
        {
            // Passes whether this instance is running the network server.
            field.netField.CmdPauseGame(UnityEngine.Networking.NetworkServer.active);
        }
        else
        {
            SetPause();
        }
    }

    public void SetPause()
    {
        mgr.LoadScreen("SettingsInGame");
    }

    void Update()
    {
        if (LastnotPressed)
        {
            if ((Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SETTINGS]) != 0) &&  mgr.currentScreen == null && Game.Game_Mode != Game.Game_Modes.NotInGame
                                                                && Game.Game_Mode != Game.Game_Modes.WaitingToReplay && SystemWindow.GetCurrentWindowNumber() == 0 && camera.Activated)
            {
                OnPress();
            }
        }

        LastnotPressed = Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SETTINGS]) == 0;

    }


}
