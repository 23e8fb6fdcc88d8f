/*
 * Drives the menu scene's settings, language, control-remap and main-menu components after a real
 * boot. Each screen is built by hand with the child objects its prefab would give. The tests then
 * check what the screen shows, what it writes to PlayerPrefs and what a later Boot.Run on the same
 * data folder reads back. Most tests boot first so that LocalizationMgr, GameSetup and the event
 * system exist, and the helpers here expect that order. Console output is captured where the code
 * reports through it, as the main menu does with its screen request.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 2 (language), 3 (settings), 4 (main menu routing) and 17 (control remap).</summary>
public class MenuAndSettingsTests
{
    // The menu scene's BaseScene, as the scene holds it.
    static BaseScene MenuScene()
    {
        return new GameObject("Scene").AddComponent<BaseScene>();
    }

    /// <summary>
    /// Adds a child of the given name that carries T. With label set, a Text child of the same name
    /// goes under it, where GetComponentInChildren finds it, as the quality label check does.
    /// </summary>
    static T Control<T>(GameObject parent, string name, bool label = false) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        if (label)
            Control<Text>(go, name);
        return go.AddComponent<T>();
    }

    static Slider Slider(GameObject parent, string name, float max, bool label = false)
    {
        Slider slider = Control<Slider>(parent, name, label);
        slider.maxValue = max;
        // Ranges above 1 are steps, so Quality (0..5) and Turbo (0..2) snap to integers, while the
        // 0..1 sliders stay continuous.
        slider.wholeNumbers = max > 1f;
        return slider;
    }

    /// <summary>The settings screen with the inspector fields its prefab fills, shown in the menu scene.</summary>
    static Settings SettingsScreen()
    {
        // A Boot.Run must come first, because MasterGroup is taken from the booted GameSetup,
        // which FindObjectOfType would not find otherwise.
        MenuScene();
        var canvas = new GameObject("Canvas");
        var vision = new GameObject("FalseStereoscopicVision");
        vision.SetActive(false);
        vision.transform.SetParent(canvas.transform);
        vision.AddComponent<FalseStereoscopicVision>();

        var go = new GameObject("Settings");
        // Kept inactive until every inspector field below is assigned, so the component's start-up
        // code sees them filled when it is activated.
        go.SetActive(false);
        go.transform.SetParent(canvas.transform);
        go.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        var settings = go.AddComponent<Settings>();
        settings.MasterGroup = Object.FindObjectOfType<GameSetup>().MasterGroup;
        settings.MasterVolume = Slider(go, "MasterVolume", 1f);
        settings.FXVolume = Slider(go, "FXVolume", 1f);
        settings.MusicVolume = Slider(go, "MusicVolume", 1f);
        settings.Language = Control<Dropdown>(go, "Language", true);
        settings.Quality = Slider(go, "Quality", 5f, true);
        settings.Resolution = Slider(go, "Resolution", 1f);
        settings.Effect = Slider(go, "Effect", 1f, true);
        settings.Turbo = Slider(go, "Turbo", 2f);
        settings.languageText = Control<Text>(go, "LanguageText");
        settings.BatterySave = Control<Toggle>(go, "BatterySave");
        settings.NoGlasses = Control<Toggle>(go, "NoGlasses");
        settings.RedCyan = Control<Toggle>(go, "RedCyan");
        settings.CardBoard = Control<Toggle>(go, "CardBoard");
        var screens = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        screens.LoadOnStart = false;
        settings.ScreenMgr = screens;
        go.SetActive(true);
        // One frame lets the settings component run its start-up code before the test reads its
        // controls.
        StandInLoop.RunFrames(1);
        return settings;
    }

    // The event system's input module (the boot's, kept with the Singletons).
    static StandaloneInputModule Module()
    {
        return Object.FindObjectOfType<EventSystemInit>().system.GetComponent<StandaloneInputModule>();
    }

    // On the controls screen the player presses an action's label, then a pad button.
    static void Remap(MyInputScript controls, MyInputScript.ACTION action, System.Action<Transform> onPress, string button)
    {
        // The action's label is pressed, then the pad axis is held at 1 for 30 frames so the
        // controls script can detect the button. The axis is released afterwards so it does not
        // carry into the next remap.
        onPress(controls.texts[(int)action].transform);
        Input.SetAxis(button, 1f);
        StandInLoop.RunFrames(30);
        Input.SetAxis(button, 0f);
    }

    static Data SavedSetup()
    {
        // Reads the JSON that GameSetup saved under "GameSetup", so the checks show what was saved
        // and not only what is in memory.
        return JsonUtility.FromJson<Data>(PlayerPrefs.GetString("GameSetup"));
    }

    [Fact]
    public void ChoosingALanguageShowsItsTextsAndIsKeptForTheNextStart()
    {
        string data = Boot.NewDataFolder();
        Boot.Run(data);
        Settings settings = SettingsScreen();
        Text quality = settings.Quality.GetComponentInChildren<Text>();
        // The label starts in English because Boot.Run fixes the UI culture to English.
        Assert.Equal("Quality", quality.text);

        // In the dropdown's order, option 0 is Spanish. The label text must switch at once, and
        // the setup's language must be saved.
        settings.SetLanguage(0);

        var mgr = Object.FindObjectOfType<LocalizationMgr>();
        Assert.Equal("Spanish", mgr.language.LanguageStr);
        Assert.Equal("Calidad", quality.text);
        Assert.Equal(SystemLanguage.Spanish, SavedSetup().language);

        // A second boot on the same folder must take the saved language instead of the device's
        // English.
        Boot.Run(data);
        mgr = Object.FindObjectOfType<LocalizationMgr>();
        Assert.Equal("Spanish", mgr.language.LanguageStr);
        Assert.Equal("Idioma", mgr.GetLocalizatedKey("Language"));
    }

    [Fact]
    public void TheLanguageDropdownStillShowsTheChosenLanguageAfterItsOptionsAreRebuilt()
    {
        Boot.Run(Boot.NewDataFolder());
        Settings settings = SettingsScreen();
        // The prefab hands the dropdown's changes to SetLanguage.
        settings.Language.onValueChanged.AddListener(settings.SetLanguage);

        // Setting value fires onValueChanged, which calls SetLanguage(1), German. The dropdown
        // must still show 1 after its options are rebuilt.
        settings.Language.value = 1;

        Assert.Equal("German", Object.FindObjectOfType<LocalizationMgr>().language.LanguageStr);
        Assert.Equal(1, settings.Language.value);
    }

    [Fact]
    public void AMissingKeyGivesTheNotExistTextAndAnUnloadedLanguageGivesEnglish()
    {
        Boot.Run();
        var mgr = Object.FindObjectOfType<LocalizationMgr>();
        mgr.SetLanguage(SystemLanguage.German);
        Assert.Equal("Sprache", mgr.GetLocalizatedKey("Language"));
        // A key missing from the loaded table gives this fixed text.
        Assert.Equal("Not exist in Localization", mgr.GetLocalizatedKey("NoSuchKey"));

        // Unknown has no loaded table, so English texts are used while Unknown is still recorded
        // as the system language.
        mgr.SetLanguage(SystemLanguage.Unknown);
        Assert.Equal("English", mgr.language.LanguageStr);
        Assert.Equal("Language", mgr.GetLocalizatedKey("Language"));
        Assert.Equal(SystemLanguage.Unknown, mgr.systemLanguage);
    }

    [Fact]
    public void SettingsAreAppliedOnLeavingSavedAndReadBackAfterARestart()
    {
        string data = Boot.NewDataFolder();
        Boot.Run(data);
        Settings settings = SettingsScreen();
        var mixer = settings.MasterGroup.audioMixer;

        settings.SetMasterVolume(0.25f);
        settings.SetMusicVolume(0.5f);
        settings.SetGameQuality(4f);
        settings.BatterySave.isOn = true;
        settings.OnBatterySave();
        // The setters and the toggle only change the settings. GoBack applies and saves them, so
        // every check comes after it.
        settings.GoBack();

        float volume;
        // AudioMixer.GetFloat returns false when the mixer has no exposed parameter of that name,
        // so this also checks that the parameter exists.
        Assert.True(mixer.GetFloat("MasterVolume", out volume));
        Assert.Equal(0.25f, volume);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        // Battery save is expected to cap the frame rate at 30.
        Assert.Equal(30, Application.targetFrameRate);
        Data saved = SavedSetup();
        Assert.Equal(0.25f, saved.MainVolume);
        Assert.Equal(0.5f, saved.MusicVolume);
        Assert.Equal(4, saved.GameQuality);
        Assert.True(saved.BatterySave);

        // After a restart, GameSetup must read the saved quality, frame cap and music volume and
        // push them back into QualitySettings, Application and the mixer.
        Boot.Run(data);
        var setup = Object.FindObjectOfType<GameSetup>();
        Assert.Equal(4, setup.data.GameQuality);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(setup.MasterGroup.audioMixer.GetFloat("MusicVolume", out volume));
        Assert.Equal(0.5f, volume);
    }

    [Fact]
    public void ARemappedButtonIsSavedAppliedToTheModuleAndReadAtTheNextStart()
    {
        string data = Boot.NewDataFolder();
        // Builds the controls screen with eight action labels indexed by ACTION. One frame lets it
        // fill them from the current mapping.
        MyInputScript Controls()
        {
            var script = new GameObject("Controls").AddComponent<MyInputScript>();
            for (int i = 0; i < 8; i++)
                script.texts.Add(Control<Text>(script.gameObject, "Action" + i));
            StandInLoop.RunFrames(1);
            return script;
        }
        Boot.Run(data);
        var controls = Controls();
        // Shoot's default binding is Fire1, shown on its label.
        Assert.Equal("Fire1", controls.texts[(int)MyInputScript.ACTION.B_SHOOT].text);

        Remap(controls, MyInputScript.ACTION.B_SHOOT, controls.OnPressShoot, "GamePadButton 5");

        // The shoot binding drives the input module's submit button, and the mapping is saved
        // under "InputMapping".
        Assert.Equal("GamePadButton 5", Module().submitButton);
        Assert.Contains("GamePadButton 5", PlayerPrefs.GetString("InputMapping"));

        // The button already bound to shoot moves to pass: shoot takes pass's old button.
        Remap(controls, MyInputScript.ACTION.B_PASS, controls.OnPressPass, "GamePadButton 5");

        // After the swap, shoot has Fire2, which was pass's button, and pass, which drives cancel,
        // has GamePadButton 5.
        Assert.Equal("Fire2", Module().submitButton);
        Assert.Equal("GamePadButton 5", Module().cancelButton);
        Assert.Equal("Fire2", controls.texts[(int)MyInputScript.ACTION.B_SHOOT].text);
        Assert.Equal("GamePadButton 5", controls.texts[(int)MyInputScript.ACTION.B_PASS].text);

        // A restart must apply the saved mapping to the new boot's input module.
        Boot.Run(data);
        Assert.Equal("Fire2", Module().submitButton);
        Assert.Equal("GamePadButton 5", Module().cancelButton);

        // ResetToDefault on a fresh controls screen puts Fire1 and Fire2 back on submit and
        // cancel.
        Controls().ResetToDefault();
        Assert.Equal("Fire1", Module().submitButton);
        Assert.Equal("Fire2", Module().cancelButton);
    }

    [Fact]
    public void TheMainMenuSetsTheGameModeAndAsksForTheScreenOrScene()
    {
        Boot.Run();
        // The LoadingScreen comes from the boot; the story-mode press is later checked against it.
        var loading = Object.FindObjectOfType<LoadingScreen>();
        MenuScene();
        var fade = new GameObject("Fade");
        fade.SetActive(false);
        fade.AddComponent<FadeMgr>().renderer = fade.AddComponent<MeshRenderer>();
        fade.SetActive(true);
        var screens = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        // Each screen name maps to its resource path under Screens/.
        foreach (string screen in new[] { "MainMenu", "QuickMatch", "Settings" })
            screens.Screens.Add(screen, "Screens/" + screen);
        var go = new GameObject("MainMenu");
        go.SetActive(false);
        go.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        var menu = go.AddComponent<MainMenu>();
        menu.StartOption = Control<Button>(go, "StoryMode").gameObject;
        menu.ScreenMgr = screens;
        go.SetActive(true);
        // Two frames let the menu start and raise its Show flag.
        StandInLoop.RunFrames(2);
        Assert.True(menu.animator.GetBool("Show"));

        var log = new StringWriter();
        TextWriter console = System.Console.Out;
        // The console is swapped for a writer so that the "Screen:QuickMatch" line the press
        // writes can be checked. The finally restores the console even if the press throws.
        System.Console.SetOut(log);
        try
        {
            menu.OnPressQuickMatch();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Equal(GameSetup.GAME_MODE.SINGLE_MATCH, GameSetup.GameMode);
        Assert.Contains("Screen:QuickMatch", log.ToString());
        Assert.False(menu.animator.GetBool("Show"));

        // Story mode goes through the loading screen instead: it records the Map scene and sets
        // the loader's Enter flag.
        menu.OnPressStoryMode();
        Assert.Equal(GameSetup.GAME_MODE.STORY_MODE, GameSetup.GameMode);
        Assert.Equal("Map", loading.sceneName);
        Assert.True(loading.anim.GetBool("Enter"));
    }
}
