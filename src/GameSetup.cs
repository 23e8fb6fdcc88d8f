/*
 * Holds settings saved between sessions and static choices shared across scenes. Awake loads Data
 * from PlayerPrefs as JSON and applies graphics and frame-rate settings, Start pushes volumes to
 * the audio mixer, and OnDestroy writes Data back. The static Map and TerrainType are read by
 * FieldLoader and FootStepMgr.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;

[System.Serializable]
public class NetMatchInfo
{
    public string HomeTeam;
    public string VisitorTeam;
    public string Map;
    public Field.GAME_MODE gameMode;
    public TeamTactics.TACTICS HomeTactic;
    public TeamTactics.TACTICS VisitorTactic;
    public float GameTime = 1.0f;
    public bool PlayAtHome = true;
}

[System.Serializable]
public class GameMatchInfo
{
    public Field.GAME_MODE gameMode;
    public TeamDataJSON HomeTeam;
    public TeamDataJSON VisitorTeam;
    public TeamTactics.TACTICS HomeTactic;
    public TeamTactics.TACTICS VisitorTactic;
    public float GameTime = 1.0f;
    public bool PlayAtHome = true;
    public float ExtraValue = -1.0f;
}

[Serializable]
public class Data
{
    public GameMatchInfo MatchInfo;
    public StereoscopicVision.STEREOSCOPIC_TYPE glassesMode;
    public bool BatterySave;
    /// <summary>
    /// These defaults apply only when nothing is saved or when the saved JSON lacks the field.
    /// </summary>
    public int GameQuality = 2;
    public float Resolution = 0.5f;
    public int ShadersQuality = 1;
    public float StereoscopicDistance = 0.35f;
    public float MainVolume = 1.0f;
    public float MusicVolume = 1.0f;
    public float FXVolume = 1.0f;
    public bool advertismentActivate = true;
    public SystemLanguage language = SystemLanguage.Unknown;
}

public class GameSetup : MonoBehaviour
{
    public static GAME_MODE GameMode = GAME_MODE.NONE;
    public static string TrainingLevel;
    public static string Map;
    public static TERRAIN_TYPE TerrainType = TERRAIN_TYPE.ICE;
    public static LevelData.LEVEL_TYPE LevelType = LevelData.LEVEL_TYPE.MATCH; //Default value
    public Data data;
    public AudioMixerGroup MasterGroup;

    public enum GAME_MODE
    {
        NONE,
        STORY_MODE,
        SINGLE_MATCH,
        MULTIPLAYER_MATCH
    }

    public enum TERRAIN_TYPE
    {
        NONE,
        SAND,
        ICE,
        GRASS   
    }

    public void Awake()
    {
        if (PlayerPrefs.HasKey("GameSetup"))
        {
            // FromJson builds a new Data, replacing the inspector instance; fields missing from
            // the JSON keep their class defaults.
            data = JsonUtility.FromJson<Data>(PlayerPrefs.GetString("GameSetup"));
        }
        else
        {
            data.language = Application.systemLanguage;
        }
        // The int is cast straight to GraphicsTier, so the default 1 selects Tier2.
        Graphics.activeTier = (GraphicsTier)data.ShadersQuality;
        QualitySettings.SetQualityLevel(data.GameQuality, true);
        // Vsync is turned off so targetFrameRate takes effect: 30 with BatterySave, otherwise 60.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = data.BatterySave ? 30 : 60;
    }

    private void Start()
    {
        if (MasterGroup != null && data != null)
        {
            // These exposed mixer parameters receive the stored values directly, without
            // conversion.
            MasterGroup.audioMixer.SetFloat("MasterVolume", data.MainVolume);
            MasterGroup.audioMixer.SetFloat("MusicVolume", data.MusicVolume);
            MasterGroup.audioMixer.SetFloat("FXVolume", data.FXVolume);
        }
    }

    public void OnDestroy()
    {
        Save();
    }

    public void Save()
    {
        // Overwrites the saved JSON with the whole current Data.
        PlayerPrefs.SetString("GameSetup", JsonUtility.ToJson(data));
    }
}
