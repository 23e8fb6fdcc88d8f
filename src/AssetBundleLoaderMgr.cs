using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
public class AudioCrossFade : MonoBehaviour
{
	/// <summary>
	/// Signature for end-of-clip and timed callbacks; the crossfader passes itself as the argument.
	/// </summary>
	public delegate void AudioCallback(AudioCrossFade mgr);
	public AudioSource Player1;
	public AudioSource Player2;
	/// <summary>
	/// Channel currently playing; null until the first PlayMusic call, which starts from Player1
	/// and then swaps, so the first clip plays on Player2.
	/// </summary>
	public AudioSource CurrentAudioSource;
	/// <summary>
	/// The other channel, set on every swap; the outgoing clip keeps fading out on it.
	/// </summary>
	public AudioSource FreeChannelAudioSource;
	
	public float FadeTime = 1f;
	public bool loop = true;
	/// <summary>
	/// Invoked by the finish watcher; PlayMusic only starts that watcher when at least one handler
	/// is attached at the time of the call.
	/// </summary>
	public event AudioCallback onAudioFinishCallback;
	/// <summary>
	/// Handle of the running finish watcher, kept so the next PlayMusic call can stop it before
	/// starting another.
	/// </summary>
	private Coroutine finishWatcher;
	/// <summary>
	/// Both channels start silent so the first fade-in rises from zero.
	/// </summary>
	public void Awake()
	{
		Player1.volume = 0;
		Player2.volume = 0;
	}
	
	/// <summary>
	/// The mono argument is a lifetime guard: the finish watcher returns without calling back once
	/// that object is destroyed. Steps run in order: fade out the playing channel, swap channels,
	/// start the clip on the new channel, replace the finish watcher, then fade in from silence.
	/// </summary>
	public void PlayMusic(MonoBehaviour mono,AudioClip clip) {
		
		if (CurrentAudioSource == null)
			CurrentAudioSource = Player1;
		// The fade-out is bound to the source before the swap, so it keeps acting on the old
		// channel after CurrentAudioSource changes.
		if ((CurrentAudioSource.clip != null) && CurrentAudioSource.isPlaying)
			DoFade(CurrentAudioSource, 0.0f, FadeTime);
		AlternateChannels();
		CurrentAudioSource.clip = clip;
		// Loop is set on both channels so the flag also holds for whichever channel plays next.
		Player1.loop = loop;
		Player2.loop = loop;
		CurrentAudioSource.Play();
		// Only one finish watcher runs at a time; the previous clip's watcher is dropped.
		if(finishWatcher!=null)
			StopCoroutine(finishWatcher);
		finishWatcher = null;
		if(onAudioFinishCallback!=null)
			finishWatcher = StartCoroutine(CallMeWhenFinishAudio(mono));
		CurrentAudioSource.volume = 0.0f;
		DoFade(CurrentAudioSource, 1.0f, FadeTime);	
		
	}
	
	private void AlternateChannels()
	{
		CurrentAudioSource = (CurrentAudioSource == Player1) ? Player2 
			: Player1;
		
		FreeChannelAudioSource = (CurrentAudioSource == Player1) ? Player2 
			: Player1;
	}
	
	/// <summary>
	/// Calls back once playback of the current channel reaches time seconds, polled every frame;
	/// nothing is called if mono is destroyed first.
	/// </summary>
	public void CallMeAtTime(MonoBehaviour mono,float time, AudioCallback callback)
	{
		StartCoroutine(CallMeAtTimeCoroutine(mono,time,callback));
	}
	private IEnumerator CallMeAtTimeCoroutine(MonoBehaviour mono,float time, AudioCallback callback)
	{
		// CurrentAudioSource is read again each frame, so after a channel swap this waits on the
		// new clip's position.
		while(CurrentAudioSource.time < time && mono!=null)
		{
			yield return null;
		}
		if(mono!=null)
		if(callback!=null)
			callback.Invoke(this);
	}
	
