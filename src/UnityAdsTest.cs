/*
 * Chooses and shows rewarded and interstitial video ads from Google Mobile Ads, Unity Ads or an
 * in-house prefab, and pays coins when a rewarded one finishes. Awake stores the instance in a
 * static field that the static methods use to run coroutines. Start then initializes both networks
 * and begins loading. AdMob ads live in static fields, and their event handlers log each stage. On
 * close or on a load failure those handlers request a replacement, and while offline they retry
 * every five seconds. ShowAds and ShowRewardedAds check connectivity, reload the priority setting
 * and roll for the in-house ad; otherwise they pick among the ready networks by AdPriority.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

#endregion

public class UnityAdsTest : MonoBehaviour
{
    /// <summary>
    /// Decides which network wins when both have an ad ready; the numeric values match the integer
    /// read from SettingWebPath.
    /// </summary>
    public enum ADPRIORITY
    {
        NONE         = 0,
        UNITY_ADS    = 1,
        ADMOB        = 2
    }

    /// <summary>
    /// Read by ShowAdsEn and ShowRewardedAdsEnu only when both networks are ready;
    /// LoadSettingsEnumerator overwrites it after a successful download.
    /// </summary>
    public ADPRIORITY          AdPriority;
    /// <summary>
    /// Shared AdMob rewarded-video object, set from the plugin's singleton by ADMOBPrepareRewarded;
    /// the static request, show and readiness methods all go through it.
    /// </summary>
    public static RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Current AdMob interstitial. At most one is held, because each request destroys the previous
    /// one first. Null means none is loading or loaded.
    /// </summary>
    public static InterstitialAd     interstitialBasedVideo;
    /// <summary>
    /// Scratch value handed to whichever init call runs; UnityInitAds and ADMOBInitAds each
    /// overwrite it.
    /// </summary>
    protected     string             gameId;

    /// <summary>
    /// Set in Awake. Static methods use it to start coroutines and read instance fields, so an
    /// Awake must have run before any of them is called.
    /// </summary>
    public static UnityAdsTest AdsInstance;

    /// <summary>
    /// Prefab for the in-house ad; when it is null, UseFenvilinAds returns false whatever the roll.
    /// </summary>
    public GameObject FenvilinAds;

    /// <summary>
    /// Address of a plain-text integer priority. When it is empty, no download happens and the
    /// inspector value of AdPriority is kept.
    /// </summary>
    public string SettingWebPath = string.Empty;
    public void Awake()
    {
        // Assigned before anything else so coroutines started from static methods have a host from
        // the first frame.
        AdsInstance = this;
        StartCoroutine(LoadSettings());
    }

    /// <summary>
    /// Yields until the settings download finishes, so callers that yield on this coroutine see the
    /// refreshed AdPriority.
    /// </summary>
    public IEnumerator LoadSettings()
    {
        if (!string.IsNullOrEmpty(SettingWebPath))
        {
            yield return StartCoroutine(LoadSettingsEnumerator());
        }
    }

    private IEnumerator LoadSettingsEnumerator()
    {
        WWW www = new WWW(SettingWebPath);
        yield return www;
        // On a download error AdPriority keeps its previous value.
        if (string.IsNullOrEmpty(www.error))
        {
            // The integer is cast without a range check. For example "2" gives ADMOB, while "7"
            // gives an undefined value that the priority switches treat like NONE through their
            // default branch.
            AdPriority = (ADPRIORITY)int.Parse(www.text);
        }
    }

    public string UnityIosGameId = "YOUR_UNITY_IOS_GAME_ID";

    public string UnityAndroidGameId = "YOUR_UNITY_ANDROID_GAME_ID";

    /// <summary>
    /// AdMob identifiers are static so the static request methods can read them without an
    /// instance.
    /// </summary>
    public static string iosGameId = "YOUR_ADMOB_IOS_APP_ID";

    public static string iosInterstitial = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";

    public static string iosRewarded = "YOUR_ADMOB_IOS_REWARDED_ID";

    public static string androidGameId = "YOUR_ADMOB_ANDROID_APP_ID";

    public static string androidInterstitial = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";

    public static string androidRewarded = "YOUR_ADMOB_ANDROID_REWARDED_ID";

    private void Start()
    {
        // Unity Ads is initialized first, then AdMob, which also starts loading one interstitial
        // and one rewarded video.
        UnityInitAds();
        ADMOBInitAds();
    }

    void OnDestroy()
    {
        // Detaches the static handlers from the shared AdMob objects so they stop receiving events
        // once this object is gone.
        ADMOBDestroyAll();
    }

    void ADMOBInitAds()
    {
        gameId = androidGameId;
        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(gameId);
        // Must come before the rewarded request, because ADMOBRequestRewardBasedVideo calls LoadAd
        // on rewardBasedVideo directly.
        ADMOBPrepareRewarded();
        ADMOBRequestInterstitialVideo();
        ADMOBRequestRewardBasedVideo();
    }

    void ADMOBDestroyAll()
    {
        // The singleton itself is not destroyed; only this class's handlers are removed from it.
        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdLoaded              -= ADMOBHandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad        -= ADMOBHandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening             -= ADMOBHandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted             -= ADMOBHandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded            -= ADMOBHandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed              -= ADMOBHandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication  -= ADMOBHandleRewardBasedVideoLeftApplication;
        }
        if (interstitialBasedVideo != null)
        {
            DestroyInterstitial();
        }
    }

    /// <summary>
    /// Each call adds all seven handlers again, so two calls without ADMOBDestroyAll in between
    /// would run each handler twice per event.
    /// </summary>
    protected static void ADMOBPrepareRewarded()
    {
        // Get singleton reward based video ad reference.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded              += ADMOBHandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad        += ADMOBHandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening             += ADMOBHandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted             += ADMOBHandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded            += ADMOBHandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed              += ADMOBHandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication  += ADMOBHandleRewardBasedVideoLeftApplication;
    }

    protected static void ADMOBShowAd()
    {
        GameSetup setup = FindObjectOfType<GameSetup>();
        // When nothing is held a load is started, but it completes asynchronously, so IsLoaded
        // below is false on this call and the ad can show on a later one.
        if (interstitialBasedVideo == null)
        {
            ADMOBRequestInterstitialVideo(false);
        }
        if (setup != null)
        {
            // Interstitials show only when the game data has ads switched on; without a GameSetup
            // in the scene nothing is shown.
            if (setup.data.advertismentActivate)
            {
                if (interstitialBasedVideo != null && interstitialBasedVideo.IsLoaded())
                {
                    Singletons.LogEvent("ADS", "Show Ad Type", "Normal");
                    interstitialBasedVideo.Show();
                }
            }
        }
    }

    /// <summary>
    /// Unlike ADMOBShowAd, this checks only that a GameSetup exists, not advertismentActivate.
    /// </summary>
    protected static void ADMOBShowRewardedAd()
    {
        GameSetup setup = FindObjectOfType<GameSetup>();
        if (rewardBasedVideo == null)
        {
            // Reattaches the handlers to the singleton; no load is requested here.
            ADMOBPrepareRewarded();
        }
        if (setup != null)
        {
            if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
            {
                Singletons.LogEvent("ADS", "Show Ad Type", "Rewarded");
                rewardBasedVideo.Show();
            }
        }
    }

    /// <summary>
    /// Retry helper that waits five seconds and then requests again with fail false. That call
    /// rechecks reachability, so the wait repeats every five seconds while offline.
    /// </summary>
    public IEnumerator ADMOBRequestInterstitialVideoEnum()
    {
        yield return new WaitForSeconds(5);
        ADMOBRequestInterstitialVideo(false);
    }

    public static void ADMOBRequestInterstitialVideo(bool fail = false)
    {
        // Releasing the old ad first keeps a single interstitial and one set of handlers alive at
        // a time.
        DestroyInterstitial();

        // Offline, or after a failed load, no ad is created; interstitialBasedVideo stays null
        // until a delayed retry gets past this check.
        if(Application.internetReachability == NetworkReachability.NotReachable || fail)
        {
            AdsInstance.StartCoroutine(AdsInstance.ADMOBRequestInterstitialVideoEnum());
            return;
        }

        string adUnitId = androidInterstitial;
        interstitialBasedVideo = new InterstitialAd(adUnitId);
        interstitialBasedVideo.OnAdLoaded += ADMOBInterstitial_OnAdLoaded;
        interstitialBasedVideo.OnAdClosed += ADMOBInterstitial_OnAdClosed;
        interstitialBasedVideo.OnAdFailedToLoad += ADMOBInterstitialBasedVideo_OnAdFailedToLoad;
        interstitialBasedVideo.OnAdLeavingApplication += ADMOBInterstitialBasedVideo_OnAdLeavingApplication;
        interstitialBasedVideo.OnAdOpening += ADMOBInterstitialBasedVideo_OnAdOpening;
        
        AdRequest request = new AdRequest.Builder().Build();
        interstitialBasedVideo.LoadAd(request);
    }

    static void ADMOBInterstitialBasedVideo_OnAdOpening(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS", "Interstitial", "Opened");
        print("InterstitialBasedVideo_OnAdOpening event received");
    }

    static void ADMOBInterstitialBasedVideo_OnAdLeavingApplication(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS", "Interstitial", "LeavingApplication");
        print("InterstitialBasedVideo_OnAdLeavingApplication event received");
    }

    /// <summary>
    /// A load failure drops the ad and schedules a retry. Passing fail true skips the reachability
    /// check, so even when online it waits five seconds instead of requesting at once.
    /// </summary>
    static void ADMOBInterstitialBasedVideo_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Singletons.LogEvent("ADS", "Interstitial", "Failed");
        print("InterstitialBasedVideo_OnAdFailedToLoad event received");
        DestroyInterstitial();
        ADMOBRequestInterstitialVideo(true);
    }

    static void ADMOBInterstitial_OnAdLoaded(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS", "Interstitial", "Loaded");
        print("InterstitialVideoLoaded event received");
    }

    static void ADMOBInterstitial_OnAdClosed(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS", "Interstitial", "Closed");
        print("InterstitialVideoLoaded event closed");
        // A fresh interstitial is requested as soon as the shown one closes, so one is loading for
        // the next ShowAds.
        ADMOBRequestInterstitialVideo();
    }

    public static void DestroyInterstitial()
    {
        if (interstitialBasedVideo != null)
        {
            interstitialBasedVideo.OnAdLoaded -= ADMOBInterstitial_OnAdLoaded;
            interstitialBasedVideo.OnAdFailedToLoad -= ADMOBInterstitialBasedVideo_OnAdFailedToLoad;
            interstitialBasedVideo.OnAdLeavingApplication -= ADMOBInterstitialBasedVideo_OnAdLeavingApplication;
            interstitialBasedVideo.OnAdOpening -= ADMOBInterstitialBasedVideo_OnAdOpening;
            interstitialBasedVideo.OnAdClosed -= ADMOBInterstitial_OnAdClosed;
            interstitialBasedVideo.Destroy();
        }
        // Cleared in every case, so callers can test for null to know whether an ad exists.
        interstitialBasedVideo = null;
    }

    /// <summary>
    /// The same five-second retry as the interstitial helper, for the rewarded video.
    /// </summary>
    public IEnumerator ADMOBRequestRewardBasedVideoEnum()
    {
        yield return new WaitForSeconds(5);
        ADMOBRequestRewardBasedVideo(false);
    }

    /// <summary>
    /// Unlike the interstitial path, the shared singleton is reused rather than recreated, so
    /// rewardBasedVideo must already be set by ADMOBPrepareRewarded.
    /// </summary>
    public static void ADMOBRequestRewardBasedVideo(bool fail = false)
    {
        if(Application.internetReachability == NetworkReachability.NotReachable || fail)
        {
            AdsInstance.StartCoroutine(AdsInstance.ADMOBRequestRewardBasedVideoEnum());
            return;
        }

        string adUnitId = androidRewarded;
        // create new ad request
        AdRequest request = new AdRequest.Builder().Build();
        // load ad
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public static void ADMOBHandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
        Singletons.LogEvent("ADS", "Rewarded", "Loaded");
    }

    public static void ADMOBHandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Singletons.LogEvent("ADS", "Rewarded", "Failed");
        print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        // Any failure, whatever its message, leads to a retry five seconds later.
        ADMOBRequestRewardBasedVideo(true);
    }

    public static void ADMOBHandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS", "Rewarded", "Opened");
        print("HandleRewardBasedVideoOpened event received");
    }

    public static void ADMOBHandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS", "Rewarded", "Started");
        print("HandleRewardBasedVideoStarted event received");
    }

    public static void ADMOBHandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS", "Rewarded", "Closed");
        print("HandleRewardBasedVideoClosed event received");
        // Requests the next rewarded video right after one closes, so one can be ready for the
        // next ShowRewardedAds.
        ADMOBRequestRewardBasedVideo();
    }

    public static void ADMOBHandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
        // The network's amount and type are only printed; the coins credited come from
        // GetCommonReward.
        GetCommonReward("ADMOB");
    }

    /// <summary>
    /// Shared payout for all three ad sources. ID only prefixes the logged category; for example
    /// "UNITY" gives "UNITY ADS".
    /// </summary>
    public static void GetCommonReward(string ID)
    {
        Singletons.LogEvent(ID + " ADS", "Rewarded", " Completed");
        UserInventory inv = FindObjectOfType<UserInventory>();
        // Without a UserInventory in the scene nothing is credited or saved, although the
        // completion is still logged.
        if (inv != null)
        {
            UnityShop unityShop = FindObjectOfType<UnityShop>();
            // Looks up the "onShowVideo" consumable as the configured payout; its Number is the
            // coin amount.
            ShopItem MiProducto = unityShop.MyShopInventary.HasSomeOne(new ShopItem("onShowVideo", "CONSUMABLE", 0, string.Empty, string.Empty, 0, false));
            if (MiProducto != null)
            {
                // For example, an item with Number 5 adds 5 coins; when the item is absent the
                // fallback adds 1.
                inv.InventoryData.VirtualMoney += (MiProducto.Number);
            }
            else
            {
                inv.InventoryData.VirtualMoney += 1;
            }
            MessageBox.SendEnumSMS(null, ENUMSMS_TYPE.VIBRATE_COINS);
            // Saved right after crediting so the coins persist.
            inv.Save();
        }
    }

    public static void ADMOBHandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS", "Rewarded", "LeftApplication");
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    void UnityInitAds()
    {
        gameId = UnityAndroidGameId;
        // The second argument turns on Unity Ads test mode.
        Advertisement.Initialize(gameId, true);
    }

    protected static void UnityShowUnityAds()
    {
        GameSetup setup = FindObjectOfType<GameSetup>();
        if (setup != null)
        {
            if (setup.data.advertismentActivate)
            {
                // IsReady with no placement argument checks the default placement.
                if (Advertisement.IsReady())
                {
                    Singletons.LogEvent("UNITY ADS", "Show Ad Type", "Normal", 1);
                    var options = new ShowOptions();
                    options.resultCallback = UnityAdCallbackNonRewarded;
                    Advertisement.Show();
                }
            }
        }
    }

    /// <summary>
    /// Needs a GameSetup in the scene but, like the AdMob rewarded path, ignores
    /// advertismentActivate.
    /// </summary>
    protected static void UnityShowUnityRewardedAds()
    {
        string myplacementId = "rewardedVideoZone";
        GameSetup setup = FindObjectOfType<GameSetup>();
        if (setup != null)
        {
            if (Advertisement.IsReady())
            {
                Singletons.LogEvent("UNITY ADS", "Show Ad Type", "Rewarded");
                // The result callback decides the payout: only Finished reaches GetCommonReward.
                Advertisement.Show(new ShowOptions() { resultCallback = UnityAdCallback });
            }
        }
    }

    /// <summary>
    /// Maps each ShowResult to a log event under "Normal"; none of the cases grants coins.
    /// </summary>
    public static void UnityAdCallbackNonRewarded(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
            {
                Debug.Log("Failed");
                Singletons.LogEvent("UNITY ADS", "Normal", "Failed");
                break;

            }
            case ShowResult.Skipped:
            {
                Debug.Log("Skipped");
                Singletons.LogEvent("UNITY ADS", "Normal", "Skipped");
                break;
            }
            case ShowResult.Finished:
            {
                Singletons.LogEvent("UNITY ADS", "Normal", "Completed");
                break;
            }
        }
    }

    /// <summary>
    /// Rewarded counterpart. Failed and Skipped are only logged, while Finished pays out through
    /// GetCommonReward, which does its own logging.
    /// </summary>
    public static void UnityAdCallback(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                {
                    Debug.Log("Failed");
                    Singletons.LogEvent("UNITY ADS", "Rewarded", "Failed");
                    break;

                }
            case ShowResult.Skipped:
                {
                    Debug.Log("Skipped");
                    Singletons.LogEvent("UNITY ADS", "Rewarded", "Skipped");
                    break;
                }
            case ShowResult.Finished:
                {
                    GetCommonReward("UNITY");
                    break;
                }
        }
    }

    public static bool AreReadyRewardedAds()
    {
        // True when either network has a rewarded ad; the in-house ad is not considered here.
        return (rewardBasedVideo != null && rewardBasedVideo.IsLoaded()) || Advertisement.IsReady();
    }

    /// <summary>
    /// Returns true when the in-house video should be shown instead of a network ad. The chance is
    /// the Prize of the "FenvilinAdPriority" item, for example 0.3 gives about 30%.
    /// </summary>
    public static bool UseFenvilinAds()
    {
        UnityShop unityShop = FindObjectOfType<UnityShop>();
        ShopItem adPriorityItem = unityShop.MyShopInventary.HasSomeOne(new ShopItem("FenvilinAdPriority", "APPLICATION_SETTING", 0, string.Empty, string.Empty, 0, false));
        if (adPriorityItem != null)
        {
            if (AdsInstance.FenvilinAds != null)
            {
                float roll = Random.Range(0.0f, 1.0f);
                // Prize acts as a probability compared against a roll in [0, 1], so a Prize of 0
                // never passes.
                bool CanShow = roll < adPriorityItem.Prize;
                if (CanShow)
                {
                    bool justStart = false;
                    // The counters live in PlayerPrefs, so the daily cap survives restarts.
                    if (!PlayerPrefs.HasKey("NumTimes"))
                    {
                        PlayerPrefs.SetInt("NumTimes", 0);
                    }
                    if (!PlayerPrefs.HasKey("LastAdTime"))
                    {
                        PlayerPrefs.SetString("LastAdTime", DateTime.Now.ToString());
                        // justStart marks the very first successful roll ever, which shows the ad
                        // without touching NumTimes.
                        justStart = true;
                    }
                    int numTimes = PlayerPrefs.GetInt("NumTimes");
                    DateTime lastAdTime = DateTime.Parse(PlayerPrefs.GetString("LastAdTime"));
                    // Days counts whole 24-hour spans since LastAdTime, not calendar days.
                    if (DateTime.Now.Subtract(lastAdTime).Days >= 1 || justStart)
                    {
                        if (!justStart)
                        {
                            // The window restarts from now, and this show counts as the first of
                            // it.
                            PlayerPrefs.SetString("LastAdTime", DateTime.Now.ToString());
                            PlayerPrefs.SetInt("NumTimes", 1);
                        }
                        return true;
                    }
                    // Within a window, numTimes 0 and 1 each allow a show. The first window
                    // therefore gives three shows (justStart plus two), and each later window
                    // gives two (the reset plus one).
                    if (numTimes < 2)
                    {
                        PlayerPrefs.SetInt("NumTimes", numTimes + 1);
                        return true;
                    }
                }
            }     
        }
        return false;
    }

    public static void ShowRewardedAds()
    {
        // Starts the coroutine and returns at once; the caller gets no result, and any reward
        // arrives later through the ad callbacks.
        AdsInstance.StartCoroutine(ShowRewardedAdsEnu());
    }

    public static IEnumerator ShowRewardedAdsEnu()
    {
        // A request with a 10-second timeout serves as a connectivity check; any error ends the
        // call with no ad shown.
        UnityWebRequest ping = UnityWebRequest.Get("www.google.es");
        ping.timeout = 10;
        yield return ping.Send();
        if (!string.IsNullOrEmpty(ping.error))
        {
            ping.Dispose();
            yield break;
        }
        ping.Dispose();
        // Waits for AdPriority to be refreshed before a network is chosen.
        yield return AdsInstance.StartCoroutine(AdsInstance.LoadSettings());
        // The in-house ad takes precedence over both networks whenever the roll and the daily cap
        // allow it.
        if (UseFenvilinAds())
        {
            GameObject NewFenvilinAds = Instantiate(AdsInstance.FenvilinAds);
            PubliPlayer Player = NewFenvilinAds.GetComponent<PubliPlayer>();
            LocalizationMgr Loca = FindObjectOfType<LocalizationMgr>();
            if (Loca != null)
            {
                Player.publiWindow.SetDownloadButtonText(Loca.GetLocalizatedKey("DownloadNow"));
            }
            // Only the rewarded path subscribes FenvilinReward, so only it pays coins for the
            // in-house ad.
            Player.OnFinish += FenvilinReward;
            yield break;
        }
        bool ADMOB_READY = (rewardBasedVideo != null && rewardBasedVideo.IsLoaded());
        bool UNITYADS_READY = Advertisement.IsReady();
        // With both networks ready, AdPriority decides; with one ready, that one is used whatever
        // AdPriority says; with none, nothing is shown.
        if (ADMOB_READY && UNITYADS_READY)
        {
            switch (AdsInstance.AdPriority)
            {
                case ADPRIORITY.NONE:
                default:
                {
                    // Range with int bounds excludes the upper one, giving 0 or 1 as a coin flip
                    // between the networks.
                    int AdRandom = UnityEngine.Random.Range(0, 2);
                    if (AdRandom == 0)
                    {
                        ADMOBShowRewardedAd();
                    }
                    else
                    {
                        UnityShowUnityRewardedAds();
                    }
                    break;
                }
                case ADPRIORITY.UNITY_ADS:
                {
                    UnityShowUnityRewardedAds();
                    break;
                }
                case ADPRIORITY.ADMOB:
                {
                    ADMOBShowRewardedAd();
                    break;
                }
            }
        }
        else
        {
            if (ADMOB_READY)
            {
                ADMOBShowRewardedAd();
            }
            else if (UNITYADS_READY)
            {
                UnityShowUnityRewardedAds();
            }
        }
    }

    public static void ShowAds()
    {
        AdsInstance.StartCoroutine(ShowAdsEn());
    }

    public static IEnumerator ShowAdsEn()
    {
        GameSetup setup = FindObjectOfType<GameSetup>();
        UnityWebRequest ping = UnityWebRequest.Get("www.google.es");
        ping.timeout = 10;
        yield return ping.Send();
        if (!string.IsNullOrEmpty(ping.error))
        {
            ping.Dispose();
            yield break;
        }
        ping.Dispose();
        yield return AdsInstance.StartCoroutine(AdsInstance.LoadSettings());
        // The in-house interstitial also needs advertismentActivate, but UseFenvilinAds runs first
        // and still updates its daily counters when ads are off.
        if (UseFenvilinAds() && setup != null && setup.data.advertismentActivate)
        {
            // No OnFinish handler is attached here, so the in-house interstitial never grants
            // coins.
            GameObject NewFenvilinAds = Instantiate(AdsInstance.FenvilinAds);
            PubliPlayer Player = NewFenvilinAds.GetComponent<PubliPlayer>();
            LocalizationMgr Loca = FindObjectOfType<LocalizationMgr>();
            if (Loca != null)
            {
                Player.publiWindow.SetDownloadButtonText(Loca.GetLocalizatedKey("DownloadNow"));
            }
            yield break;
        }
        // Here AdMob readiness means the interstitial, not the rewarded video.
        bool ADMOB_READY = (interstitialBasedVideo != null && interstitialBasedVideo.IsLoaded());
        bool UNITYADS_READY = Advertisement.IsReady();
        // Same selection as ShowRewardedAdsEnu, but the chosen show method still shows nothing if
        // advertismentActivate is off.
        if (ADMOB_READY && UNITYADS_READY)
        {
            switch (AdsInstance.AdPriority)
            {
                case ADPRIORITY.NONE:
                default:
                {
                    int AdRandom = UnityEngine.Random.Range(0, 2);
                    if (AdRandom == 0)
                    {
                        ADMOBShowAd();
                    }
                    else
                    {
                        UnityShowUnityAds();
                    }
                    break;
                }
                case ADPRIORITY.UNITY_ADS:
                {
                    UnityShowUnityAds();
                    break;
                }
                case ADPRIORITY.ADMOB:
                {
                    ADMOBShowAd();
                    break;
                }
            }
        }
        else
        {
            if (ADMOB_READY)
            {
                ADMOBShowAd();
            }
            else if (UNITYADS_READY)
            {
                UnityShowUnityAds();
            }
        }
    }

    public static void FenvilinReward(PubliPlayer player, PubliPlayer.STATUS status)
    {
        // Unsubscribes first so later OnFinish events from this player cannot pay again.
        player.OnFinish -= FenvilinReward;
        switch (status)
        {
            case PubliPlayer.STATUS.Failed:
            {
                Debug.Log("Failed");
                Singletons.LogEvent("FENVILIN ADS", "Rewarded", "Failed");
                break;
            }
            case PubliPlayer.STATUS.Skipped:
            {
                Debug.Log("Skipped");
                Singletons.LogEvent("FENVILIN ADS", "Rewarded", "Skipped");
                break;
            }
            case PubliPlayer.STATUS.Finished:
            {
                GetCommonReward("FENVILIN");
                break;
            }
        }
    }
}
