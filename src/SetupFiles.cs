/*
 * Loads the game's configuration and localization asset bundles at startup and turns them into the
 * shared data used by the game. For each bundle it asks the server for a version file, then
 * downloads the bundle or reads a copy from persistent storage, falling back to streaming assets.
 * From the config bundle it reads JSON text for players, teams, levels, the file list and the
 * shop. It caches these strings in PlayerPrefs so a failed load can reuse them, or use the
 * assigned TextAssets. After the localization bundle loads, it parses the static databases, fills
 * the AssetBundleLoaderMgr file list, reconciles the saved story team and notifies callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;


public class SetupFiles : MonoBehaviour {

    public delegate void Callback(SetupFiles setupFiles);
    public delegate void SetupFilesCallback();
    public bool restorelast;
    public bool UseDeveloperServer = false;
    public bool resetCache = false;
    public AssetBundleLoaderMgr mgr;
    /// <summary>
    /// Set by LoadAssets and called once loading succeeds.
    /// </summary>
    public SetupFilesCallback redirect;
    public bool local = false;
    public bool AllowDownloads = true;
    public string ServerAdress = string.Empty;
    public string LocalServerAdress = string.Empty;
    public string DeveloperServer = "http://192.168.1.106:8080";
    public string RelativePathToVersion="AssetBundles/version";
    public string RelativePathToConfigBundle= "AssetBundles/config";
    public string RelativePathToLocalizationBundle = "AssetBundles/localization";
    public UnityShop shop;
    public string PlayersFile = "Players";
    public string TeamsFile = "Teams";
    public string LevelsFile = "Levels";
    public string FilesFile = "Files";
    public string ShopFile = "Shop";
    /// <summary>
    /// Filled from the config bundle's escudos sub-assets. A sprite name already present makes
    /// Dictionary.Add throw.
    /// </summary>
    public Dictionary<string, Sprite> spritesDict = new Dictionary<string, Sprite>();
    public List<Sprite> spriteList = new List<Sprite>();
    public TextAsset playersF;
    public TextAsset teamsF;
    public TextAsset LevelsF;
    public TextAsset filesF;
    public TextAsset shopF;
    /// <summary>
    /// Static databases shared across the game. They stay null until the localization bundle loads.
    /// </summary>
    public static TeamsDataJSON TeamsDataBase = null;
    public static PlayerDataBase PlayersDataBase = null;
    public static Levels LevelsDataBase = null;
    public static AssetBundle LocalizationAssetBundle;

    public event Callback OnLoaded;
    /// <summary>
    /// Static flag that any failed version request or bundle download sets to true.
    /// </summary>
    public static bool FailConnectionWithServer;
    public ServerFailDownloadingWindow ServerFail;
    public string PlatformFolder = string.Empty;

    void Awake()
    {
        shop = GetComponentInChildren<UnityShop>();

        SelectFolder();

    }

    public void SelectFolder()
    {
        PlatformFolder = "/SoccerParadoxV2/Android/";

    }


    /// <summary>
    /// Entry point: store the callback, then run the loading coroutine with the local field
    /// choosing which server address to use.
    /// </summary>
    public void LoadAssets(SetupFilesCallback callback)
    {
        redirect = callback;
        StartCoroutine(LoadConfigAssetBundles(local));
    }

    public string GetServerURL(bool local)
    {
        string str = local ? LocalServerAdress : ServerAdress;
        if (UseDeveloperServer)
            str = DeveloperServer;

        return str;
    }

    /// <summary>
    /// Steps run in order: config bundle version check, config bundle load, localization version
    /// check, localization load, then parsing and callbacks. Each yield waits for one request.
    /// </summary>
    public IEnumerator LoadConfigAssetBundles(bool local=true)
    {

        PlayerPrefs.SetInt("IncompleteDownload", 1);
        SelectFolder();

        FailConnectionWithServer = false;

        Debug.Log("Path:" + Application.persistentDataPath);

        // Keeps the coroutine and its downloads running while the app is not focused.
        Application.runInBackground = true;
        Application.backgroundLoadingPriority = ThreadPriority.High;
 
        // Caching must be ready before CleanCache is called.
        while (!Caching.ready)
            yield return null;

        if(resetCache || PlayerPrefs.HasKey("ResetBundles"))
        {
            PlayerPrefs.DeleteKey("ResetBundles");
            Caching.CleanCache();
        }


        // The developer server overrides both addresses and forces local to false.
        string server = local ? LocalServerAdress : ServerAdress;

        if (UseDeveloperServer)
        {
            local = false;
            server = DeveloperServer;
        }

        string file = server + PlatformFolder + RelativePathToConfigBundle;
        CloudPHPServerMgr.ServerURL = server;
        string FilePlayerData = string.Empty;
        string FileTeamsData = string.Empty;
        string FileLevelsData = string.Empty;
        string FilesSetupData = string.Empty;
        // The same relative path is both the URL suffix and the PlayerPrefs key holding the stored
        // bundle version.
        string key = RelativePathToConfigBundle;

        // A quick 10-second request to the version URL. Any error sets FailConnectionWithServer,
        // so the full version download below is skipped.
        if (AllowDownloads)
        {
            UnityWebRequest ping = UnityWebRequest.Get(server + PlatformFolder + key + ".Version");
            ping.timeout = 10;
            yield return ping.Send();

            if (!string.IsNullOrEmpty(ping.error))
                FailConnectionWithServer = true;

        }
        float version = 0.0f;
        bool error = FailConnectionWithServer;
        WWW www;
        if (!FailConnectionWithServer && AllowDownloads)
        {
            www = new WWW(server + PlatformFolder + key + ".Version");
            yield return www;
            // Being offline also counts as an error, even when the request itself returned no
            // error text.
            error = !string.IsNullOrEmpty(www.error) || Application.internetReachability == NetworkReachability.NotReachable;

            if (!error)
            {
                FailConnectionWithServer = false;
                // Invariant culture makes text such as 1.5 parse the same on every device locale.
                // Text that is not a number makes float.Parse throw.
                version = float.Parse(www.text, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
                FailConnectionWithServer = true;

            www.Dispose();
        }
        bool hasKey = PlayerPrefs.HasKey(key);
        // GetFloat returns 0 when the key is missing.
        float LocalVersion = PlayerPrefs.GetFloat(key);
        string path = Application.persistentDataPath + "/Setup/ConfigBundle";
        bool exist = false;


        
        // When downloads are off or the version check failed, read the copy saved in persistent
        // storage, then the copy in streaming assets. Otherwise download the bundle from the
        // server.
        if (!AllowDownloads || error || (LocalVersion != 0 && hasKey && version <= LocalVersion && exist))
        {
            www = new WWW("file://" + path);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                string extrapath = Application.streamingAssetsPath + "/AssetBundles/config";
                www = new WWW(extrapath);
                yield return www;
            }

        }
        else
        {
            www = new WWW(file);
            yield return www;


        }


        // Five named TextAssets are read from the bundle. Their text is kept in PlayerPrefs for
        // the failure branch on later runs.
        if (string.IsNullOrEmpty(www.error))
        {
            AssetBundle assetBundle = null;

            assetBundle = www.assetBundle;
            FilePlayerData = assetBundle.LoadAsset<TextAsset>(PlayersFile).text;
            FileTeamsData = assetBundle.LoadAsset<TextAsset>(TeamsFile).text;
            FileLevelsData = assetBundle.LoadAsset<TextAsset>(LevelsFile).text;
            FilesSetupData = assetBundle.LoadAsset<TextAsset>(FilesFile).text;
            string shopData = assetBundle.LoadAsset<TextAsset>(ShopFile).text;

            PlayerPrefs.SetString("FilePlayerData", FilePlayerData);
            PlayerPrefs.SetString("FileTeamsData", FileTeamsData);
            PlayerPrefs.SetString("FileLevelsData", FileLevelsData);
            PlayerPrefs.SetString("FilesSetupData", FilesSetupData);
            PlayerPrefs.SetString("shopData", shopData);

            shop.MyShopInventary = JsonUtility.FromJson<Shop>(shopData);

            // Probes the shop with an APPLICATION_SETTING item named RecoverLivesTime. A match
            // supplies the minutes-per-life value.
            ShopItem item=shop.MyShopInventary.HasSomeOne(new ShopItem("RecoverLivesTime","APPLICATION_SETTING",0,string.Empty,string.Empty,0,false));
            if (item != null)
                LivesMgr.numMinutsperLive = item.Number;

            Sprite[] spritesArray = assetBundle.LoadAssetWithSubAssets<Sprite>("escudos");
            foreach (Sprite sprite in spritesArray)
            {
                spritesDict.Add(sprite.name, sprite);
                spriteList.Add(sprite);
            }

            // Unload(false) releases the bundle but keeps the sprites and text already loaded from
            // it.
            assetBundle.Unload(false);
            Destroy(assetBundle);

            string directory = Path.GetDirectoryName(path);

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            // Saves the bundle bytes to persistent storage for offline loads. This happens
            // whichever source the bundle came from.
            File.WriteAllBytes(path, www.bytes);

            // After a failed version check, version is still 0, so 0 is what gets stored here.
            if (AllowDownloads)
                PlayerPrefs.SetFloat(key, version);
        }
        else
        {
            // Each text falls back separately: the PlayerPrefs copy from an earlier successful
            // load first, then the TextAsset assigned on this component.
            FailConnectionWithServer = true;
            if (PlayerPrefs.HasKey("FilePlayerData"))
                FilePlayerData = PlayerPrefs.GetString("FilePlayerData");
            else
                FilePlayerData = playersF.text;

            if (PlayerPrefs.HasKey("FileTeamsData"))
                FileTeamsData = PlayerPrefs.GetString("FileTeamsData");
            else
                FileTeamsData = teamsF.text;

            if (PlayerPrefs.HasKey("FileLevelsData"))
                FileLevelsData = PlayerPrefs.GetString("FileLevelsData");
            else
                FileLevelsData = LevelsF.text;

            if (PlayerPrefs.HasKey("FilesSetupData"))
                FilesSetupData = PlayerPrefs.GetString("FilesSetupData");
            else
                FilesSetupData = filesF.text;

            string shopData = string.Empty;
            if (PlayerPrefs.HasKey("shopData"))
                shopData = PlayerPrefs.GetString("shopData");
            else
                shopData = shopF.text;

            shop.MyShopInventary = JsonUtility.FromJson<Shop>(shopData);
            ShopItem item = shop.MyShopInventary.HasSomeOne(new ShopItem("RecoverLivesTime", "APPLICATION_SETTING", 0, string.Empty, string.Empty, 0, false));
            if (item != null)
                LivesMgr.numMinutsperLive = item.Number;

        }
        www.Dispose();

        // Localization version check. It reuses the error flag from the config phase and makes no
        // request when that phase already failed.
        if (AllowDownloads)
        {
            file = server + PlatformFolder + RelativePathToLocalizationBundle;
            key = RelativePathToLocalizationBundle;
            version = 0.0f;
            www = null;
            error = FailConnectionWithServer;
            if (!FailConnectionWithServer)
            {
                www = new WWW(server + PlatformFolder + key + ".Version");
                yield return www;
                error = !string.IsNullOrEmpty(www.error) || Application.internetReachability == NetworkReachability.NotReachable;
            }
            if (!error)
            {
                version = float.Parse(www.text, System.Globalization.CultureInfo.InvariantCulture);
                FailConnectionWithServer = false;
            }
            else
                FailConnectionWithServer = true;

            hasKey = PlayerPrefs.HasKey(key);
            LocalVersion = PlayerPrefs.GetFloat(key);

            if(www != null)
                www.Dispose();
        }

        // The localization bundle is saved as Setup/localization under persistent storage.
        path = Application.persistentDataPath + "/Setup" + "/" + Path.GetFileNameWithoutExtension(RelativePathToLocalizationBundle);
        exist = false;

        // Unload(true) also destroys every asset loaded from the previous localization bundle. A
        // bundle that is still loaded would make loading the same bundle again fail.
        if (LocalizationAssetBundle != null)
        {
            LocalizationAssetBundle.Unload(true);
            Destroy(LocalizationAssetBundle);
        }

        if (!AllowDownloads || error || (LocalVersion != 0 && hasKey && version <= LocalVersion && exist))
        {
            www = new WWW("file://" + path);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                string extrapath = Application.streamingAssetsPath + "/AssetBundles/localization";
                www = new WWW(extrapath);
                yield return www;
            }
        }
        else
        {
            www = new WWW(file);
            yield return www;

            // Only a successful download is saved to disk and has its version recorded.
            if (!string.IsNullOrEmpty(www.error))
                FailConnectionWithServer = true;
            else
            {
                string directory = Path.GetDirectoryName(path);

                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                File.WriteAllBytes(path, www.bytes);

                if (AllowDownloads)
                    PlayerPrefs.SetFloat(key, version);
            }

        }

        // This branch needs the localization bundle to have loaded. The JSON texts from the config
        // step are parsed here into the static databases.
        if (string.IsNullOrEmpty(www.error))
        {
            LocalizationAssetBundle = www.assetBundle;

            PlayersDataBase = JsonUtility.FromJson<PlayerDataBase>(FilePlayerData);
            TeamsDataBase = JsonUtility.FromJson<TeamsDataJSON>(FileTeamsData);
            LevelsDataBase = JsonUtility.FromJson<Levels>(FileLevelsData);

            bool loadingfromresources = false;

            if (resetCache || PlayerPrefs.HasKey("ResetBundles"))
            {
                loadingfromresources = true;
            }
            // A saved story with no team, or a team with no players, is reset after
            // reconciliation.
            if (StoryModeData.Singleton.MyTeam == null || StoryModeData.Singleton.MyTeam.PlayerIDs.Count == 0)
                loadingfromresources = true;

            if (mgr != null)
            {

                // With downloads off or restorelast set, the loader's file list is rebuilt from
                // the Files JSON. Each version comes from PlayerPrefs under the path without its
                // extension, so Videos/intro.mp4 uses the key Videos/intro, with 0 when that key
                // is missing.
                if (!AllowDownloads || restorelast)
                {
                    mgr.files.Clear();


                    AssetBundleData data=JsonUtility.FromJson<AssetBundleData>(FilesSetupData);
                    foreach (string filePath in data.AssetBundleFiles)
                    {
                        VersionFile versionFile = new VersionFile();
                        versionFile.FilePath = filePath;
                        versionFile.type = VersionFile.TYPE.ASSETBUNDLES;
                        string extension = Path.GetExtension(versionFile.FilePath);
                        string versionKey = versionFile.FilePath;
                        if (!string.IsNullOrEmpty(extension))
                            versionKey = versionKey.Replace(extension, string.Empty);

                        if (PlayerPrefs.HasKey(versionKey))
                        {
                            versionFile.Version = PlayerPrefs.GetFloat(versionKey);
                        }
                        else
                            versionFile.Version = 0.0f;

                        mgr.files.Add(versionFile);
                    }

                    foreach (string filePath in data.LoadingVideos)
                    {
                        VersionFile versionFile = new VersionFile();
                        versionFile.FilePath = filePath;
                        versionFile.type = VersionFile.TYPE.VIDEO;
                        string extension = Path.GetExtension(versionFile.FilePath);
                        string versionKey = versionFile.FilePath;
                        if (!string.IsNullOrEmpty(extension))
                            versionKey = versionKey.Replace(extension, string.Empty);

                        if (PlayerPrefs.HasKey(versionKey))
                        {
                            versionFile.Version = PlayerPrefs.GetFloat(versionKey);
                        }
                        else
                            versionFile.Version = 0.0f;

                        mgr.files.Add(versionFile);
                    }
                }
                
                // The loader is enabled last, after its server path and file list are set.
                mgr.ServerPath = server;


                mgr.enabled = true;
            }
            // Needs PlayersDataBase and TeamsDataBase parsed just above.
            CopyNotOverrideableValues();

            if (loadingfromresources)
            {
                StoryModeData.Singleton.ResetStory();

            }

            // Callers are notified before the story data is saved.
            if (redirect != null)
                redirect();
            if (OnLoaded != null)
                OnLoaded(this);

            StoryModeData.Singleton.Save();

            // key now holds the localization path, so this records the localization bundle
            // version.
            if (AllowDownloads)
                PlayerPrefs.SetFloat(key, version);

            www.Dispose();

        }
        else
        {
            // Fallback when the localization load failed: the streaming assets copy is read
            // straight from disk. The databases are not parsed and no callbacks run in this
            // branch.
            path = Application.streamingAssetsPath + "/AssetBundles/localization";
            byte[] bundleBytes = File.ReadAllBytes(path);

            LocalizationAssetBundle = AssetBundle.LoadFromMemory(bundleBytes);
        }

    }

    /// <summary>
    /// Brings the saved story team in line with the current database: the shield comes from the
    /// first team, and each saved player takes the fixed fields of the database player with the
    /// same Id and FirstName. A player with no match is replaced by the default team's player at
    /// the same slot. Example: if slot 2 has no match and teams[0].PlayerIDs[2] is 7, data[7] is
    /// copied. That value is used as a list index, not looked up as an Id.
    /// </summary>
    public void CopyNotOverrideableValues()
    {
        if (StoryModeData.Singleton.MyTeam != null && TeamsDataBase.teams.Count > 0)
        {
            StoryModeData.Singleton.MyTeam.ShieldPath = TeamsDataBase.teams[0].ShieldPath;
        }

        for (int i = 0; i < StoryModeData.Singleton.myPlayers.data.Count; i++)
        {
            PlayerDataJSON player = StoryModeData.Singleton.myPlayers.data[i];

            PlayerDataJSON toCompare = null;

            for (int j = 0; j < PlayersDataBase.data.Count; j++)
            {

                PlayerDataJSON _player = PlayersDataBase.data[j];

                if (_player.Id == player.Id && _player.FirstName == player.FirstName)
                {
                    toCompare = _player;
                    break;
                }

            }


            if (toCompare != null)
            {
                Debug.Log("El jugador " + player.FirstName + " existe en la version actual,Rescatando valores intocables de la base de datos.");

                CopyParameters(ref player, toCompare);


                // The team's ID list is only updated for slots it actually has.
                if (i < StoryModeData.Singleton.MyTeam.PlayerIDs.Count)
                    StoryModeData.Singleton.MyTeam.PlayerIDs[i] = player.Id;


            }
            else
            {
                string basename = player.FirstName;
                int index = TeamsDataBase.teams[0].PlayerIDs[i];

                CopyParameters(ref player, PlayersDataBase.data[index]);

                Debug.Log("El jugador " + basename + " no existe en la version actual,cambiando datos por:" + PlayersDataBase.data[index].FirstName);

                if (i < StoryModeData.Singleton.MyTeam.PlayerIDs.Count)
                    StoryModeData.Singleton.MyTeam.PlayerIDs[i] = player.Id;

            }
        }
    
    }

    /// <summary>
    /// Overwrites identity, stats, sounds and prefab with the database values. Other fields of the
    /// saved player are left as they are.
    /// </summary>
    private void CopyParameters(ref PlayerDataJSON player, PlayerDataJSON ToCompare,bool full=false)
    {
        player.Id = ToCompare.Id;
        player.FirstName = ToCompare.FirstName;
        player.SecondName = ToCompare.SecondName;
        player.Nationality = ToCompare.Nationality;
        player.Phrase = ToCompare.Phrase;
        player.Level = ToCompare.Level;
        player.Category = ToCompare.Category;

        player.Control = ToCompare.Control;
        player.Fury = ToCompare.Fury;
        player.PassPrecision = ToCompare.PassPrecision;
        player.ShootPotency = ToCompare.ShootPotency;
        player.ShootPrecision = ToCompare.ShootPrecision;
        player.Velocity = ToCompare.Velocity;

        player.StopSound = ToCompare.StopSound;
        player.PlayerPrefab = ToCompare.PlayerPrefab;
        player.ItsMeSound = ToCompare.ItsMeSound;
    }

    public void OnQuit(string reason)
    {
        // Opens the ServerFail window with the SERVER_ERROR message key when that window is
        // assigned.
        if (ServerFail)
        {
            ServerFail.Init("SERVER_ERROR");
        }
        else
            ServerFail.Init("INTERNET_ERROR");
    }




}