	/// <summary>
	/// Ends when the clip's time stops moving forward or reaches the clip length. For a looping 30
	/// second clip, time going from 29.98 to 0.02 fails the time &gt;= myTime test and fires the
	/// event; a clip that stops and resets to 0 ends the loop the same way.
	/// </summary>
	private IEnumerator CallMeWhenFinishAudio(MonoBehaviour mono)
	{
		
		float myTime = 0;
		bool start = false;
		while(CurrentAudioSource.time >= myTime && CurrentAudioSource.time<CurrentAudioSource.clip.length && mono!=null)
		{
			if(start && CurrentAudioSource.time==0f && myTime>0f)
			{
				break;
			}
			start = true;
			myTime = CurrentAudioSource.time;
			yield return null;
		}
		if(mono!=null)
		if (onAudioFinishCallback != null)
			onAudioFinishCallback.Invoke(this);
	}
	
	private void DoFade(AudioSource source,float targetVolume, float inTime)
	{
		StartCoroutine(DoFadeCoroutine(source,targetVolume,inTime));
	}
	
	/// <summary>
	/// Lerps volume from its value at the start towards targetVolume, adding fixedDeltaTime to a 0
	/// to 1 counter on each fixed step, so the ramp spans about one second of fixed updates.
	/// </summary>
	private IEnumerator DoFadeCoroutine(AudioSource source,float targetVolume, float inTime)
	{
		float initialVolume = source.volume;
		float currentTime = 0f;
		while(currentTime<1)
		{
			source.volume = Mathf.Lerp(initialVolume,targetVolume,currentTime);
			yield return new WaitForFixedUpdate();
			currentTime+=Time.fixedDeltaTime;
		}
	}
	
	/// <summary>
	/// Returns null before any PlayMusic call, since CurrentAudioSource is still unset.
	/// </summary>
	public AudioClip GetCurrentAudio()
	{
		if(CurrentAudioSource!=null)
			return CurrentAudioSource.clip;
		return null;
	}
}


public class AssetBundleLoaderMgr : MonoBehaviour {
	public string ServerPath;
	public UnityEngine.UI.Text text;
	public Animator loadingAnimator;
	/// <summary>
	/// Name-to-bundle map shared by all instances and the static helpers; Start and OnDestroy clear
	/// it, and adding a name already present throws.
	/// </summary>
	public static Dictionary<string,AssetBundle> bundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Bundles opened through LoadBundle or LoadBundleAsync, kept so RemoveAll can unload them
	/// after the map is cleared.
	/// </summary>
	public List<AssetBundle> Assetbundles = new List<AssetBundle>();
	
	public List<VersionFile> files = new List<VersionFile>();
	SetupFiles setup;
	
	/// <summary>
	/// Unity does not call Start on a disabled component, so loading waits until other code sets
	/// enabled to true.
	/// </summary>
	public void Awake()
	{
		this.enabled = false;
	}
	/// <summary>
	/// Unload(true) also destroys objects already loaded from each bundle.
	/// </summary>
	private void OnDestroy()
	{
		foreach(string key in bundles.Keys)
		{
			if(bundles[key]!=null)
				bundles[key].Unload(true);
		}
		bundles.Clear();
	}
	
	// Use this for initialization
	void Start () {
		bundles.Clear();
		Assetbundles.Clear();
		// With no server configured, the download URLs point at the local persistent data folder.
		if(string.IsNullOrEmpty(ServerPath))
			ServerPath = "file://" + Application.persistentDataPath;
		setup = GameObject.FindObjectOfType<SetupFiles>();		
		StartCoroutine(Load());
	}
	
