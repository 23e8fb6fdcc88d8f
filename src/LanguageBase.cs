/*
 * Holds one language's key-to-text table as an object JsonUtility can serialize. It offers lookup
 * and insert-or-replace of keys, saving as a JSON file, and loading JSON from a TextAsset in the
 * localization asset bundle, copying the loaded pairs into a dictionary the caller passes in.
 */
using System.IO;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Xml.Serialization;

[Serializable]
public class LanguageBase
{
    public string LanguageStr = string.Empty;
    public DictStringJson Keys = new DictStringJson();

    public LanguageBase()
    {
    }

    public void Clear()
    {
        Keys.Clear();
    }

    public string GetLocalizatedKey(string id)
    {
        if (Keys.ContainsKey(id))
        {
            return Keys[id];
        }
        // A missing id returns this fixed text rather than throwing, so callers always get
        // something they can display.
        return "Not exist in Localization";
    }

    public void AddKey(string key, string localizatedString)
    {
        if (!Keys.ContainsKey(key))
        {
            Keys.Add(key, localizatedString);
        }
        else
        {
            Keys[key] = localizatedString;
        }
    }

    public static void SaveToFile(string path, LanguageBase lang)
    {
        string dirPath = Path.GetDirectoryName(path);
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }

        string json = JsonUtility.ToJson(lang);
        File.WriteAllText(path, json);
    }

    public static LanguageBase LoadLanguage(string path, ref StringDictionary update)
    {
        TextAsset loadedAsset = null;
        // path is used as an asset name inside the bundle; LocalizationMgr passes a language name
        // such as "German".
        loadedAsset = SetupFiles.LocalizationAssetBundle.LoadAsset<TextAsset>(path);

        LanguageBase lang = JsonUtility.FromJson<LanguageBase>(loadedAsset.text);
        // update is emptied first, so after the call it holds exactly the loaded pairs.
        update.Clear();
        foreach (string key in lang.Keys.Keys)
        {
            update.Add(key, lang.Keys[key]);
        }
        
        return lang;
    }
}
