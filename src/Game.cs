/*
 * Holds the game's current mode as shared static state, starting at Waiting; replay scripts read
 * it to decide whether to act.
 */
using UnityEngine;

public static class Game {

    public enum Game_Modes
    {
        PLAY,END,PAUSE,RECORD,REPLAY,Slider,Exit, Waiting, WaitingToReplay, Starting, MainMenu, NotInGame, SINGLE
    };

    static Game_Modes Game_mode = Game_Modes.Waiting;

    public static Game_Modes Game_Mode
    {
        get
        {
            return Game_mode;
        }

        set
        {
            Game_mode = value;
        }
    }

}