	/// <summary>
	/// Bundles finish before videos start; the high background priority and runInBackground last
	/// only for the load.
	/// </summary>
	IEnumerator Load()
	{
		Application.backgroundLoadingPriority = ThreadPriority.High;
		Application.runInBackground = true;
		while (!Caching.ready)
		{
			yield return null;
		}
		yield return StartCoroutine(LoadBundles());
		yield return StartCoroutine(LoadVideos());
		loadingAnimator.SetBool("loaded",true);
		Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
		Application.runInBackground = false;
	}
	
	
	protected int GetNumberOfAssetBundles(List<VersionFile> files,VersionFile.TYPE type)
	{
		int count = 0;

		foreach(VersionFile file in files)
		{
			if(file.type==type && (!file.FilePath.Contains("internal://")))
				count++;
		}
		return count;
	}
	IEnumerator LoadBundles()
	{
        LocalizationMgr local = GameObject.FindObjectOfType<LocalizationMgr>();
        string DBundles = local.GetLocalizatedKey("DBundles");
		if(files.Count>0)
		{

			int totalAssets = GetNumberOfAssetBundles(files,VersionFile.TYPE.ASSETBUNDLES);
			int currentItems = 0;
			string path = string.Empty;
			foreach(VersionFile versionfile in files)
			{
				if(versionfile.type!=VersionFile.TYPE.ASSETBUNDLES)
					continue;

				string assetN = versionfile.FilePath;
				// Remote URL: server path, platform folder, AssetBundles/, then the entry's file
				// path.
				string file = ServerPath+ setup.PlatformFolder +"AssetBundles/"+assetN  ;
				
				// Internal entries are copied from StreamingAssets into persistentDataPath on
				// every run with no version check, and never count toward progress.
				if(assetN.Contains("internal://"))
				{
                    assetN = assetN.Replace("internal://",string.Empty);
					path = Application.persistentDataPath +"/AssetBundles/"+assetN;						
					file = path;
					file = file.Replace(Application.persistentDataPath,Application.streamingAssetsPath);								
					// Names that resolve outside the AssetBundles folder, for example through ..,
					// are skipped before anything is written.
					if(!IsInsideFolder(path, Application.persistentDataPath +"/AssetBundles"))
						continue;
					WWW www2 = new WWW(file);
					yield return www2;
					if(string.IsNullOrEmpty(www2.error))
					{
						
						byte[] ret =  www2.bytes;
						string newfolder = Path.GetDirectoryName(path);
						if(!Directory.Exists(newfolder))
						{
							Directory.CreateDirectory(newfolder);
						}
						File.WriteAllBytes(path,ret);
						
						// Only the bundle named audios is registered in the map here.
						if(assetN=="audios")
						{
							bundles.Add("audios",www2.assetBundle);
						}
					}
                    www2.Dispose();
					continue;
				}
				else
				{
					// Remote entries are left alone when downloads are not allowed.
					if(!setup.AllowDownloads)
						continue;
				}
				
				string key = file +".Version";
				float version = 0;
				float LocalVersion = 0;
				bool hasKey = PlayerPrefs.HasKey("AssetBundles/"+assetN);
				// GetFloat returns 0 when the key is absent, which the skip test below treats as
				// no local version.
				LocalVersion = PlayerPrefs.GetFloat("AssetBundles/"+assetN);
				
				WWW www = null;
				
				version = versionfile.Version;
				
				path = Application.persistentDataPath +"/AssetBundles/"+assetN;
				if(!IsInsideFolder(path, Application.persistentDataPath +"/AssetBundles"))
					continue;
				bool exist = File.Exists(path);
				// A missing file that cannot be fetched ends loading through OnQuit, which stops
				// this component's coroutines and passes the reason to setup.
				if(!exist)
				{
					if(Application.internetReachability == NetworkReachability.NotReachable || SetupFiles.FailConnectionWithServer)
					{
						OnQuit("AssetBundleNotFound and not internet Connection");
					}
				}
				// Skip when offline, or when a non-zero stored version is at least the server's
				// and the file exists. Stored 2.0 with server 2.0 skips; server 2.1 downloads
				// again.
				if(Application.internetReachability == NetworkReachability.NotReachable || (LocalVersion!=0 && hasKey && version<=LocalVersion && exist))
				{
					if(text!=null)
					{
						text.text = DBundles + ((currentItems*100)/totalAssets) +" %";
						yield return null;
					}
					currentItems++;
					continue;
				}
				
				
				if(Application.internetReachability != NetworkReachability.NotReachable && !SetupFiles.FailConnectionWithServer)
				{
                    www = new WWW(file);
					

                    float before = currentItems;
					while(!www.isDone)
					{
                        float progress = www.progress + before;
                        if (text != null)
                        {
							text.text = DBundles + ((int)(progress*100))/totalAssets +" %";
                        }
                        yield return null;
					}
					// A failed download aborts the whole load instead of continuing with a stale
					// file.
					if(!string.IsNullOrEmpty(www.error))
					{
						OnQuit("Error loading assetBunle");
						www.Dispose();
						yield break;
					}
					byte[] bundleBytes = www.bytes;
					string folder = Path.GetDirectoryName(path);
					if(!Directory.Exists(folder))
					{
						Directory.CreateDirectory(folder);
					}
					File.WriteAllBytes(path,bundleBytes);
					if(assetN=="audios")
					{
						bundles.Add("audios",www.assetBundle);
					}
					
					// The version is stored only after a successful write, so an interrupted
					// download is retried on the next run.
					if(string.IsNullOrEmpty(www.error))
					{
						Debug.Log(" SET KEY:AssetBundles/"+assetN+" Version:"+version);
						PlayerPrefs.SetFloat("AssetBundles/"+assetN,version);
					}
                    www.Dispose();
				}
				if(assetN=="audios")
				{
					// LoadBundle returns the entry added above when there is one; otherwise it
					// opens the file just written.
					LoadBundle("audios");
				}
				
				currentItems++;
				if(text!=null)
				{
					int progress =(int)(100f*(((float)currentItems)/((float)totalAssets)));
					text.text = DBundles+progress+" %";	
					yield return null;
				}
			}
		}
		
	}

