/*
 * Drives the EditTeam screen, the strategy board, team buttons, player fatigue, the boot scene's
 * cheats and the story save, then reads the save back through StoryModeData.Singleton. Reloaded
 * clears the singleton, so each check after it reads the save from PlayerPrefs rather than the
 * object in memory. The screens are built inactive, given the fields their handlers read, then
 * activated and run for one frame, so their setup sees a full object. Boot.Run comes first in most
 * tests and gives each test its starting state.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Boot;

/// <summary>Edit team, tactic, player fatigue and cheats: the story save they write.</summary>
public class TeamTests
{
    static Button MenuButton(GameObject parent, string name)
    {
        // Each menu button gets a Text child, which the tests read for the player's name, and a
        // SoundButton.
        Button button = Child<Button>(parent, name);
        Child<Text>(button.gameObject, "Text");
        button.gameObject.AddComponent<SoundButton>();
        return button;
    }

    /// <summary>The story save as a later start reads it: the static cleared, read from PlayerPrefs.</summary>
    static StoryModeData Reloaded()
    {
        StoryModeData.Singleton = null;
        return StoryModeData.Singleton;
    }

    /// <summary>The EditTeam screen with the inspector fields its handlers read, its UI events wired as its scene wires them.</summary>
    static EditTeam OpenEditTeam()
    {
        new GameObject("Scene").AddComponent<BaseScene>();
        var go = new GameObject("EditTeam");
        // Kept inactive while the fields are set, so EditTeam's setup code never runs against
        // empty references.
        go.SetActive(false);
        go.AddComponent<Animator>();
        EditTeam edit = go.AddComponent<EditTeam>();
        for (int i = 0; i < 4; i++)
            edit.Players.Add(MenuButton(go, "Player" + i));
        edit.AttributesButton = MenuButton(go, "Attributes");
        edit.StrategyButton = MenuButton(go, "Strategy");
        edit.PaletteButton = MenuButton(go, "Palette");
        edit.PlayerAnimator = Child<Animator>(go, "PlayerView");
        edit.StrategyAnimator = Child<Animator>(go, "StrategyView");
        edit.PaletteAnimator = Child<Animator>(go, "PaletteView");
        edit.AttributesAnimator = Child<Animator>(go, "AttributesView");
        edit.CategoryAnimator = Child<Animator>(go, "Category");
        edit.FirstName = Child<Text>(go, "FirstName");
        edit.Nationality = Child<Text>(go, "Nationality");
        edit.Control = Child<SetStars>(go, "Control");
        edit.PassPrecision = Child<SetStars>(go, "PassPrecision");
        edit.ShootPrecision = Child<SetStars>(go, "ShootPrecision");
        edit.ShootForce = Child<SetStars>(go, "ShootForce");
        edit.Velocity = Child<SetStars>(go, "Velocity");
        edit.Fury = Child<SetStars>(go, "Fury");
        edit.Performance = Child<SetStars>(go, "Performance");
        edit.ModelTransform = Child<Transform>(go, "Model");
        edit.ScreenMgr = new GameObject("ScreenManager").AddComponent<ScreenManager>();

        edit.inputTeam = Child<InputField>(go, "TeamName");
        // Wired in code like the scene wires them, so typing a name or picking a dropdown item
        // calls the handlers.
        edit.inputTeam.onValueChanged.AddListener(edit.OnModifyTeamName);
        edit.EquipationElements = Child<Dropdown>(go, "Equipation");
        Child<Text>(edit.EquipationElements.gameObject, "Label");
        edit.EquipationElements.onValueChanged.AddListener(edit.OnEditionTypeChange);

        PalettePicker picker = Child<PalettePicker>(go, "Palette");
        picker.gameObject.AddComponent<Image>();
        picker.sprite = Icon();
        picker.MySelectedColor = Child<Image>(picker.gameObject, "Selected");
        picker.R = Child<Slider>(picker.gameObject, "R");
        picker.G = Child<Slider>(picker.gameObject, "G");
        picker.B = Child<Slider>(picker.gameObject, "B");
        edit.picker = picker;

        go.SetActive(true);
        // One frame lets EditTeam set itself up, which fills the four player buttons with the
        // saved roster.
        StandInLoop.RunFrames(1);
        return edit;
    }

    /// <summary>The strategy board of the EditTeam screen: four players, their attack and defence marks.</summary>
    static StrategyMgr OpenStrategy()
    {
        var go = new GameObject("Strategy");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        StrategyMgr strategy = go.AddComponent<StrategyMgr>();
        strategy.m_Canvas = Child<Canvas>(go, "Canvas");
        strategy.m_Canvas.worldCamera = Child<Camera>(go, "Camera");
        strategy.StrategyName = Child<Text>(go, "StrategyName");
        strategy.LinesParent = Child<Transform>(go, "Lines");
        strategy.lineMaterial = new Material((Shader)null);
        for (int i = 0; i < 4; i++)
        {
            strategy.Selection.Add(Child<Animator>(go, "Selection" + i));
            strategy.players.Add(Child<Animator>(go, "Player" + i).transform);
            strategy.playersA.Add(Child<Animator>(go, "PlayerA" + i).transform);
            strategy.playersD.Add(Child<Animator>(go, "PlayerD" + i).transform);
        }
        go.SetActive(true);
        StandInLoop.RunFrames(1);
        return strategy;
    }

    [Fact]
    public void EditTeamSavesTheRosterTheNameAndTheColoursPickedAndShowsThePlayersAttributes()
    {
        Boot.Run();
        EditTeam edit = OpenEditTeam();
        Assert.Equal(new[] { "Bruno", "Carlos", "Dario", "Shamek" }, edit.Players.ConvertAll(b => b.GetComponentInChildren<Text>().text));

        // The model preview is art the stand-in lacks, so the roster is changed from the strategy view, which shows none.
        edit.SetEditStrategyState();
        // Selects slot 3 (Shamek's) and moves it on to the next character that fits, which is
        // Elias.
        edit.OnClickButton(3);
        edit.OnNext();
        Assert.Equal("Elias", edit.Players[3].GetComponentInChildren<Text>().text);
        // The attributes view shows the new player only after frames have run; 70 frames are given
        // before the name is checked.
        StandInLoop.RunFrames(70);
        Assert.StartsWith("Elias", edit.FirstName.text);

        edit.inputTeam.text = "Night Owls";
        edit.SetPaletteState();
        edit.EquipationElements.value = 1;
        // Frames after the dropdown and slider changes let the palette apply each change before
        // the next one.
        StandInLoop.RunFrames(20);
        edit.picker.R.value = 1f;
        StandInLoop.RunFrames(20);
        // Leaving the screen is what writes the roster, the name and the colours to the save that
        // Reloaded reads.
        edit.GoBack();

        StoryModeData story = Reloaded();
        Assert.Equal("Night Owls", story.MyTeamName);
        Assert.Equal("Night Owls", story.MyTeam.TeamName);
        // The team keeps its slot IDs 0 to 3, while the player in slot 3 is now Elias.
        Assert.Equal(new List<int> { 0, 1, 2, 3 }, story.MyTeam.PlayerIDs);
        Assert.Equal(new[] { "Bruno", "Carlos", "Dario", "Elias" }, story.myPlayers.data.ConvertAll(p => p.FirstName));
        Assert.Equal(new Color32(255, 90, 200, 255), story.MyTeam.ShirtColor1);
        // The palette's sprite, set in the inspector, is shown by the picker's own image.
        Assert.Same(edit.picker.sprite, edit.picker.GetComponent<Image>().sprite);
    }

    [Fact]
    public void ATeamButtonShowsItsLockOnlyOnALockedTeam()
    {
        Boot.Run();
        TeamButton unlocked = new GameObject("Unlocked").AddComponent<TeamButton>();
        // In the save that Boot.Run starts from, teams[1] is unlocked and teams[2] is locked, as
        // the assertions expect.
        unlocked.ReferenceTeam = SetupFiles.TeamsDataBase.teams[1].TeamName;
        unlocked.blockImg = Child<Image>(unlocked.gameObject, "Lock");
        TeamButton locked = new GameObject("Locked").AddComponent<TeamButton>();
        locked.ReferenceTeam = SetupFiles.TeamsDataBase.teams[2].TeamName;
        locked.blockImg = Child<Image>(locked.gameObject, "Lock");
        // The lock is shown or hidden during the buttons' first frame.
        StandInLoop.RunFrames(1);

        Assert.False(unlocked.blockImg.gameObject.activeSelf);
        Assert.True(locked.blockImg.gameObject.activeSelf);
    }

    [Fact]
    public void ARosterSlotRefusesALockedAWrongPositionOrAnAlreadyChosenCharacter()
    {
        Boot.Run();
        EditTeam edit = OpenEditTeam();
        edit.SetEditStrategyState();

        // Defender slot 1: Bruno and the forwards are in the wrong position, the other defenders are locked, and
        // Dario, the one unlocked, holds slot 2: the search comes back round to Carlos.
        edit.OnClickButton(1);
        edit.OnNext();
        Assert.Equal("Carlos", edit.Players[1].GetComponentInChildren<Text>().text);

        // Forward slot 3, from Shamek on: the locked forwards Jano, Nils, Raul and Vito are passed over.
        StoryModeData.Singleton.MarkAsUnblockedPlayer(24);
        edit.OnClickButton(3);
        edit.OnNext();
        Assert.Equal("Zeno", edit.Players[3].GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void ATacticChosenOnTheStrategyBoardIsSaved()
    {
        Boot.Run();
        StrategyMgr strategy = OpenStrategy();
        // A fresh save starts with the control tactic selected.
        Assert.Equal(TeamTactics.TACTICS.T_CONTROL, StoryModeData.Singleton.SelectedTactic);

        // The board's index comes as a string; selecting 2 sets "selected" on that mark's animator
        // and clears it on the others.
        strategy.SetSelected("2");
        Assert.True(strategy.Selection[2].GetBool("selected"));
        Assert.False(strategy.Selection[0].GetBool("selected"));

        strategy.NextTactic();
        // Reading it back through Reloaded shows that NextTactic saves at once, with no separate
        // Save call.
        Assert.Equal(TeamTactics.TACTICS.T_DEFENSIVE, Reloaded().SelectedTactic);
        Assert.Equal(Object.FindObjectOfType<LocalizationMgr>().GetLocalizatedKey("T_DEFENSIVE"), strategy.StrategyName.text);
    }

    [Fact]
    public void TacticsWrapAroundAtBothEnds()
    {
        Boot.Run();
        StrategyMgr strategy = OpenStrategy();
        // Set on the singleton in memory, as the strategy board reads and changes the tactic
        // there.
        StoryModeData.Singleton.SelectedTactic = TeamTactics.TACTICS.T_DEFENSIVE;

        // From T_DEFENSIVE, NextTactic gives T_OFFENSIVE and PrevTactic goes back to T_DEFENSIVE.
        strategy.NextTactic();
        Assert.Equal(TeamTactics.TACTICS.T_OFFENSIVE, StoryModeData.Singleton.SelectedTactic);
        strategy.PrevTactic();
        Assert.Equal(TeamTactics.TACTICS.T_DEFENSIVE, StoryModeData.Singleton.SelectedTactic);
    }

    [Fact]
    public void PerformanceAfterAMatchIsSavedAndAPlayerWhoSatOutRecovers()
    {
        Boot.Run();
        StoryModeData story = StoryModeData.Singleton;
        // What the end of a match does for the players who took part (FinishGameState.SavePerformance).
        story.SavePlayerPerformance(0, 0.6f);
        story.SavePlayerPerformance(3, 0.3f);
        // The list holds the players who played; only players not in it get the 0.25 back, so
        // player 3 stays at 0.3, as the reload below shows.
        story.IncreaseNotPlayingPlayers(new List<int> { 0, 3 }, 0.25f);
        story.Save();
        Assert.Equal(0.3f, Reloaded().GetPlayerPerformance(3).Performance);
        // story still points to the object from before Reloaded, which still holds player 3 at 0.3
        // and so has a tired player.
        Assert.True(story.SomePlayerTired());

        // The next match: player 0 plays again, player 3 sits out and gets 0.25 back.
        story = StoryModeData.Singleton;
        story.SavePlayerPerformance(0, 0.5f);
        // Player 3 is left out of the list this time, so it goes from 0.3 to 0.3 + 0.25 = 0.55,
        // while player 0 stays at its new 0.5.
        story.IncreaseNotPlayingPlayers(new List<int> { 0 }, 0.25f);
        story.Save();

        story = Reloaded();
        Assert.Equal(0.5f, story.GetPlayerPerformance(0).Performance);
        // Compared to four decimal places, since 0.3 + 0.25 in float need not equal 0.55 exactly.
        Assert.Equal(0.55f, story.GetPlayerPerformance(3).Performance, 4);
        Assert.False(story.SomePlayerTired());
    }

    [Fact]
    public void CheatsSetInTheBootScenesInspectorAreAppliedToTheSave()
    {
        StandInLoop.Reset();
        StoryModeData.Singleton = null;
        // A new persistent data folder and a cleared singleton make the boot scene start from an
        // empty save.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Boot.NewDataFolder());
        LoadingAssetBundlesScene.Build();
        CheatsMgr cheats = Object.FindObjectOfType<CheatsMgr>();
        cheats.UnblockAllPlayers = true;
        cheats.UnblockAllTeams = true;
        // Cheats are set after the scene is built but before its frames run, when the loader
        // applies them.
        cheats.LastLevelUnblocked = 3;
        cheats.AdvanceToLasLevel = true;
        Animator loader = Object.FindObjectOfType<AssetBundleLoaderMgr>().loadingAnimator;
        // Runs at most 600 frames, stopping as soon as the loading animator reports "loaded".
        for (int i = 0; i < 600 && !loader.GetBool("loaded"); i++)
            StandInLoop.RunFrames(1);

        // UnityEngine.Object's == is true against null for a destroyed object, so this shows the
        // CheatsMgr was destroyed once its work was done.
        Assert.True(cheats == null);
        StoryModeData story = Reloaded();
        Assert.Equal(SetupFiles.PlayersDataBase.data.Count, story.UnblockedPlayers.Count);
        Assert.All(SetupFiles.TeamsDataBase.teams, t => Assert.True(story.IsTeamUnblocked(t.TeamName)));
        Assert.True(story.AllTeamsUnblocked(SetupFiles.TeamsDataBase.teams));
        Assert.Equal(3, story.LastUnblockedLevel);
        // With AdvanceToLasLevel set, the last played level also moves to the unlocked level 3.
        Assert.Equal(3, story.LastPlayedLevel);
    }

    [Fact]
    public void TheStorySaveIsCipherTextThatReadsBackThroughTheSingleton()
    {
        Boot.Run();
        StoryModeData.Singleton.MyTeamName = "Night Owls";
        StoryModeData.Singleton.LastUnblockedLevel = 4;
        StoryModeData.Singleton.Save();

        string stored = PlayerPrefs.GetString(StoryModeData.GetPlayerPrefKey());
        // The stored string must not hold the team name as plain text.
        Assert.DoesNotContain("Night Owls", stored);

        StoryModeData story = Reloaded();
        Assert.Equal("Night Owls", story.MyTeamName);
        Assert.Equal(4, story.LastUnblockedLevel);
        // Besides the fields set above, the reloaded save still has teams[1] unlocked.
        Assert.True(story.IsTeamUnblocked(SetupFiles.TeamsDataBase.teams[1].TeamName));
    }
}
