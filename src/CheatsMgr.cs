/*
 * Applies debug unlocks once setup files have loaded. Awake subscribes to SetupFiles.OnLoaded, and
 * the handler applies the chosen cheats to StoryModeData.Singleton, then destroys this component.
 * Cheats can unlock every player index and every team id. They can also set the last unlocked
 * story level, optionally moving the last played level there too.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheatsMgr : MonoBehaviour
{
	protected SetupFiles files;

    public bool UnblockAllPlayers = false;
    public bool UnblockAllTeams = false;

    public bool AdvanceToLasLevel = false;
    public int LastLevelUnblocked = -1;

    // Use this for initialization
    void Awake ()
    {
		files = FindObjectOfType<SetupFiles>();
		
        if(files != null)
        {
			files.OnLoaded += Files_OnLoaded;
		}
	}
    
    private void OnDestroy()
    {
		if(files != null)
		{
			files.OnLoaded -= Files_OnLoaded;
		}
	}

	private void Files_OnLoaded (SetupFiles setupFiles)
	{
		if(setupFiles != null)
            setupFiles.OnLoaded += Files_OnLoaded;
        
		ApplyCheats();
        
        // Destroying the component runs OnDestroy, which unsubscribes from files.
        Destroy(this);
    }

    void ApplyCheats()
    {
        if (UnblockAllPlayers)
        {
            OnUnblockAllPlayersSelect(files);
        }

        if (UnblockAllTeams)
        {
            OnUnblockAllTeamsSelect(files);
        }

        // A negative LastLevelUnblocked, the default -1, leaves level progress untouched.
        if (LastLevelUnblocked >= 0)
        {
            StoryModeData.Singleton.LastUnblockedLevel = LastLevelUnblocked;

            if (AdvanceToLasLevel)
            {
                StoryModeData.Singleton.LastPlayedLevel = LastLevelUnblocked;
                if (StoryModeData.Singleton.LastPlayedLevel < 0)
                {
                    StoryModeData.Singleton.LastPlayedLevel = 0;
                }
            }
        }
    }

    /// <summary>
    /// Players are marked by list index 0..Count-1, teams by their Id; the setupFiles argument is
    /// not read, the static databases are.
    /// </summary>
    public static void OnUnblockAllPlayersSelect(SetupFiles setupFiles)
    {
        List<PlayerDataJSON> r = SetupFiles.PlayersDataBase.data;

        for (int i = 0; i < r.Count; i++)
        {
            StoryModeData.Singleton.MarkAsUnblockedPlayer(i);
        }

    }

    public static void OnUnblockAllTeamsSelect(SetupFiles setupFiles)
    {
        List<TeamDataJSON> r = SetupFiles.TeamsDataBase.teams;

        foreach (TeamDataJSON t in r)
        {
            StoryModeData.Singleton.MarkAsUnblockedTeam(t.Id);
        }

    }
}