	IEnumerator LoadVideos()
	{
        LocalizationMgr local = GameObject.FindObjectOfType<LocalizationMgr>();
        string DVideos = local.GetLocalizatedKey("DVideos");		
		if(files.Count>0)
		{
            int totalAssets = GetNumberOfAssetBundles(files,VersionFile.TYPE.VIDEO);
			int currentItems = 0;
			float progress = 0;
			foreach(VersionFile versionfile in files)
            {

                     
				if (versionfile.type != VersionFile.TYPE.VIDEO)
					continue;
				string assetNames = versionfile.FilePath;
				string assetN = versionfile.FilePath;

				string VideoFile = ServerPath + setup.PlatformFolder + "Videos/" + assetNames;
                string path = Application.persistentDataPath + "/Videos/" + assetNames;
                
                // Internal videos are copied from StreamingAssets, followed by one subtitle file
                // per registered language, named by replacing .mp4: intro.mp4 with en gives
                // intro_en.srt.
                if(assetNames.Contains("internal://"))
				{
                    assetNames = assetNames.Replace("internal://", string.Empty);					
					path = Application.persistentDataPath + "/Videos/" + assetNames;
					VideoFile = path;
					VideoFile = VideoFile.Replace(Application.persistentDataPath, Application.streamingAssetsPath);

					if (!IsInsideFolder(path, Application.persistentDataPath + "/Videos"))
						continue;
					WWW www2 = new WWW(VideoFile);

					yield return www2;
					if (string.IsNullOrEmpty(www2.error))
					{

						byte[] ret = www2.bytes;
						string newfolder = Path.GetDirectoryName(path);

						if (!Directory.Exists(newfolder))
						{
							Directory.CreateDirectory(newfolder);
						}
						File.WriteAllBytes(path, ret);

						if (assetN.Contains("audios"))
						{
							bundles.Add("audios", www2.assetBundle);
						}
					}
					www2.Dispose();
                    // Add subtitles files

                    foreach (string language in LocalizationMgr.RegisteredLanguages)
                    {
                        string finalPath = path.Replace(".mp4","_"+language+".srt");
                        if (!IsInsideFolder(finalPath, Application.persistentDataPath + "/Videos"))
                            continue;
						string srtFile1 = VideoFile.Replace(".mp4", "_" + language + ".srt");
						if(Application.isEditor)
						{
							srtFile1 = "file://" + srtFile1;
						}
						WWW www3 = new WWW(srtFile1);
						yield return www3;
						if (string.IsNullOrEmpty(www3.error))
						{

							byte[] ret = www3.bytes;
							string newfolder = Path.GetDirectoryName(finalPath);

							if (!Directory.Exists(newfolder))
							{
								Directory.CreateDirectory(newfolder);
							}
							File.WriteAllBytes(finalPath, ret);

						}
						else
						{
							Debug.Log("Error:"+"file://"+ srtFile1+"-->"+www3.error);
						}					
						www3.Dispose();
                    }
					continue;
				}else
				{
					if (!setup.AllowDownloads)
						continue;
				}
				
				if (!IsInsideFolder(path, Application.persistentDataPath + "/Videos"))
					continue;
				string key = VideoFile;
				WWW www = null;
				float version = 0;
				// The PlayerPrefs key drops the extension, so intro.mp4 is tracked as
				// Videos/intro.
				string ext = Path.GetExtension(assetN);
				string mykey = assetN;
				if (!string.IsNullOrEmpty(ext))
				{
					mykey = mykey.Replace(ext, string.Empty);
				}
				bool hasKey = PlayerPrefs.HasKey("Videos/" + mykey);
				float LocalVersion = PlayerPrefs.GetFloat("Videos/" + mykey);
				version = versionfile.Version;
				Debug.Log("Local Version:" + LocalVersion + " Server version:" + version);
				bool exist = File.Exists(path);
				if (!exist)
				{
					
					if (Application.internetReachability == NetworkReachability.NotReachable || SetupFiles.FailConnectionWithServer)
					{
						OnQuit("Not video found and not internet connection");
					}
				}
				if (Application.internetReachability == NetworkReachability.NotReachable || (LocalVersion!=0 && hasKey && version <= LocalVersion && exist))
				{
					if (text != null)
					{
						text.text = DVideos + ((currentItems * 100) / totalAssets) + " %";
						yield return null;
					}
					currentItems++;
					continue;
				}
				
				// Subtitles for remote videos are fetched before the video and only when the video
				// itself needs updating; a failed subtitle is logged and does not stop loading.
				string extension = Path.GetExtension(VideoFile);
				string extension2 = Path.GetExtension(path);
				
				// Save also the subtitiles files
				foreach (string language in LocalizationMgr.RegisteredLanguages)
				{
					
					string srtFile = VideoFile;
                    string pathFinal = path;
                   
                    pathFinal = pathFinal.Replace(extension2,"_" + language + ".srt");
                    
					srtFile = srtFile.Replace(extension,"_" + language + ".srt");
					if (!IsInsideFolder(pathFinal, Application.persistentDataPath + "/Videos"))
						continue;

					if (Application.internetReachability != NetworkReachability.NotReachable && !SetupFiles.FailConnectionWithServer)
					{
						WWW www4 = new WWW(srtFile);
						

						while (!www4.isDone)
						{							
							yield return null;
						}

						if (string.IsNullOrEmpty(www4.error))
						{
							string newfolder = Path.GetDirectoryName(path);

							if (!Directory.Exists(newfolder))
							{
								Directory.CreateDirectory(newfolder);
							}
                            File.WriteAllBytes(pathFinal, www4.bytes);
						}
						else
						{
							Debug.Log("Error:"+ srtFile + "-->" + www4.error);
						}
                        if (www4 != null)
                        {
                            www4.Dispose();
                            www4 = null;
                        }
                    }
					
				}
				if (Application.internetReachability != NetworkReachability.NotReachable && !SetupFiles.FailConnectionWithServer)
				{

					if (!VideoFile.Contains("http://") && Application.isEditor && !VideoFile.Contains("file://"))
					{
						VideoFile = "file://" + VideoFile;
					}
					www= new WWW(VideoFile);
					
					Debug.Log("Video File:" + VideoFile);
					float before = currentItems;
					while (!www.isDone)
					{
						// Same formula as for bundles: 2 done, half of this file and 5 in total
						// give 50 %.
						progress =(( www.progress+before))*100f/totalAssets;
						
						if(text!=null)
						{
							text.text = DVideos+ ((int)progress) +" %";
						}
						yield return null;
					}
					// On error OnQuit runs; otherwise the file is saved and its version recorded,
					// so a failed video is fetched again on the next run.
					if (!string.IsNullOrEmpty(www.error))
					{
						OnQuit("Error with video file");
					}
					else
					{
						
						string newfolder = Path.GetDirectoryName(path);
						if (!Directory.Exists(newfolder))
						{
							Directory.CreateDirectory(newfolder);
							
						}
						File.WriteAllBytes(path, www.bytes);
						Debug.Log(" SET KEY:Videos/" + mykey + " Version:" + version);
						PlayerPrefs.SetFloat("Videos/" + mykey, version);
					}
					Debug.Log("Saved Item:" + path);
				}
				
				currentItems++;
				// Integer division: 1 of 3 done gives 33.
				progress =((currentItems*100)/totalAssets);
				if (text != null)
				{
					text.text = DVideos +progress+" %";
						yield return null;
				}
			}
			
		}
		// The final 100 % is shown for a second only when downloads were allowed.
		if(text!=null && setup.AllowDownloads)
		{
			text.text =DVideos + 100+" %";
			yield return new WaitForSeconds(1f);
		}
		
		CheckingUpdates checking = GameObject.FindObjectOfType<CheckingUpdates>();
		
		// The system date is saved only when a CheckingUpdates object exists and either downloads
		// or restorelast are enabled.
		bool check = checking!=null && (setup.AllowDownloads || setup.restorelast);
		Debug.Log("Saving Updates:"+check);
		if(check)
		{
			checking.SaveSystemDate();
		}
		
		// Clears the IncompleteDownload flag after both passes.
		PlayerPrefs.SetInt("IncompleteDownload",0);
		
	}
	
