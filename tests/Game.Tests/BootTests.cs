/*
 * Checks that a first start on a fresh data folder fills the team, player, level and shop
 * databases, chooses English and writes the saves, and that a second start on the same folder,
 * reading those saves, also reaches "loaded".
 */
using Xunit;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
    [Fact]
    public void TheBootReadsTheBundlesWritesTheSavesAndBootsAgainOnThem()
    {
        string data = Boot.NewDataFolder();
        Assert.True(Boot.Run(data).GetBool("loaded"));

        Assert.NotEmpty(SetupFiles.TeamsDataBase.teams);
        Assert.NotEmpty(SetupFiles.PlayersDataBase.data);
        Assert.NotEmpty(SetupFiles.LevelsDataBase.levels);
        Assert.NotEmpty(Object.FindObjectOfType<UnityShop>().MyShopInventary.ShopItems);
        Assert.Equal("English", Object.FindObjectOfType<LocalizationMgr>().language.LanguageStr);
        Assert.True(PlayerPrefs.HasKey("FileTeamsData"));
        Assert.True(PlayerPrefs.HasKey(StoryModeData.GetPlayerPrefKey()));
        Assert.Equal(SetupFiles.TeamsDataBase.teams[0].TeamName, StoryModeData.Singleton.MyTeam.TeamName);
        Assert.Equal(0, PlayerPrefs.GetInt("IncompleteDownload"));

        Assert.True(Boot.Run(data).GetBool("loaded"));
        Assert.NotEmpty(SetupFiles.TeamsDataBase.teams);
    }
}
