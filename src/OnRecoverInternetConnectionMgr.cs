/*
 * Watches internet reachability each frame and raises OnRecoverConnection when it returns or
 * OnLostConnection when it is lost. On recovery, a logged-in Facebook session logs in again and
 * story data is saved.
 */
using UnityEngine;

public class OnRecoverInternetConnectionMgr : MonoBehaviour {
    public NetworkReachability lastRecheability;
    public delegate void Callback(OnRecoverInternetConnectionMgr onRecover);

    public event Callback OnRecoverConnection;
    public event Callback OnLostConnection;

    FacebookAPI     facebookApi;
    LoadingScreen   loading;

    void Awake()
    {
        facebookApi = FindObjectOfType<FacebookAPI>();
        lastRecheability = Application.internetReachability;
        loading = FindObjectOfType<LoadingScreen>();
    }

    void OnRecoverInternetConnection()
    {
        if (OnRecoverConnection != null)
            OnRecoverConnection(this);
        if (facebookApi != null && facebookApi.logged)
        {
            facebookApi.DoLoggingIn();
            StoryModeData.Singleton.Save();
        }
    }


    void Update () {

        // During the intro, while loading is unfinished or in game, checks are skipped and the
        // stored state is not updated, so a change in that time is reported on the first checked
        // frame.
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_INTRO || (loading != null && !loading.HasLoaded)
            || BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME)
        {
            return;
        }
        if (lastRecheability == NetworkReachability.NotReachable
            && Application.internetReachability != NetworkReachability.NotReachable)
        {
            OnRecoverInternetConnection();
        }
        else if (lastRecheability != NetworkReachability.NotReachable
            && Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (OnLostConnection!=null)
                OnLostConnection(this);
        }
        lastRecheability = Application.internetReachability;
	}
}
