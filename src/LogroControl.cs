/*
 * Shows the reward for the last story-mode level on the win screen. Start caches localization and
 * Facebook, then runs ShowLogro a second later. For a won level, ShowLogro posts a score when
 * logged in. If stars were just incremented and the level has more than 2, it plays a sound,
 * enables the animator and applies the level's reward from its JSON detail. It then clears the win
 * state and saves inventory and story data.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogroControl : MonoBehaviour
{
	public AudioSource source;
	public Animator Logro;
	public Text Text;

	public NewLevelWin mgr;

	private TeamsDataJSON TeamsData;
	private PlayerDataBase PlayersData;

	private LocalizationMgr localization;
	private FacebookAPI facebook;

	public void Start()
	{
		localization = FindObjectOfType<LocalizationMgr>();

		facebook = FindObjectOfType<FacebookAPI>();

		// Invoked by method name after 1 second, so renaming ShowLogro stops it from running.
		Invoke("ShowLogro",1);
	}

	private void OnDestroy()
	{
		// Clearing the flag on destroy as well means a later visit cannot grant this reward again
		// if the scene is left before ShowLogro runs.
		StoryModeData.Singleton.IncrementedStars = false;
	}


	private void OnReceiveCoinsReward(string rewardTypeStr, LevelData data)
	{
		RewardCoins coins =JsonUtility.FromJson<RewardCoins>(rewardTypeStr);
		// Only the in-memory inventory changes here; ShowLogro persists it with UserInventory.Save
		// after the switch.
		UserInventory.Singleton.InventoryData.VirtualMoney+= coins.amount;
		Text.text = localization.GetLocalizatedKey("Youhavewon") + " " + coins.amount+" "+localization.GetLocalizatedKey("coins")+".";

		Singletons.LogEvent("Achievement","Level:"+StoryModeData.Singleton.LastWonLevel.ToString(),"Coins:"+coins.amount,1);
	}

	private void OnReceivePlayersReward(string rewardTypeStr, LevelData data)
	{
		RewardPlayer player = JsonUtility.FromJson<RewardPlayer>(rewardTypeStr);
		Text.text = localization.GetLocalizatedKey("UnBlockPlayer") + SetupFiles.PlayersDataBase.data[player.id].FirstName;
		StoryModeData.Singleton.MarkAsUnblockedPlayer(player.id);

		Singletons.LogEvent("Achievement","Level:"+StoryModeData.Singleton.LastWonLevel.ToString(),"Unblock Player:"+SetupFiles.PlayersDataBase.data[player.id].FirstName,1);
	}

	private void OnReceivePowerUpReward(string rewardTypeStr, LevelData data)
	{
		RewardPowerUp powerUp = JsonUtility.FromJson<RewardPowerUp>(rewardTypeStr);
		Text.text = localization.GetLocalizatedKey("UnBlockPowerUp")+" "+localization.GetLocalizatedKey(powerUp.name);

		UserInventory.Singleton.InventoryData.shop.AddItem(new ShopItem(powerUp.name,"POWER_UP",0f,"No description",string.Empty,8,false));

		Singletons.LogEvent("Achievement","Level:"+StoryModeData.Singleton.LastWonLevel.ToString(),"Unblock PowerUp:"+localization.GetLocalizatedKey(powerUp.name),1);
	}

	private void OnReceiveTeamReward(string rewardTypeStr, LevelData data)
	{

		RewardTeam team = JsonUtility.FromJson<RewardTeam>(rewardTypeStr);

		int id = team.id;
		StoryModeData.Singleton.MarkAsUnblockedTeam(id);

		// Unlocking a team also unlocks every player in its list. TeamsData must already be set,
		// which ShowLogro does before dispatching.
		for(int k = 0; k < TeamsData.teams[id].PlayerIDs.Count; k++)
		{
			int playerId = TeamsData.teams[id].PlayerIDs[k];
			StoryModeData.Singleton.MarkAsUnblockedPlayer(playerId);
		}

		Text.text = localization.GetLocalizatedKey("UnBlockTeam")  + SetupFiles.TeamsDataBase.teams[team.id].TeamName;

		Singletons.LogEvent("Achievement","Level:"+StoryModeData.Singleton.LastWonLevel.ToString(),"Unblock Team:"+SetupFiles.TeamsDataBase.teams[team.id].TeamName,1);
	}

	private void OnReceiveLevelUp(string rewardTypeStr, LevelData data)
	{
		RewardLevelUp levelUp = JsonUtility.FromJson<RewardLevelUp>(rewardTypeStr);

		System.Collections.Generic.List<PlayerDataJSON> list = new System.Collections.Generic.List<PlayerDataJSON>(StoryModeData.Singleton.myPlayers.data.ToArray());

		PlayerDataJSON playerData = null;
		for(int k = 0; k < list.Count; k++)
		{
			if (list[k].FirstName == "Shamek")
			{
				playerData = list[k];
				break;
			}
		}

		bool levelUpValid = true;
		float ability = StoryModeData.Singleton.ShamekData.GetAbility(levelUp.ability);

		// The check uses the value before adding, so an ability of 0.9 with a step of 0.2 is
		// stored as 1.1. At 1 or more nothing changes, but the message is still shown and data
		// saved.
		levelUpValid = ability < 1f;

		if (levelUpValid)
		{
			StoryModeData.Singleton.ShamekData.SetAbility(levelUp.ability, ability + levelUp.value);
		}

		string pLevelUp = localization.GetLocalizatedKey("LevelUp");

		System.Collections.Generic.Dictionary<string,string> dict = new System.Collections.Generic.Dictionary<string,string>();
		dict.Add("[player]",SetupFiles.PlayersDataBase.data[StoryModeData.Singleton.ShamekData.PlayerIndex].FirstName);
		dict.Add("[skill]",localization.GetLocalizatedKey(levelUp.ability.ToString()));

		// The localized LevelUp text has its [player] and [skill] placeholders filled from the
		// dictionary.
		Text.text = localization.GetLocalizatedKey("LevelUp").ReplaceVarsWithDict(dict);

		StoryModeData.Singleton.Save();

		Singletons.LogEvent("Achievement","Level:"+StoryModeData.Singleton.LastWonLevel.ToString(),"Level Up:"+levelUp.ability.ToString()+" "+levelUp.value,1);
	}

	private void OnRewardNone()
	{
		Text.text = string.Empty;
	}

	void ShowLogro()
	{
		TeamsData = SetupFiles.TeamsDataBase;
		PlayersData = SetupFiles.PlayersDataBase;

		mgr.InitializeData();
		if (StoryModeData.Singleton.IWonTheLastLevel)
		{

			if (facebook!=null)
			{
				if (facebook.logged)
				{
					CloudPHPServerMgr.WriteScoreData(facebook,facebook.data.user,StoryModeData.Singleton.LastWonLevel+2,null,null,null);
				}
			}

			if (StoryModeData.Singleton.IncrementedStars)
			{
				// A reward is shown only when this visit incremented the stars and the last played
				// level has more than 2 of them.
				if (StoryModeData.Singleton.LevelStars[StoryModeData.Singleton.LastPlayedLevel] > 2)
				{
					if (source != null)
						source.Play();
					Logro.enabled = true;

					LevelData data = mgr.LevelsData.levels[StoryModeData.Singleton.LastPlayedLevel];
					switch (data.GetRewardType())
					{
						case LevelData.REWARD_TYPE.COINS:
						{
							OnReceiveCoinsReward(data.rewardDetailInfo, data);
						}
							break;
						case LevelData.REWARD_TYPE.PLAYER:
						{
							OnReceivePlayersReward(data.rewardDetailInfo, data);
						}
							break;
						case LevelData.REWARD_TYPE.POWER_UP:
						{
							OnReceivePowerUpReward(data.rewardDetailInfo, data);
						}
							break;
						case LevelData.REWARD_TYPE.TEAM:
						{
							OnReceiveTeamReward(data.rewardDetailInfo, data);
						}
							break;
						case LevelData.REWARD_TYPE.LEVEL_UP:
						{
							OnReceiveLevelUp(data.rewardDetailInfo, data);
						}
							break;
						case LevelData.REWARD_TYPE.NONE:
						{
							// A NONE reward and an unrecognised type both hide the achievement
							// animator without changing the text.
							Logro.enabled = false;
						}
							break;
						default:
						{
							Logro.enabled = false;
						}
							break;
					}
				}
			}

			StoryModeData.Singleton.IWonTheLastLevel = false;
			// The last played level is reset to the last unlocked level before both stores are
			// saved.
			StoryModeData.Singleton.LastPlayedLevel =  StoryModeData.Singleton.LastUnblockedLevel;
			UserInventory.Singleton.Save();
			StoryModeData.Singleton.Save();
		}

		// This is cleared whether or not the level was won, so the reward path runs at most once
		// per star increment.
		StoryModeData.Singleton.IncrementedStars = false;
	}

	private void Facebook_OnRefreshData(FacebookAPI.QUERY_TYPE type, FacebookAPI api, FacebookGameData data)
	{
		if (type == FacebookAPI.QUERY_TYPE.PERMISSION_RETRIEVE)
		{

		}
	}
}
