/*
 * Chooses and loads the active language and notifies listeners. Awake starts a coroutine that
 * waits until SetupFiles exposes the localization bundle, then calls Set. Set takes the language
 * from GameSetup, or the OS language when that is Unknown, unless Force is on. SetLanguage loads
 * the matching LanguageBase and raises OnLanguageChange, and GetLocalizatedKey serves lookups from
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Xml.Serialization;

[ExecuteInEditMode]
public class LocalizationMgr : MonoBehaviour
{
    public delegate void LocalizationCallback(LocalizationMgr mgr);
    public event LocalizationCallback OnLanguageChange;

    public static List<string> RegisteredLanguages = new List<string>
	{
		"English",
		"German",
		"Italian",
		"French"
	};

    public LanguageBase language = new LanguageBase();
    public bool Force = false;
    public TextAsset asset;
    public StringDictionary stringDictionary;
    public SystemLanguage systemLanguage;
    public SystemLanguage lastLanguage;
    public bool save;
    public bool load;
    public bool copy;
    public bool saveToExcel;
    public bool importFromExcel;

    public string GetPath()
    {
        return systemLanguage.ToString();
    }

    private void Awake()
    {
        StartCoroutine(WaitToLoadLanguagesBundle());
    }

    private IEnumerator WaitToLoadLanguagesBundle()
    {
        while (SetupFiles.LocalizationAssetBundle == null)
        {
            yield return null;
        }

        AssetBundle bundle = SetupFiles.LocalizationAssetBundle;
        Set();

        // Compares references, so a different bundle instance triggers one more Set, and then the
        // coroutine ends.
        while (SetupFiles.LocalizationAssetBundle == bundle)
        {
            yield return null;
        }
        Set();
    }

    private void Set ()
    {
        GameSetup gs = FindObjectOfType<GameSetup>();
        // With Force set, systemLanguage keeps the value it already holds, for example one set in
        // the Inspector.
        if (!Force && gs.data.language == SystemLanguage.Unknown)
        {
            systemLanguage = Application.systemLanguage;
            gs.data.language = systemLanguage;
        }
        else if(!Force)
        {
            systemLanguage = gs.data.language;
        }

        lastLanguage = systemLanguage;
        language.LanguageStr = systemLanguage.ToString();

        SetLanguage(systemLanguage);
    }

    public string GetLocalizatedKey(string key)
    {
        string localized = language.GetLocalizatedKey(key);
        // The stored text holds a literal backslash-n pair, which is turned into the platform
        // newline.
        if (localized.Contains(@"\n"))
        {//If localized contains a line delimiter   
            localized = localized.Replace(@"\n", System.Environment.NewLine);
        }
        return localized;
    }

    public void SetLanguage(SystemLanguage lang)
    {
        // Only these four languages load their own table; any other, for example Japanese, loads
        // the English table.
        if(lang == SystemLanguage.Spanish || lang == SystemLanguage.German
            || lang == SystemLanguage.Italian || lang == SystemLanguage.French)
        {
            systemLanguage = lang;
            language = LanguageBase.LoadLanguage(GetPath(), ref stringDictionary);
        }
        else
        {
            systemLanguage = SystemLanguage.English;
            language = LanguageBase.LoadLanguage(GetPath(), ref stringDictionary);
        }
        
        // systemLanguage ends as the requested lang even when the English table was loaded, so
        // GetPath then returns the requested name.
        systemLanguage = lang;
        if (OnLanguageChange != null)
        {
            OnLanguageChange(this);
        }
    }
}
