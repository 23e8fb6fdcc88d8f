/*
 * Runs a startup update check. Start loads the local localization bundle, animates a loading label
 * through Dots, and asks checkForUpdates whether the server's lastUpdate date is newer than the
 * one saved in PlayerPrefs. If so, or if a previous download was left incomplete, it gathers the
 * config, localization and bundle-listed file URLs. AnalizeFile then compares each server .Version
 * number with the saved one, and HEAD requests add up the download sizes. The resulting
 * fileVersions list goes either to NewUpdates for the user or straight to SetupFiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System;
using UnityEngine.Networking;
[Serializable]
public class VersionFile
{
	public enum TYPE{
		SETUP,VIDEO,ASSETBUNDLES
	}
	public TYPE type;
	public float Version;
	public string FilePath=string.Empty;
}
public class CheckingUpdates : MonoBehaviour {
    public Text LoadingText;
    string sms=string.Empty;
    /// <summary>
    /// Start polls this flag. Only the branches that skip the prompt clear it in this class, so
    /// once askToUser is shown it stays set until changed through the public field.
    /// </summary>
    public bool wait=true;
    public bool allowUpdates=true;
    public AskToUserForUpdates askToUser;
    float timer=1;
	string add=string.Empty;
    public Singletons singletons;
    public NewUpdates newUpdates;
    public SetupFiles setup;
    public List<string> files=new List<string>();
	List<string> ConfigFiles=new List<string>();
    public string Server;
    public List<VersionFile> fileVersions=new List<VersionFile>();
    /// <summary>
    /// Coroutines cannot return values, so AnalizeFile, fileIsNewerOrNotExist and GetFileSize pass
    /// results back through totalSize, isNewFile and tempSize.
    /// </summary>
    int totalSize;
    bool isNewFile;
    LocalizationMgr mgr;
    public bool cleanplayerprefs;
    bool checkUpdates;
    public string ServerDate;

    private void PreparePath()
    {
		if (setup!=null) 
		{
			setup.SelectFolder ();
			string SelectedPath = setup.PlatformFolder;
			// Assumes a non-empty PlatformFolder. A leading slash is dropped before the folder is
			// appended to the server URL.
			if (SelectedPath [0] == '/') {
				SelectedPath=SelectedPath.Remove (0, 1);
			}

			string full = setup.GetServerURL (setup.local)+SelectedPath;
			Server = full;
		}
    }

	public void SaveSystemDate()
	{
		// Persists the server date only when an update was detected, so the next checkForUpdates
		// compares against it.
		if (checkUpdates && !string.IsNullOrEmpty (ServerDate)) {
			PlayerPrefs.SetString ("lastUpdate", ServerDate);
			Debug.Log ("Saved Update:" + ServerDate);
		} else {
			Debug.Log ("Not Saved Update:" + ServerDate);
		}
	}


	private IEnumerator checkForUpdates()
    {
		// checkUpdates stays false when offline, on a request error or on an empty reply. It turns
		// true when no date is saved or the saved date is earlier than the server's.
		checkUpdates = false;
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			WWW www;
			www = new WWW (Server + "/AssetBundles/lastUpdate");
			yield return www;
			if (string.IsNullOrEmpty (www.error)) {
				ServerDate = www.text;
				if(!string.IsNullOrEmpty(ServerDate)){
					DateTime serverdate = DateTime.Parse (ServerDate);
					if (PlayerPrefs.HasKey ("lastUpdate")) {
						DateTime lastDate = DateTime.Parse (PlayerPrefs.GetString ("lastUpdate"));
						if (lastDate < serverdate) {
							Debug.Log ("Older Version");
							checkUpdates = true;
						} else {
							Debug.Log ("Updated");
							checkUpdates = false;
						}
					} else {
						Debug.Log ("No Versions");
						checkUpdates = true;
					}
				}else{
					Debug.Log ("Server file error.Empty String.");
				}
			}
			else
			{
				Debug.Log ("Server file error.No File.");
			}

			Debug.Log ("Checking Updates:" + checkUpdates);
			www.Dispose ();
		}


	}

 
    IEnumerator Start()
    {
		SystemWindow.CurrentWindowNumberInUse = 0;

        Debug.Log(Application.persistentDataPath);
        if (cleanplayerprefs) PlayerPrefs.DeleteAll();

        if (setup == null) setup = FindObjectOfType<SetupFiles>();

        PreparePath();

        allowUpdates = true;
        mgr = FindObjectOfType<LocalizationMgr>();

        WWW localization = new WWW (Application.streamingAssetsPath + "/AssetBundles/localization");

        yield return localization;

		SetupFiles.LocalizationAssetBundle =localization.assetBundle;
		localization.Dispose ();


		LoadingText.text = mgr.GetLocalizatedKey("Loading");
        sms = LoadingText.text;

        StartCoroutine(Dots());
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
        yield return StartCoroutine(checkForUpdates());

        // Loading priority is raised and background running is enabled for the checks. Both are
        // restored once the file loop finishes.
        ThreadPriority current = Application.backgroundLoadingPriority;
        Application.backgroundLoadingPriority = ThreadPriority.High;
        Application.runInBackground = true;

        wait = true;
		bool incomplete = false;

        // A flagged incomplete download skips the prompt and goes straight to checking files in
        // restore mode.
        if (PlayerPrefs.GetInt("IncompleteDownload")==1)
        {
			wait = false;
			incomplete = true;

        }
        else
        {
			incomplete = false;
			if (Application.internetReachability != NetworkReachability.NotReachable &&checkUpdates) {
                askToUser.text.text = mgr.GetLocalizatedKey("AskToUserForNewUpdates");
                askToUser.ManualActivation();
            }
            else
            {
				if (!checkUpdates) {
					allowUpdates = false;
				}
                wait = false;
            }
        }

        while (wait)
        {

            yield return null;
        }

		// Without updates, downloads are turned off and singletons is enabled, passing on whatever
		// fileVersions already holds.
		if (!allowUpdates)
		{
            setup.restorelast = false;
            setup.AllowDownloads = false;
            singletons.enabled = true;
            singletons.setupFiles.mgr.files.AddRange(fileVersions.ToArray());
            StopAllCoroutines();
            yield break;
        }

        fileVersions.Clear();
        fileVersions.TrimExcess();
        sms = mgr.GetLocalizatedKey(incomplete ? "RestoreDownload" : "Checking");
        StartCoroutine(Dots());

        if (setup != null)
        {
            files.Add(Server + setup.RelativePathToConfigBundle);
			files.Add(Server + setup.RelativePathToLocalizationBundle);

			yield return StartCoroutine (GetConfigFiles (Server + setup.RelativePathToConfigBundle));
			files.AddRange (ConfigFiles);
            totalSize = 0;

            foreach (string file in files)
            {
				yield return AnalizeFile (file);
				

                Debug.Log("Checking file:" + file);
            }

            Application.runInBackground = false;
            Application.backgroundLoadingPriority = current;

            if (totalSize != 0)
            {

				// Bytes become megabytes truncated to two decimals. For example, 1,234,567 bytes
				// is 1.1773 MB; times 100 and cut to int gives 117, shown as 1.17.
				float readTotalSizeMB = totalSize / 1024f/1024f;

				readTotalSizeMB=(int) (readTotalSizeMB * 100);

				readTotalSizeMB = readTotalSizeMB / 100;

				string key = mgr.GetLocalizatedKey ("DownloadScreen");

				var strdict = new Dictionary<string, string>();
				strdict.Add("[totalSizeInMB]",readTotalSizeMB.ToString());

				key = key.ReplaceVarsWithDict (strdict);

				// When resuming, the prompt is skipped: the list goes to setup.mgr and singletons
				// is enabled. Otherwise NewUpdates shows the size text and receives the list.
				if (incomplete) {
					setup.restorelast = false;
                    setup.AllowDownloads = true;
                    setup.mgr.files.AddRange(fileVersions.ToArray());
                    singletons.enabled = true;
				} else {
					newUpdates.text.text = key;
					newUpdates.ManualActivation (fileVersions);
				}
                Debug.Log("New Updates-->Total Update Size in MB:" + totalSize/1024f/1024f);
            }
            else
            {
				// With nothing new to fetch, a resumed download sets restorelast and keeps
				// downloads allowed, while a fresh run turns downloads off.
				if (incomplete) {
					setup.restorelast = true;
					setup.AllowDownloads = true;
				} else {
					setup.AllowDownloads = false;
				}
                singletons.enabled = true;
                Debug.Log("No Updates avaible.");

            }
        }

        StopAllCoroutines();
    }

    IEnumerator Dots()
    {
        while (LoadingText.text != null)
        {
            timer -= Time.deltaTime;
            LoadingText.text = sms+add;
            yield return new WaitForEndOfFrame();
            // Adding the leftover to 1 instead of resetting keeps dots at about one per second.
            // The label cycles through zero to three dots because the fourth is cleared before it
            // is drawn.
            if (timer<0)
            {
                timer = 1 + timer;
                add += ".";
                count++;
                if (count==4)
                {
                    count = 0;
                    add = string.Empty;
                }
            }
        }

    }



	private IEnumerator GetConfigFiles(string configBundleUrl)
	{
		WWW www = new WWW (configBundleUrl);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			AssetBundle bundle = www.assetBundle;
			// The bundle must contain a TextAsset named setup.FilesFile holding AssetBundleData
			// JSON. Its AssetBundleFiles become URLs under AssetBundles/, and its LoadingVideos
			// become URLs under Videos/.
			AssetBundleRequest request = bundle.LoadAssetAsync<TextAsset> (setup.FilesFile);
			yield return request;

			TextAsset myAsset = request.asset as TextAsset;
			if (myAsset != null)
			{
				string text = bundle.LoadAsset<TextAsset> (setup.FilesFile).text;
				AssetBundleData data=JsonUtility.FromJson<AssetBundleData>(text);
				foreach(string file in data.AssetBundleFiles)
				{
					ConfigFiles.Add (Server+"AssetBundles/"+file);
				}

				foreach(string file in data.LoadingVideos)
				{
					ConfigFiles.Add (Server+"Videos/"+file);
				}


			}

			bundle.Unload (true);
			GameObject.Destroy(bundle);

		}
		www.Dispose ();
	}



    int tempSize=0;
    int count=0;
    IEnumerator AnalizeFile(string file)
    {
        if (!file.Contains("internal://")) 
		{

			string versionFile = file;
			string ext = Path.GetExtension(file);
			if (!string.IsNullOrEmpty (ext))
			{
				// The version file sits beside the data file, so .../AssetBundles/level1.unity3d
				// is checked as .../AssetBundles/level1.Version.
				versionFile = file.Replace (ext, string.Empty);
			}
			versionFile+=".Version";


            isNewFile = false;
			yield return StartCoroutine(fileIsNewerOrNotExist (versionFile,file));

            if (isNewFile)
            {
                tempSize = 0;
                yield return StartCoroutine(GetFileSize(file));
                totalSize += tempSize;
            }

        }
        else
        {
            VersionFile v = new VersionFile();
			v.FilePath ="internal://"+Path.GetFileName (file);
            v.Version = -1;
			// Order matters: setup paths win over the AssetBundles and Video checks, and a path
			// matching none keeps the enum default SETUP.
			if (file.Contains (setup.RelativePathToConfigBundle) || file.Contains (setup.RelativePathToLocalizationBundle)) 
			{
				v.type = VersionFile.TYPE.SETUP;
			} 
			else if (file.Contains ("AssetBundles")) 
			{
				v.type = VersionFile.TYPE.ASSETBUNDLES;
			}
			else if (file.Contains ("Video")) 
			{
				v.type = VersionFile.TYPE.VIDEO;
			}
            fileVersions.Add(v);
            Debug.Log("Internal File:" + file);
        }
        
    }

	private IEnumerator fileIsNewerOrNotExist(string file,string path)
    {
		WWW www = new WWW (file);
        yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			string pathTocompare=file.Replace(Server,string.Empty);
			pathTocompare=pathTocompare.Replace(".Version",string.Empty);

			// The PlayerPrefs key is the version URL without Server and .Version, so Server +
			// AssetBundles/level1.Version gives AssetBundles/level1. A missing key yields -1, so
			// any non-negative server version counts as newer.
			bool hasOldVersion=PlayerPrefs.HasKey(pathTocompare);
			float oldVersion=hasOldVersion ? PlayerPrefs.GetFloat(pathTocompare) : -1;   
			

            // Invariant culture makes a reply like 1.5 parse the same on devices whose locale uses
            // a decimal comma.
            float serverVersion = float.Parse(www.text, System.Globalization.CultureInfo.InvariantCulture);

            if (serverVersion>oldVersion)
            {
                VersionFile v = new VersionFile();
                v.FilePath = Path.GetFileName(path);
                v.Version = serverVersion;
				if (file.Contains (setup.RelativePathToConfigBundle) ||file.Contains (setup.RelativePathToLocalizationBundle)) 
				{
					v.type = VersionFile.TYPE.SETUP;
				} 
				else if (file.Contains ("AssetBundles")) 
				{
					v.type = VersionFile.TYPE.ASSETBUNDLES;
				}
				else if (file.Contains ("Video")) 
				{
					v.type = VersionFile.TYPE.VIDEO;
				}
                fileVersions.Add(v);
                isNewFile = true;
            }
            else
            {
                isNewFile = false;
            }
        }

		www.Dispose ();
    }




    IEnumerator GetFileSize(string path)
    {
		if (Application.internetReachability != NetworkReachability.NotReachable) 
		{

			UnityWebRequest webRequest = UnityWebRequest.Head (path);
			yield return webRequest.Send ();

			// Only the Content-Length header is used. A missing header, or being offline, counts
			// as zero bytes.
			string lenght = webRequest.GetResponseHeader ("Content-Length");
			if (string.IsNullOrEmpty (lenght)) {
				tempSize = 0;
			} else {
				tempSize = int.Parse (lenght);
			}

			webRequest.Dispose ();

		} 
		else 
		{
			tempSize = 0;
		}
     }








}
