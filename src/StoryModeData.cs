/*
 * Holds the story-mode save: owned players, unlocked teams and players, per-player performance,
 * level progress, stars, lives and the chosen tactic. One shared instance is reached through
 * Singleton, which builds it from an encrypted JSON string in PlayerPrefs or creates a new one,
 * and then fills in lives. Save reverses that path: it serializes to JSON, encrypts the result and
 * writes it under the type-name key. When a logged-in FacebookAPI component is in the scene, Save
 * also sends score and game data to the cloud server. ResetStory, IsLastUnblockedLevel and OnWon
 * work through Singleton rather than this, so they act on the shared instance whichever object
 * they are called on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PerformanceData
{
	public int playerId;

	public float Performance;
}

[Serializable]
public class StoryModeData
{
	[SerializeField]
	public OverridedPlayerData ShamekData = new OverridedPlayerData();

	[SerializeField]
	public PlayerDataBase myPlayers = new PlayerDataBase();

	[SerializeField]
	public List<int> UnblockedPlayers = new List<int>();

	/// <summary>
	/// Holds at most one entry per player id, because SavePlayerPerformance updates an existing
	/// entry instead of adding a second one.
	/// </summary>
	public List<PerformanceData> PlayersPerformance = new List<PerformanceData>();

	/// <summary>
	/// Holds team indexes into SetupFiles.TeamsDataBase.teams, not Id values; IsTeamUnblocked and
	/// RemainingTeams both compare list positions against these numbers.
	/// </summary>
	[SerializeField]
	protected List<int> UnblockedTeams = new List<int>();

	public float longestGoal;

	public int LastStarsWon;

	public string MyTeamName = string.Empty;

	public TeamDataJSON MyTeam;

	public League League;

	/// <summary>
	/// -1 means no league level has been played yet; ResetStory puts it back to -1.
	/// </summary>
	public int LastPlayedLeagueLevel = -1;

	public int LastUnblockedLevel;

	public int LastPlayedLevel;

	/// <summary>
	/// -1 means no level has been won yet; Save reports LastWonLevel + 2 as the score, so a fresh
	/// save sends 1.
	/// </summary>
	public int LastWonLevel = -1;

	public bool IncrementedStars;

	public bool IWonTheLastLevel;

	public List<int> LevelStars = new List<int>();

	public TeamTactics.TACTICS SelectedTactic = TeamTactics.TACTICS.T_CONTROL;

	public bool LastLevel;

	public string LastWorld = string.Empty;

	public LivesData livesData;

	/// <summary>
	/// The number of lives given to every new LivesData created by Singleton and ResetStory.
	/// </summary>
	public static int MaxLives = 3;

	public string LastRewardReceived;

	/// <summary>
	/// Backing store for Singleton. ResetStory and DeleteStory set it to null so the next access
	/// reloads the save or builds a new one.
	/// </summary>
	private static StoryModeData data;

	public static string GetPlayerPrefKey()
	{
		// The key is the type's full name, so renaming the class or moving it into a namespace
		// changes the key and existing saves are no longer found.
		return typeof(StoryModeData).ToString();
	}

	/// <summary>
	/// Linear search that returns the first entry with a matching id, or null when there is none.
	/// </summary>
	public PerformanceData GetPlayerPerformance(int id)
	{
		foreach (PerformanceData entry in this.PlayersPerformance)
		{
			if (entry.playerId == id)
			{
				return entry;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds value to every tracked player whose id is missing from playerWhoPlay, then clamps the
	/// result to 0..1; for example, 0.8 + 0.3 gives 1.0. Players with no entry in
	/// PlayersPerformance are left alone.
	/// </summary>
	public void IncreaseNotPlayingPlayers(List<int> playerWhoPlay, float value)
	{
		foreach (PerformanceData entry in this.PlayersPerformance)
		{
			if (playerWhoPlay.IndexOf(entry.playerId) < 0)
			{
				entry.Performance += value;
				entry.Performance = Mathf.Clamp(entry.Performance, 0f, 1f);
				Debug.Log("The player:" + entry.playerId + " not played at match.INCREASE Performance:" + entry.Performance);
			}
		}
	}

	/// <summary>
	/// True when any player who is both tracked here and found in myPlayers has a performance below
	/// 0.5. Entries for players the user does not own are ignored, and a performance of exactly 0.5
	/// does not count as tired.
	/// </summary>
	public bool SomePlayerTired()
	{
		foreach (PerformanceData entry in this.PlayersPerformance)
		{
			PlayerDataJSON ownedPlayer = null;
			foreach (PlayerDataJSON player in this.myPlayers.data)
			{
				if (entry.playerId == player.Id)
				{
					ownedPlayer = player;
					break;
				}
			}
			if (ownedPlayer != null && entry.Performance < 0.5f)
			{
				return true;
			}
		}
		return false;
	}

	public void SavePlayerPerformance(int playerId, float performance)
	{
		PerformanceData performanceData = this.GetPlayerPerformance(playerId);
		if (performanceData != null)
		{
			// Unlike IncreaseNotPlayingPlayers, this stores the value without clamping it.
			performanceData.Performance = performance;
		}
		else
		{
			performanceData = new PerformanceData();
			performanceData.playerId = playerId;
			performanceData.Performance = performance;
			this.PlayersPerformance.Add(performanceData);
		}
		Debug.Log("The player:" + playerId + " played at match.Performance:" + performanceData.Performance);
	}

	public int GetNumUnblockedTeams()
	{
		return this.UnblockedTeams.Count;
	}

	/// <summary>
	/// Lazy loader. The first access decrypts the saved data or creates fresh data. Teams 0 and 1
	/// are unlocked only when the team database is loaded. When that database is missing, the justLoaded flag
	/// is lost and the unlock never happens for this instance.
	/// </summary>
	public static StoryModeData Singleton
	{
		get
		{
			bool justLoaded = false;
			// Loads only when nothing is cached, so later accesses return the same instance
			// without reading PlayerPrefs again.
			if (StoryModeData.data == null && PlayerPrefs.HasKey(StoryModeData.GetPlayerPrefKey()))
			{
				StoryModeData.data = JsonUtility.FromJson<StoryModeData>(EncryptionMgr.DecrypthTripleDes(PlayerPrefs.GetString(StoryModeData.GetPlayerPrefKey()), null));
				justLoaded = true;
			}
			if (StoryModeData.data == null)
			{
				StoryModeData.data = new StoryModeData();
				justLoaded = true;
			}
			// MarkAsUnblockedTeam ignores ids that are already present, so repeating this on a
			// save that already has teams 0 and 1 changes nothing.
			if (justLoaded && SetupFiles.TeamsDataBase != null)
			{
				StoryModeData.data.MarkAsUnblockedTeam(0);
				StoryModeData.data.MarkAsUnblockedTeam(1);
				Singletons singletons = UnityEngine.Object.FindObjectOfType<Singletons>();
				if (singletons)
				{
					singletons.personalData = StoryModeData.data;
				}
			}
			// Runs on every access, so a save written without livesData still gets MaxLives lives
			// the first time it is read.
			if (StoryModeData.data.livesData == null)
			{
				StoryModeData.data.livesData = new LivesData();
				StoryModeData.data.livesData.LastLostLive = null;
				StoryModeData.data.livesData.nLives = StoryModeData.MaxLives;
			}
			return StoryModeData.data;
		}
		set
		{
			StoryModeData.data = value;
		}
	}

	/// <summary>
	/// Builds a new story from the first team in SetupFiles.TeamsDataBase. It drops the cached
	/// instance and the stored key, then works on the fresh instance that Singleton creates. On
	/// that instance it copies the team fields, builds myPlayers, unlocks the starting teams and
	/// players, resets progress and saves.
	/// </summary>
	public void ResetStory()
	{
		// From here on, the first Singleton access creates a new StoryModeData, and every later
		// Singleton reference in this method points at that object, not at this.
		StoryModeData.data = null;
		PlayerPrefs.DeleteKey(StoryModeData.GetPlayerPrefKey());
		this.UnblockedPlayers.Clear();
		this.UnblockedTeams.Clear();
		StoryModeData.Singleton.MyTeam = new TeamDataJSON();
		StoryModeData.Singleton.MyTeam.TeamName = SetupFiles.TeamsDataBase.teams[0].TeamName;
		StoryModeData.Singleton.MyTeam.AvaiblePowerUps = SetupFiles.TeamsDataBase.teams[0].AvaiblePowerUps;
		StoryModeData.Singleton.MyTeam.CoordinatesInMap = SetupFiles.TeamsDataBase.teams[0].CoordinatesInMap;
		StoryModeData.Singleton.MyTeam.Id = SetupFiles.TeamsDataBase.teams[0].Id;
		StoryModeData.Singleton.MyTeam.Map = SetupFiles.TeamsDataBase.teams[0].Map;
		StoryModeData.Singleton.MyTeam.NumPowerUpsPerMatch = SetupFiles.TeamsDataBase.teams[0].NumPowerUpsPerMatch;
		StoryModeData.Singleton.MyTeam.PantsColor = SetupFiles.TeamsDataBase.teams[0].PantsColor;
		StoryModeData.Singleton.MyTeam.PantsGKColor = SetupFiles.TeamsDataBase.teams[0].PantsGKColor;
		StoryModeData.Singleton.MyTeam.ShieldPath = SetupFiles.TeamsDataBase.teams[0].ShieldPath;
		StoryModeData.Singleton.MyTeam.ShirtColor1 = SetupFiles.TeamsDataBase.teams[0].ShirtColor1;
		StoryModeData.Singleton.MyTeam.ShirtColor2 = SetupFiles.TeamsDataBase.teams[0].ShirtColor2;
		StoryModeData.Singleton.MyTeam.ShirtGKColor1 = SetupFiles.TeamsDataBase.teams[0].ShirtGKColor1;
		StoryModeData.Singleton.MyTeam.ShirtGKColor2 = SetupFiles.TeamsDataBase.teams[0].ShirtGKColor2;
		StoryModeData.Singleton.MyTeam.SocksColor = SetupFiles.TeamsDataBase.teams[0].SocksColor;
		StoryModeData.Singleton.MyTeam.TeamName = SetupFiles.TeamsDataBase.teams[0].TeamName;
		// A new list is filled item by item, so later changes such as overwriting slot 3 do not
		// touch the database team's own list.
		StoryModeData.Singleton.MyTeam.PlayerIDs = new List<int>();
		for (int i = 0; i < SetupFiles.TeamsDataBase.teams[0].PlayerIDs.Count; i++)
		{
			StoryModeData.Singleton.MyTeam.PlayerIDs.Add(SetupFiles.TeamsDataBase.teams[0].PlayerIDs[i]);
		}
		StoryModeData.Singleton.myPlayers = null;
		PlayerDataBase playerDataBase = new PlayerDataBase();
		// For each player id, reads that player's first name and adds the first database entry
		// with the same name, so players who share a name resolve to the earliest entry.
		foreach (int playerId in SetupFiles.TeamsDataBase.teams[0].PlayerIDs)
		{
			string firstName = SetupFiles.PlayersDataBase.data[playerId].FirstName;
			foreach (PlayerDataJSON player in SetupFiles.PlayersDataBase.data)
			{
				if (player.FirstName == firstName)
				{
					playerDataBase.data.Add(player);
					break;
				}
			}
		}
		// Database entry 4 is added after the team players; 4 is also the default
		// OverridedPlayerData.PlayerIndex that ShamekData holds at this point.
		playerDataBase.data.Add(SetupFiles.PlayersDataBase.data[4]);
		StoryModeData.Singleton.myPlayers = playerDataBase;
		StoryModeData.Singleton.MarkAsUnblockedTeam(0);
		StoryModeData.Singleton.MarkAsUnblockedTeam(1);
		for (int i = 0; i < StoryModeData.Singleton.MyTeam.PlayerIDs.Count; i++)
		{
			StoryModeData.Singleton.MarkAsUnblockedPlayer(StoryModeData.Singleton.MyTeam.PlayerIDs[i]);
		}
		StoryModeData.Singleton.MarkAsUnblockedPlayer(StoryModeData.Singleton.ShamekData.PlayerIndex);
		// Overwrites the team's fourth player id with ShamekData.PlayerIndex, so the first team
		// must have at least four players or this throws ArgumentOutOfRangeException.
		StoryModeData.Singleton.MyTeam.PlayerIDs[3] = StoryModeData.Singleton.ShamekData.PlayerIndex;
		StoryModeData.Singleton.MarkAsUnblockedTeam(0);
		StoryModeData.Singleton.League = new League();
		StoryModeData.Singleton.MarkAsUnblockedTeam(1);
		StoryModeData.Singleton.MyTeamName = SetupFiles.TeamsDataBase.teams[0].TeamName;
		StoryModeData.Singleton.livesData = new LivesData();
		StoryModeData.Singleton.livesData.LastLostLive = null;
		StoryModeData.Singleton.livesData.nLives = StoryModeData.MaxLives;
		StoryModeData.Singleton.SelectedTactic = TeamTactics.TACTICS.T_CONTROL;
		StoryModeData.Singleton.longestGoal = 0f;
		StoryModeData.Singleton.LastPlayedLeagueLevel = -1;
		StoryModeData.Singleton.LastWorld = string.Empty;
		StoryModeData.Singleton.LastUnblockedLevel = 0;
		StoryModeData.Singleton.LastWonLevel = -1;
		StoryModeData.Singleton.LastPlayedLevel = 0;
		StoryModeData.Singleton.IncrementedStars = false;
		StoryModeData.Singleton.IWonTheLastLevel = false;
		StoryModeData.Singleton.LastLevel = false;
		StoryModeData.Singleton.LevelStars = new List<int>();
		StoryModeData.Singleton.LastStarsWon = 0;
		// ShamekData is replaced by a new default object only after its PlayerIndex has been used
		// above.
		StoryModeData.Singleton.ShamekData = new OverridedPlayerData();
		StoryModeData.Singleton.Save();
		Singletons.singletons.personalData = StoryModeData.Singleton;
	}

	/// <summary>
	/// Unlike ResetStory, this only forgets the cached instance and the stored key. The next
	/// Singleton access builds a default story without the starting-team setup.
	/// </summary>
	public void DeleteStory()
	{
		StoryModeData.data = null;
		PlayerPrefs.DeleteKey(StoryModeData.GetPlayerPrefKey());
	}

	/// <summary>
	/// Counts locked teams while skipping index 0. For example, five teams with indexes 1 and 3
	/// unlocked give 5 - 1 - 2 = 2, and unlocking index 0 never changes the result.
	/// </summary>
	public int RemainingTeams(List<TeamDataJSON> teams)
	{
		int unblockedCount = 0;
		for (int i = 1; i < teams.Count; i++)
		{
			if (this.UnblockedTeams.IndexOf(i) >= 0)
			{
				unblockedCount++;
			}
		}
		return teams.Count - 1 - unblockedCount;
	}

	public bool AllTeamsUnblocked(List<TeamDataJSON> teams)
	{
		return this.RemainingTeams(teams) == 0;
	}

	public void Save()
	{
		// The local PlayerPrefs write always happens before the optional server upload.
		string value = EncryptionMgr.EncryptTripleDes(JsonUtility.ToJson(this), null);
		PlayerPrefs.SetString(StoryModeData.GetPlayerPrefKey(), value);
		FacebookAPI facebookAPI = UnityEngine.Object.FindObjectOfType<FacebookAPI>();
		if (facebookAPI != null && facebookAPI.logged)
		{
			// The score sent is LastWonLevel + 2, so it is 1 when no level has been won (-1) and 5
			// after winning level 3.
			CloudPHPServerMgr.WriteScoreData(facebookAPI, facebookAPI.data.user, this.LastWonLevel + 2, null, null, null);
			CloudPHPServerMgr.WriteGameData(facebookAPI, facebookAPI.data.user, this.GetSaveString(), UserInventory.Singleton.GetSavedString(), new CloudPHPServerMgr.OnWriteSaveGameData(this.OnWriteSaveGameData), new CloudPHPServerMgr.OnConnectionError(InviteToFriendsMgr.OnServerError), null);
		}
	}

	public void OnWriteSaveGameData(bool wrote, object data)
	{
	}

	public string GetSaveString()
	{
		return JsonUtility.ToJson(this);
	}

	/// <summary>
	/// Looks the team up by name and the first match decides; a name that is not in the database
	/// counts as locked.
	/// </summary>
	public bool IsTeamUnblocked(string teamName)
	{
		for (int i = 0; i < SetupFiles.TeamsDataBase.teams.Count; i++)
		{
			if (teamName == SetupFiles.TeamsDataBase.teams[i].TeamName)
			{
				return this.UnblockedTeams.IndexOf(i) >= 0;
			}
		}
		return false;
	}

	public bool IsPlayerUnblocked(int playerID)
	{
		return this.UnblockedPlayers.IndexOf(playerID) >= 0;
	}

	/// <summary>
	/// Returns true only when the id was newly added; a repeated id leaves the list unchanged and
	/// returns false.
	/// </summary>
	public bool MarkAsUnblockedTeam(int id)
	{
		if (this.UnblockedTeams.IndexOf(id) < 0)
		{
			this.UnblockedTeams.Add(id);
			return true;
		}
		return false;
	}

	public bool MarkAsUnblockedPlayer(int playerID)
	{
		if (this.UnblockedPlayers.IndexOf(playerID) < 0)
		{
			this.UnblockedPlayers.Add(playerID);
			return true;
		}
		return false;
	}

	public bool IsLastUnblockedLevel()
	{
		// Reads the shared instance, not this.
		return StoryModeData.Singleton.LastPlayedLevel == StoryModeData.Singleton.LastUnblockedLevel;
	}

	/// <summary>
	/// Sets IWonTheLastLevel, and only when the played level is the newest unlocked one does it
	/// advance the unlock counter and save. For example, playing level 2 with LastUnblockedLevel 2
	/// sets LastWonLevel to 2 and LastUnblockedLevel to 3. It returns true only when that advance
	/// happens while LastLevel is set; replaying an older level returns false and does not save.
	/// </summary>
	public bool OnWon()
	{
		StoryModeData.Singleton.IWonTheLastLevel = true;
		if (StoryModeData.Singleton.LastPlayedLevel == StoryModeData.Singleton.LastUnblockedLevel)
		{
			StoryModeData.Singleton.LastWonLevel = StoryModeData.Singleton.LastPlayedLevel;
			StoryModeData.Singleton.LastUnblockedLevel++;
			StoryModeData.Singleton.Save();
			// Events use one-based level numbers, so a LastUnblockedLevel of 3 is logged as 4.
			Singletons.LogEvent("Levels", "Last Unblocked Level", (StoryModeData.Singleton.LastUnblockedLevel + 1).ToString(), 1L);
			Singletons.LogEvent("Levels", "Last Won Level", (StoryModeData.Singleton.LastWonLevel + 1).ToString(), 1L);
			if (StoryModeData.Singleton.LastLevel)
			{
				StoryModeData.Singleton.Save();
				return true;
			}
		}
		// Reached both on replays and on non-final advances, and logs LastUnblockedLevel + 1 under
		// the played-level label.
		Singletons.LogEvent("Levels", "Last Played Level", (StoryModeData.Singleton.LastUnblockedLevel + 1).ToString(), 1L);
		return false;
	}
}