	public void OnQuit(string reason)
	{
		StopAllCoroutines();
		setup.OnQuit(reason);
	}

	/// <summary>
	/// Resolves both paths to full form and adds one trailing separator to the folder, so
	/// persistent/AssetBundles2/x is not taken as inside persistent/AssetBundles. The comparison is
	/// ordinal, so case must match.
	/// </summary>
	private static bool IsInsideFolder(string path, string folder)
	{
		string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(path);
		return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
	}

	/// <summary>
	/// The coroutine runs on the AudioCrossFade found in the scene, which is also passed on as the
	/// lifetime guard for its finish watcher.
	/// </summary>
	public static void PlayAudio(AudioClip clip,string audiostr,AudioCrossFade.AudioCallback callback=null){
		AudioCrossFade crossFade = FindObjectOfType<AudioCrossFade> ();
		crossFade.StartCoroutine (PlayMusicCoroutine(crossFade,clip,audiostr,callback));
	}

	/// <summary>
	/// Does nothing for an empty clipstr. With clip null, clipstr names a clip in the audios
	/// bundle, which is opened on first use. Nothing plays when the resolved clip is already
	/// current. The callback is added to the finish event on each call that plays.
	/// </summary>
	static private IEnumerator PlayMusicCoroutine(MonoBehaviour behaviour,AudioClip clip,string clipstr,AudioCrossFade.AudioCallback callback){
		if(!string.IsNullOrEmpty(clipstr))
		{
			AudioCrossFade crossFade  = FindObjectOfType<AudioCrossFade>();		
			if(clip==null)
			{
				if(!bundles.ContainsKey("audios") || bundles["audios"]==null)
				{
					yield return behaviour.StartCoroutine(LoadBundleAsync("audios"));	
				}
				AssetBundleRequest request = bundles["audios"].LoadAssetAsync<AudioClip>(clipstr);
				yield return request;
				clip = request.asset as AudioClip;
			}		
			if(crossFade!=null && clip!=null && clip!=crossFade.GetCurrentAudio())
			{
				if(callback!=null)
				{
					crossFade.onAudioFinishCallback+= callback;
				}
				crossFade.PlayMusic(behaviour,clip);	
			}		
		}
	}
	
