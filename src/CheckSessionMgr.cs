using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Networking;
#if UNITY_STORE
public class CheckSessionMgr : MonoBehaviour
{
    FacebookAPI api;
    private bool waiting;
    public float currentTimer;
    public float waitTime = 5.0f;
    protected AnotherSession anotherSession;
	// Use this for initialization
	void Start () {
        api = FindObjectOfType<FacebookAPI>();
        waiting = false;
        this.enabled = false;
        anotherSession = FindObjectOfType<AnotherSession>();
	}
    public void OnCheckMac(string MAC, object data)
    {  
        waiting = false;
        if (MAC == "NULL") return;
        string HwAddress = CloudPHPServerMgr.GetUniqueIdentifier();
        if (MAC == HwAddress)
        {
            return;
        }
       this.enabled = false;
       anotherSession.Init();
    }
    public void OnConnectionError(string errorSMS, object data)
    {
        waiting = false;
    }
	// Update is called once per frame
	void Update () {
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME) return;
        if (api != null && api.logged && Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (currentTimer == 0 && !string.IsNullOrEmpty(api.data.user.id))
            {
                waiting = true;
                currentTimer = waitTime;
                CloudPHPServerMgr.CheckMac(this,api.data.user, new CloudPHPServerMgr.OnCheckMac(OnCheckMac), new CloudPHPServerMgr.OnConnectionError(OnConnectionError), null);
            }
        }
        if (!waiting && currentTimer > 0)
        {
            currentTimer -= Time.deltaTime;
            if (currentTimer < 0) currentTimer = 0;
        }
	}
}
#endif
