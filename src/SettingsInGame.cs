/*
 * Runs the pause-time settings screen. Start captures the time scale and the input buttons, sets
 * time to zero, pauses non-music audio and tells the scene to pause, while Awake disables the
 * other enabled GraphicRaycasters. The setters write changes to the shared GameSetup, and glasses
 * mode and stereoscopic distance are also applied at once to the StereoscopicVision in the scene.
 * BackToGame and BackToMenu undo the pause and apply the stored graphics settings. In a networked
 * match, the Go methods send a command through field.netField instead, and OnHidden restores the
 * captured buttons and raycasters.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;

public class SettingsInGame : UIScreen
{
	public UnityEngine.Audio.AudioMixerGroup MasterGroup;
	public SimpleStereoscopic vision2;
	public StereoscopicVision vision;
	public Slider MasterVolume;
	public Slider FXVolume;
	public Slider MusicVolume;

	public Dropdown Language;
	public Dropdown GlasesMode;
	public Slider Quality;
	public Slider Resolution;
	public Slider Effect;
	public Text languageText;
	/// <summary>
	/// Submit and cancel button names captured in Start and put back on the input module in
	/// SettingsInGame_OnHidden.
	/// </summary>
	protected string OnSubmit;
	protected string OnCancel;
	public Toggle BatterySave;

	public Toggle NoGlasses;
	public Toggle RedCyan;
	public Toggle CardBoard;

	public Slider Turbo;

	private BaseGame baseGame;
	private GameSetup setup;
	public GameObject BackToGameButton;
	/// <summary>
	/// Time scale in effect when the screen started; BackToGame restores it.
	/// </summary>
	private float lastTimeScale;
	private bool updatingLang;
	public List<AudioSource> audioList = new List<AudioSource>();
	public List<GraphicRaycaster> RayCasters = new List<GraphicRaycaster>();


	public void OnBatterySave() 
	{
		GameSetup setup = FindObjectOfType<GameSetup>();
		if (BatterySave.isOn)	{
			setup.data.BatterySave = true;
		}
		else{
			setup.data.BatterySave = false;
		}
		setup.Save();
	}

	public void ActivateTurbo() 
	{
		// The truncated slider value becomes the active GraphicsTier, so 1 gives Tier2, and that
		// tier number is stored as ShadersQuality.
		Graphics.activeTier = (UnityEngine.Rendering.GraphicsTier) (int)Turbo.value; 

		GameSetup setup = FindObjectOfType<GameSetup>();
		setup.data.ShadersQuality = (int) Graphics.activeTier;

		MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.CHANGE_SHADER_VALUE);
		// Turns off sorting override on a Canvas under the language dropdown, if one exists there.
		Canvas canvas = Language.GetComponentInChildren<Canvas> ();
		if (canvas != null) {
			canvas.overrideSorting = false;
		}
	}

	public void SetMasterVolume(float volume)
	{
		if (setup == null) {
			setup = FindObjectOfType<GameSetup> ();
		}
		if (MasterGroup != null)
		{
			MasterGroup.audioMixer.SetFloat ("MasterVolume", volume);
			setup.data.MainVolume = volume;
		}
	}

	public void SetFXVolume(float volume)
	{
		if (setup == null) {
			setup = FindObjectOfType<GameSetup> ();
		}
		if (MasterGroup != null)
		{
			MasterGroup.audioMixer.SetFloat ("FXVolume", volume);
			setup.data.FXVolume = volume;
		}
	}

	public void SetMusicVolume(float volume)
	{
		if (setup == null) {
			setup = FindObjectOfType<GameSetup> ();
		}
		if (MasterGroup != null)
		{
			MasterGroup.audioMixer.SetFloat ("MusicVolume", volume);
			setup.data.MusicVolume = volume;
		}
	}

	protected override void Awake()
	{
		base.Awake ();	

		baseGame = FindObjectOfType<BaseGame> ();
		setup = FindObjectOfType<GameSetup> ();
		Turbo.value = (float)(int)Graphics.activeTier;


        // Both handlers remove themselves when they run, so each reacts to only one show or hide.
        OnShown += new UIScreen.OnEventDelegate(SettingsInGame_OnShown);
		OnHidden += new UIScreen.OnEventDelegate(SettingsInGame_OnHidden);

		if (MasterVolume != null) {		
			float value = setup.data.MainVolume;	
			MasterGroup.audioMixer.SetFloat ("MasterVolume", value);
			MasterVolume.value = value;

		}
		if (FXVolume != null) {		
			float value = setup.data.FXVolume;	
			MasterGroup.audioMixer.SetFloat ("FXVolume", value);
			FXVolume.value = value;
		}
		if (MusicVolume != null) {		
			float value = setup.data.MusicVolume;	
			MasterGroup.audioMixer.SetFloat ("MusicVolume", value);
			MusicVolume.value = value;
		}
		// Disables every enabled raycaster except this screen's own and those whose direct parent
		// is named Singletons. Each one is recorded so OnHidden can enable it again.
		GraphicRaycaster[] graphicList = FindObjectsOfType<GraphicRaycaster> ();
		foreach(GraphicRaycaster graphic in graphicList)
		{
			if(graphic.transform.parent!=null && graphic.transform.parent.name == "Singletons")
			{
				continue;
			}
			if (graphic.enabled && graphic.gameObject != gameObject) {
				graphic.enabled = false;
				RayCasters.Add (graphic);
			}
		}
					
		RedCyan.interactable = true;
		CardBoard.interactable = true;
	}

	void SettingsInGame_OnHidden (UIScreen screen)
	{
		ScreenMgr.inputModule.submitButton = OnSubmit;
		ScreenMgr.inputModule.cancelButton = OnCancel;
		OnHidden -= new UIScreen.OnEventDelegate(SettingsInGame_OnHidden);
		foreach (GraphicRaycaster raycaster in RayCasters) {
			if (raycaster != null) {
				raycaster.enabled = true;
			}
		}


		baseGame.UIController.Show (true);
	}

	void SettingsInGame_OnShown (UIScreen screen)
	{
		// While the screen is shown, submit and cancel use the buttons mapped to the B_SHOOT and
		// B_PASS actions.
		ScreenMgr.inputModule.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
		ScreenMgr.inputModule.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];
		OnShown -= new UIScreen.OnEventDelegate(SettingsInGame_OnShown);

	}

	protected override void Start()
	{
		base.Start();
		OnSubmit = ScreenMgr.inputModule.submitButton;
		OnCancel = ScreenMgr.inputModule.cancelButton;
		SceneMail = FindObjectOfType<BaseScene>().GetComponent<MessageBox> ();
		// Pausing order: notify the scene, save the time scale before zeroing it, then collect
		// every AudioSource and pause them.
		SceneMail.SendSMS (new EnumSMS (transform, ENUMSMS_TYPE.PAUSE_GAME));
		lastTimeScale = Time.timeScale;
		Time.timeScale = 0;
		audioList = new List<AudioSource> (FindObjectsOfType<AudioSource> ());
		PauseAudio(true);
		OnLoaded();
		vision = FindObjectOfType<StereoscopicVision> ();
		vision2 = FindObjectOfType<SimpleStereoscopic> ();

	}

	private void PauseAudio(bool yes)
	{
		foreach (AudioSource audio in audioList)
		{
			// Destroyed sources and those tagged Music are skipped, so music is neither paused nor
			// resumed here.
			if(audio == null || audio.tag == "Music")
			{
				continue;
			}
			if (yes) {
				audio.Pause ();
			}else{
				audio.UnPause ();
			}
		}
	}

	protected override void LocalizationBehaviour_OnLanguageChange(LocalizationMgr mgr)
	{
		base.LocalizationBehaviour_OnLanguageChange(mgr);
		UpdateLanguage();
	}
	void OnLoaded()
	{		
		Field field = FindObjectOfType<Field>();
		if (field != null ) {
			if (field.netField != null) {
				// True when PauseServer differs from NetworkServer.active: the button is hidden
				// when PauseServer is true on a non-server, or false on the server.
				if ((field.netField.PauseServer && !NetworkServer.active) || (!field.netField.PauseServer && NetworkServer.active))
				{	
					BackToGameButton.SetActive(false);
				}
			}
		}

		UpdateLanguage();
		// Same index order as UpdateLang: Spanish 0, German 1, Italian 2, English 3, anything else
		// 4.
		Language.value = setup.data.language == SystemLanguage.Spanish ? 0 : setup.data.language == SystemLanguage.German ?1: setup.data.language == SystemLanguage.Italian? 2 : setup.data.language == SystemLanguage.English ?3:4;
		languageText.text = setup.data.language == SystemLanguage.Spanish ? "Español" : setup.data.language == SystemLanguage.German ?"Deutsch": setup.data.language == SystemLanguage.Italian? "Italiano" : setup.data.language == SystemLanguage.English ? "English":"Française";
		switch (setup.data.glassesMode) {
		case StereoscopicVision.STEREOSCOPIC_TYPE.NONE:
			NoGlasses.isOn = true;
			break;
		case StereoscopicVision.STEREOSCOPIC_TYPE.red_cyan_glasses:
			RedCyan.isOn = true;
			break;
		case StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic:
			CardBoard.isOn = true;
			break;


		}
		Quality.value = setup.data.GameQuality;
		Effect.value = setup.data.StereoscopicDistance;
		Resolution.value = setup.data.Resolution;
		Turbo.value = setup.data.ShadersQuality;
		BatterySave.isOn = setup.data.BatterySave;
	}

	void UpdateLanguage()
	{
		UpdateGlassesMode();
		UpdateQuality();
		UpdateEffect();
		UpdateLang();
	}

    void UpdateLang()
    {
        Text[] texts = Language.GetComponentsInChildren<Text>();
        foreach (Text text in texts)
        {
            if (text.name == "Language")
            {
                text.text = LocalizationMgr.GetLocalizatedKey("LANGUAJE");
            }
        }

        // ClearOptions resets the value, so the previous index is restored inside the updatingLang
        // guard, which keeps SetLanguage from acting on it.
        int selected = Language.value;
        Language.ClearOptions();

        List<string> languageNames = new List<string>();
        languageNames.Add("Español");
        languageNames.Add("Deutsch");
        languageNames.Add("Italiano");
        languageNames.Add("English");
        languageNames.Add("Française");

        Language.AddOptions(languageNames);
        updatingLang = true;
        Language.value = selected;
        updatingLang = false;
    }
    public void SetLanguage(int value)
	{
		if (updatingLang) {
			return;
		}
		// Option text is mapped to a SystemLanguage name, for example Italiano to Italian, and
		// English already matches. Enum.Parse throws on a name not in the enum.
		string lan = Language.options[value].text;
		if (lan == "Español") {
			lan = "Spanish";
		}
		else if (lan == "Deutsch") {
			lan = "German";
		}
		else if (lan == "Italiano") {
			lan = "Italian";
		}
		else if (lan == "Française") {
			lan = "French";
		}
		SystemLanguage selectedlang = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage),lan);
		LocalizationMgr.SetLanguage(selectedlang);
		setup.data.language = selectedlang;
		setup.Save();

	}

	void UpdateGlassesMode()
	{

	}
	public void SetGlassesMode()
	{
		// The vision components are looked up again on each call, so the instances currently in
		// the scene are used.
		vision = FindObjectOfType<StereoscopicVision> ();
		vision2 = FindObjectOfType<SimpleStereoscopic> ();
		if (NoGlasses.isOn) {
			setup.data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.NONE;
			vision.enabled = false;
		} else if (RedCyan.isOn) {
			setup.data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.red_cyan_glasses;
			// Here both red_cyan_glasses and eye_magic enable the component; only NONE disables
			// it.
			vision.enabled = true;
		} else if (CardBoard.isOn) {
			setup.data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
			vision.enabled = true;
		}

		if (vision2 != null) {
			vision2.SetMode (setup.data.glassesMode);
		}
		// The mode is passed as an int with true, whereas the int overload of SetGlassesMode
		// passes false.
		vision.SetMode ((int)setup.data.glassesMode,true);
		setup.Save();
	}
	void UpdateEffect()
	{
		Effect.GetComponentInChildren<Text>().text = LocalizationMgr.GetLocalizatedKey("EFFECT");
	}

	void UpdateQuality()
	{
		Quality.GetComponentInChildren<Text>().text = LocalizationMgr.GetLocalizatedKey("QUALITY");
	}	

	void CommonOutOfGame()
	{
	}

	public void GoBackToMenu()
	{
		Field field = FindObjectOfType<Field>();
		if (field != null && field.netField != null) {
			// In a networked match, leaving is requested through the netField command rather than
			// done here. Otherwise ads are shown and the menu is loaded locally.
			field.netField.CmdBackToMenu();
		}else {
			UnityAdsTest.ShowAds();
			BackToMenu();			
		}
	}

	public void BackToMenu()
	{
		// this == null uses Unity's destroyed-object check. SceneMail is null until Start has run,
		// so the method does nothing on a destroyed or unstarted screen.
		if (this == null || SceneMail == null) {
			return;
		}
		CommonOutOfGame();
		StereoscopicVision vision = FindObjectOfType<StereoscopicVision>();
		vision.UpdateSettings();		
		SceneMail.SendSMS(new EnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME));
		PauseAudio(false);
		Time.timeScale = lastTimeScale;
		BaseGame basegame = FindObjectOfType<BaseGame> ();
		// Removes the BaseGame component immediately, then clears the game mode before the main
		// menu loads.
		DestroyImmediate (basegame);
		GameSetup.GameMode = GameSetup.GAME_MODE.NONE;

		FindObjectOfType<LoadingScreen> ().Load ("MainMenu", false);

		Graphics.activeTier = (UnityEngine.Rendering.GraphicsTier) setup.data.ShadersQuality;
		QualitySettings.SetQualityLevel (setup.data.GameQuality, true);
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = setup.data.BatterySave ? 30 : 60;
		// Set last, this overrides the restored lastTimeScale, so the menu always starts at time
		// scale 1.
		Time.timeScale = 1;
		setup.Save();
	}
	public void GoBackToGame()
	{
		Field field = FindObjectOfType<Field>();
		if (field != null && field.netField != null) {
			// Networked games unpause through the command, passing whether this instance is the
			// server. Local games resume at once.
			field.netField.CmdUnPause(NetworkServer.active);
		} else {
			BackToGame ();
		}
	}
	public void BackToGame()
	{
		

		StereoscopicVision vision = FindObjectOfType<StereoscopicVision>();
		vision.UpdateSettings();
		SceneMail.SendSMS(new EnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME));
		PauseAudio(false);
		Time.timeScale = lastTimeScale;
        // Resuming reverses Start in order: notify the scene, unpause audio and restore the time
        // scale before hiding the screens.
        ScreenMgr.HideAll();
		Graphics.activeTier = (UnityEngine.Rendering.GraphicsTier) setup.data.ShadersQuality;
		QualitySettings.SetQualityLevel (setup.data.GameQuality, true);
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = setup.data.BatterySave ? 30 : 60;
		InputMgr inputM = FindObjectOfType<InputMgr> ();
		if (inputM) {
			inputM.SetupGamePads ();
		}
		setup.Save();
	}

	public void SetGlassesMode(int value)
	{
		StereoscopicVision vision = FindObjectOfType<StereoscopicVision>();
		// The int is cast straight to STEREOSCOPIC_TYPE, so it must be one of that enum's values;
		// SetMode receives false here.
		setup.data.glassesMode = (StereoscopicVision.STEREOSCOPIC_TYPE) value;
		vision.SetMode(value, false);
		InputMgr inputM = FindObjectOfType<InputMgr>();
		inputM.SetupGamePads();
		setup.Save();
	}

	public void SetStereoscopicDistance(float value)
	{
		StereoscopicVision vision = FindObjectOfType<StereoscopicVision>();
		setup.data.StereoscopicDistance = value;
		// The distance is stored and also applied to the vision at once as the 3D effect
		// intensity.
		vision.Set3dEffectIntensity(value);
		setup.Save();
	}
	public void SetGameQuality(float value)
	{
		// Truncated, so 1.6 is stored as level 1; the level is applied when the player resumes or
		// leaves.
		setup.data.GameQuality = (int)value;
		setup.Save();
	}
	public void SetGameResolution(float value)
	{
		StereoscopicVision vision = FindObjectOfType<StereoscopicVision>();
		setup.data.Resolution =  value;
		setup.Save();
	}
	public void SetShaderQuality(float value)
	{
		StereoscopicVision vision = FindObjectOfType<StereoscopicVision>();
		setup.data.ShadersQuality = (int)value;
		setup.Save();
	}

	public void ActivateAdvertisment(bool yes)
	{
	}

}