	/// <summary>
	/// Clears the map first, then unloads and destroys each bundle in the list, including objects
	/// loaded from them.
	/// </summary>
	public void RemoveAll()
	{
		bundles.Clear();
		foreach(AssetBundle ass in Assetbundles)
		{
			ass.Unload(true);
			Destroy(ass);
		}
		Assetbundles.Clear();
		Assetbundles.TrimExcess();
	}
	
	/// <summary>
	/// Drops references only; no bundle is unloaded.
	/// </summary>
	public void CleanReferences(){
		bundles.Clear();
		Assetbundles.Clear();
	}
	
	/// <summary>
	/// Synchronous path: returns the cached bundle, or reads the file under
	/// persistentDataPath/AssetBundles, opens it from memory and records it in both the map and the
	/// scene manager's list.
	/// </summary>
	public static AssetBundle LoadBundle(string ambient)
	{
		if(bundles.ContainsKey(ambient))
			return bundles[ambient];
		
		string path = Application.persistentDataPath +"/AssetBundles/" +  ambient;
		Debug.Log(path);
		byte[] bundleBytes = File.ReadAllBytes(path);
		AssetBundle bundle =  AssetBundle.LoadFromMemory(bundleBytes);
		bundles.Add(ambient,bundle);
		AssetBundleLoaderMgr mgr = FindObjectOfType<AssetBundleLoaderMgr>();
		mgr.Assetbundles.Add(bundle);
		return bundle;
	}
	
