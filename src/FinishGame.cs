/*
 * Leaving the finished game clears the game mode and story progress, then opens MainMenu.
 */
using UnityEngine;

public class FinishGame : UIScreen
{
    public void OnPressBack()
    {
        GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
        StoryModeData.Singleton.ResetStory();
        ScreenMgr.LoadScreen("MainMenu"); 
    }
}
