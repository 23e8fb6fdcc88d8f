/*
 * Serializable data records for match setup, level lists, story progress and rewards. Settings
 * that are enums are stored as name strings, and getter methods turn them back into enums by
 * calling Enum.Parse on every access. A string that names no member of the enum makes the getter
 * throw ArgumentException, and a null string makes it throw ArgumentNullException. A LevelData
 * keeps its level and reward details as plain strings next to the level type and reward type that
 * the getters parse.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region EXECUTION_DATA

[System.Serializable]
public class MatchData
{
    /// <summary>
    /// Stored as an enum name rather than as the enum, and GetGameMode parses it on each call, so
    /// any edit must keep a valid Field.GAME_MODE member name.
    /// </summary>
    public string gameModeStr = Field.GAME_MODE.NO_PRORROGE_BUT_PENALTIES.ToString();
    public string OpponentTacticStr = TeamTactics.TACTICS.T_OFFENSIVE.ToString();

    public int PowerUpUses = 5;

    public int OpponentIndex = 0;

    public float MatchTime;
    public List<string> PowerUps = new List<string>();

    public bool PlayAtHome;

    public Field.GAME_MODE GetGameMode()
    {
        // Enum.Parse here is case-sensitive, so a name with the wrong case throws just like an
        // unknown name.
        return (Field.GAME_MODE)System.Enum.Parse(typeof(Field.GAME_MODE), gameModeStr);
    }

    public TeamTactics.TACTICS GetTactic()
    {
        return (TeamTactics.TACTICS)System.Enum.Parse(typeof(TeamTactics.TACTICS), OpponentTacticStr);
    }
}

#endregion EXECUTION_DATA

#region LEVEL_DATA

[System.Serializable]
public class Levels
{
    /// <summary>
    /// Holds a single level number, kept alongside the full levels list.
    /// </summary>
    public int LastLevel;
    public List<LevelData> levels = new List<LevelData>();
}

[System.Serializable]
public class MatchLevelDetailInfo
{
    public MatchData info = new MatchData();
}

[System.Serializable]
public class TrainingLevel
{
    public string levelFile;
}

[System.Serializable]
public class LeagueLevelInfo
{
    public float MatchTime = 5f;
    public List<int> TeamsId = new List<int>();
    public List<int> PowerUpUses = new List<int>();
    public List<List<string>> PowerUps = new List<List<string>>();
}

[System.Serializable]
public class LevelData
{
    public enum LEVEL_TYPE
    {
        NONE,
        VIDEO,
        TRAINING,
        MATCH,
        LEAGUE,
    };

    public enum REWARD_TYPE
    {
        NONE,
        COINS,
        PLAYER,
        TEAM,
        POWER_UP,
        LEVEL_UP,
    }

    public string Map;
    public string TerrainTypeStr;
    public int levelID;
    public string levelTypeStr;
    public string levelDetailInfo;

    public string rewardTypeStr;
    public string rewardDetailInfo;

	/// <summary>
	/// Point thresholds for one, two and three stars.
	/// </summary>
	public float PointsForStar1;
	public float PointsForStar2;
	public float PointsForStar3;

    public GameSetup.TERRAIN_TYPE GetTerrainType()
    {
        // Parsing happens on each call and nothing is cached, so a wrong TerrainTypeStr fails only
        // when this getter is first used.
        return (GameSetup.TERRAIN_TYPE)Enum.Parse( typeof(GameSetup.TERRAIN_TYPE), TerrainTypeStr );
    }

    public REWARD_TYPE GetRewardType()
    {
        return (REWARD_TYPE)Enum.Parse(typeof(REWARD_TYPE), rewardTypeStr);
    }

    public LEVEL_TYPE GetLevelType()
    {
        return (LEVEL_TYPE)Enum.Parse(typeof(LEVEL_TYPE), levelTypeStr);
    }
}

#endregion LEVEL_DATA

#region STORY_DATA

[System.Serializable]
public class StoryInfo
{ 
    public string LastWorld = string.Empty;
    public int LastLevel;
}

#endregion STORY_DATA

#region REWARD_DETAILS

[System.Serializable]
public class RewardCoins
{
    public int amount;
}

[System.Serializable]
public class RewardPowerUp
{
    public string name = string.Empty;
}

[System.Serializable]
public class RewardPlayer
{
    /// <summary>
    /// -1 is the default, so a record that never sets id does not point at player 0.
    /// </summary>
    public int id = -1;
}

[System.Serializable]
public class RewardTeam
{
    public int id = -1;
}

[System.Serializable]
public class RewardLevelUp
{
    public string abilitystr;
    public float value;

    /// <summary>
    /// The property is recomputed from abilitystr on every read and follows the same
    /// throw-on-unknown rule as the other getters.
    /// </summary>
    public PlayerDataJSON.ABILITY ability
    {
        get
        {
            return (PlayerDataJSON.ABILITY)Enum.Parse(typeof(PlayerDataJSON.ABILITY), abilitystr);
        }
    }
}

#endregion REWARD_DETAILS