	public static IEnumerator LoadBundleAsync(string ambient)
	{
		string path = Application.persistentDataPath +"/AssetBundles/" +  ambient;
		
		if(!bundles.ContainsKey(ambient))
		{
			AssetBundleCreateRequest request =  AssetBundle.LoadFromFileAsync(path);
			
			yield return request;
			
			// Checked again after the wait, since another caller may have added the same name in
			// the meantime and Add would throw.
			if(!bundles.ContainsKey(ambient))
			{
				
				bundles.Add(ambient,request.assetBundle);
				AssetBundleLoaderMgr mgr = FindObjectOfType<AssetBundleLoaderMgr>();
				mgr.Assetbundles.Add(request.assetBundle);
			}
		}
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Unload(true) also destroys objects loaded from each bundle; the map is cleared after the
	/// loop because it cannot change while being enumerated.
	/// </summary>
	public static void RemoveAllBundles()
	{
		foreach(string key in bundles.Keys)
		{
			AssetBundle bundle = bundles[key];
			if(bundle!=null)
			{
				AssetBundleLoaderMgr mgr =FindObjectOfType<AssetBundleLoaderMgr>();
				mgr.Assetbundles.Remove(bundle);
				bundle.Unload(true);
				Destroy(bundle);
			}
		}
		bundles.Clear();
	}	
	
	/// <summary>
	/// Keys are gathered and removed after the loop because the map cannot change while being
	/// enumerated. Unload(false) leaves objects already loaded from the bundle in memory.
	/// </summary>
	public static void RemoveAllBundlesExceptAudios()
	{
		List<string> temp = new List<string>();
		foreach(string key in bundles.Keys)
		{
			if(key=="audios")
				continue;
			temp.Add(key);
			AssetBundle bundle = bundles[key];
			if(bundle!=null)
			{
				AssetBundleLoaderMgr mgr =FindObjectOfType<AssetBundleLoaderMgr>();
				mgr.Assetbundles.Remove(bundle);
				bundle.Unload(false);
				Destroy(bundle);
			}
		}
		foreach(string key in temp)
		{
			bundles.Remove(key);
		}
	}
	
	/// <summary>
	/// The break right after Remove ends enumeration before it can continue over the changed map;
	/// only the first key mapped to this bundle is removed.
	/// </summary>
	public static void RemoveBundle(AssetBundle bundle)
	{
		foreach(string key in bundles.Keys)
		{
			if(bundles[key]==bundle)
			{
				bundles.Remove(key);
				break;
			}
		}
		if(bundle!=null)
		{			
			AssetBundleLoaderMgr mgr =FindObjectOfType<AssetBundleLoaderMgr>();
			mgr.Assetbundles.Remove(bundle);
			bundle.Unload(true);
			Destroy(bundle);	
		}
	}
}
