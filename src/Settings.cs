/*
 * Runs the out-of-game settings screen. On Awake and Start it reads the values stored in the
 * scene's GameSetup into the sliders, toggles and dropdown, and pushes the stored volumes into the
 * audio mixer. The public handlers then write each change back to setup.data. Every handler except
 * the volume setters and ActivateTurbo calls setup.Save at once, so those values wait for a later
 * Save such as the one in GoBack. GoBack applies the stored graphics tier, quality level and frame
 * rate before the main menu loads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class Settings : UIScreen
{
	public UnityEngine.Audio.AudioMixerGroup MasterGroup;
	
	public Slider MasterVolume;
	public Slider FXVolume;
	public Slider MusicVolume;

	public FalseStereoscopicVision vision;

	public Dropdown Language;
	public Dropdown GlasesMode;
	public Slider Quality;
	public Slider Resolution;
	public Slider ShaderQuality;
	public Text languageText;
	public Toggle BatterySave;

	public Slider Effect;


	public Toggle NoGlasses;
	public Toggle RedCyan;
	public Toggle CardBoard;

	public Slider Turbo;

	private GameSetup setup;
	/// <summary>
	/// Set only while UpdateLang restores the dropdown selection, so SetLanguage ignores that
	/// programmatic change.
	/// </summary>
	private bool updatingLang;

	public List<OnHighLighted> highlightedList = new List<OnHighLighted>();


	public void OnBatterySave() 
	{
		GameSetup setup = FindObjectOfType<GameSetup>();
		// The toggle state is copied into the stored flag. It affects the frame rate only when
		// GoBack later sets targetFrameRate to 30 or 60.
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
		// The slider value is truncated to int and cast to Unity's GraphicsTier, where Tier1 is 0.
		// A value of 2 selects Tier3, and 2 is what gets stored in ShadersQuality.
		Graphics.activeTier = (UnityEngine.Rendering.GraphicsTier) (int)Turbo.value; 

		GameSetup setup = FindObjectOfType<GameSetup>();
		setup.data.ShadersQuality = (int) Graphics.activeTier;

		MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.CHANGE_SHADER_VALUE);
    }

    public void SetMasterVolume(float volume)
	{
		
		if (setup == null) {
			setup = FindObjectOfType<GameSetup> ();
		}
		if (MasterGroup != null)
		{
			// The slider value is passed to the exposed mixer parameter unchanged, so the slider's
			// range must fit that parameter.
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
		base.Awake();		
		Turbo.value = (float)(int)Graphics.activeTier;
		setup = FindObjectOfType<GameSetup> ();
		// Each block pushes the stored volume into the mixer before it sets the slider, so the
		// level is right even if no slider handler runs.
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
		highlightedList = new List<OnHighLighted> (GetComponentsInChildren<OnHighLighted>());

		foreach (OnHighLighted button in highlightedList) {
			button.OnHighLightedEvt += HighLighted_OnHighLightedEvt;
		}

			
		RedCyan.interactable = true;
		CardBoard.interactable = true;
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		foreach (OnHighLighted button in highlightedList) {
			if (button != null) {
				button.OnHighLightedEvt -= HighLighted_OnHighLightedEvt;
			}
		}
	}

	private void HighLighted_OnHighLightedEvt (OnHighLighted mgr, GameObject button)
	{		
		int index = highlightedList.IndexOf (mgr);		
		var pointer = new UnityEngine.EventSystems.PointerEventData (UnityEngine.EventSystems.EventSystem.current);
		// Builds a fresh pointer event on the current EventSystem and runs IPointerClickHandler on
		// the highlighted object, so highlighting a child control acts like clicking it.
		UnityEngine.EventSystems.ExecuteEvents.Execute<UnityEngine.EventSystems.IPointerClickHandler>(button.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);		
    }

	protected override void Start()
	{
		base.Start();
		// Searches the parent's children including inactive ones, so the component is found even
		// when its object is disabled.
		vision = transform.parent.GetComponentInChildren<FalseStereoscopicVision>(true);
		
		setup = FindObjectOfType<GameSetup>();
		// Only eye_magic enables the component. NONE and red_cyan_glasses leave it disabled, the
		// same rule SetGlassesMode follows.
		if (setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
		{
			vision.enabled = true;
		}
		else
		{
			vision.enabled = false;
		}
		OnLoaded();

    }

    protected override void LocalizationBehaviour_OnLanguageChange(LocalizationMgr mgr)
    {
        base.LocalizationBehaviour_OnLanguageChange(mgr);
		UpdateLanguage();
    }
	void OnLoaded()
	{		
		UpdateLanguage();
		// Index order matches the list UpdateLang builds: Spanish 0, German 1, Italian 2, English
		// 3, and any other language 4. For example, French gives 4.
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
		 
		// Unity's Slider.value and Toggle.isOn setters raise onValueChanged when the value
		// changes, so these assignments can reach any handler bound to the controls.
		Effect.value = setup.data.StereoscopicDistance;
		Quality.value = setup.data.GameQuality;
		Resolution.value = setup.data.Resolution;
		BatterySave.isOn = setup.data.BatterySave;
		Turbo.value = setup.data.ShadersQuality;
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
                text.text = LocalizationMgr.GetLocalizatedKey("Language");
            }
        }

        int selected = Language.value;
        // ClearOptions resets the dropdown value to 0, so the index read before it is put back
        // after the same five names are added again.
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
		// The displayed name becomes a SystemLanguage name, and English passes through unchanged.
		// For example, index 1 gives Deutsch, then German, then SystemLanguage.German. Enum.Parse
		// throws if the text matches no enum name.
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
		SystemLanguage lang = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), lan);
		
		LocalizationMgr.SetLanguage(lang);
		setup.data.language = lang;
		setup.Save();

	
	}
	void UpdateGlassesMode()
	{

	}

	void UpdateEffect()
	{
		Effect.GetComponentInChildren<Text>().text = LocalizationMgr.GetLocalizatedKey("EFFECT");
	}

	void UpdateQuality()
	{
		Quality.GetComponentInChildren<Text>().text = LocalizationMgr.GetLocalizatedKey("QUALITY");
	}

	public void GoBack()
	{

		Graphics.activeTier = (UnityEngine.Rendering.GraphicsTier) setup.data.ShadersQuality; 
		QualitySettings.SetQualityLevel (setup.data.GameQuality, true);
		QualitySettings.vSyncCount = 0;
		// With vSyncCount at 0, targetFrameRate takes effect: battery save caps the game at 30
		// frames per second, otherwise 60.
		Application.targetFrameRate = setup.data.BatterySave ? 30 : 60;
		ScreenMgr.LoadScreen("MainMenu");

		setup.Save();
	}

	public void SetGlassesMode()
	{
		// The toggles are checked in order and the first one that is on wins. If none is on,
		// glassesMode keeps its value but is still saved.
		if (NoGlasses.isOn) {
			setup.data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.NONE;
			vision.enabled = false;
		} else if (RedCyan.isOn) {
			setup.data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.red_cyan_glasses;
			vision.enabled = false;
		} else if (CardBoard.isOn) {
			setup.data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
			vision.enabled = true;
		}
		
		setup.Save();
	}

	public void SetStereoscopicDistance(float value)
	{
		setup.data.StereoscopicDistance = value;
		setup.Save();
	}
	public void SetGameQuality(float value)
	{
	    
		// The slider float is truncated, so 2.9 is stored as quality level 2, which GoBack passes
		// to QualitySettings.SetQualityLevel.
		setup.data.GameQuality = (int)value;
        

        setup.Save();

	}
    public void SetGameResolution(float value)
    {

        setup.data.Resolution = value;
        setup.Save();
    }
	public void SetShaderQuality(float value)
	{
        
        setup.data.ShadersQuality = (int)value;
		setup.Save();
	}

	public void ActivateAdvertisment(bool yes)
	{
		
	}

}
