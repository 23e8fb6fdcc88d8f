using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's wrapper of the Facebook sign-in. It keeps the login state and the user's data and
/// tells the screens about each step through its events.
/// </summary>
public class FacebookAPI : MonoBehaviour
{
    public enum QUERY_TYPE
    {
        APP_SCORE_READ,
        GET_FRIEND_LIST,
        GET_INVITABLE_LIST,
        SEND_REQUEST,
        PERMISSION_RETRIEVE
    }

    public delegate void FaceBookAPIDelegate(FacebookAPI api);

    public delegate void FaceBookAPIErrorDelegate(FacebookAPI api, string error);

    public delegate void FaceBookAPIDelegate1Param(QUERY_TYPE type, FacebookAPI api, FacebookGameData data);

    [Serializable]
    class UserList
    {
        public List<User> data;
    }

    // A login attempt starts.
    public event FaceBookAPIDelegate OnTryLog;
    // Facebook accepted the login; the user's data is still being read.
    public event FaceBookAPIDelegate OnSignIn;
    // Logged in and the user's data read.
    public event FaceBookAPIDelegate OnLogged;
    public event FaceBookAPIDelegate OnLoggOut;
    public event FaceBookAPIDelegate OnCancelIn;
    public event FaceBookAPIErrorDelegate OnError;
    public event FaceBookAPIDelegate1Param OnRefreshData;

    public bool logged = false;
    public FacebookGameData data = new FacebookGameData();
    // The raw text of the last answer.
    public string text;

    void Awake()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete);
        }
    }

    void OnInitComplete()
    {
        // A session kept from an earlier run counts as a login.
        if (FB.IsLoggedIn && !logged)
        {
            SignIn();
        }
    }

    public void DoLoggingIn()
    {
        if (OnTryLog != null)
            OnTryLog(this);
        if (FB.IsInitialized)
        {
            LogIn();
        }
        else
        {
            FB.Init(LogIn);
        }
    }

    void LogIn()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, OnLoginResult);
    }

    void OnLoginResult(ILoginResult result)
    {
        text = result.RawResult;
        if (result.Cancelled)
        {
            logged = false;
            if (OnCancelIn != null)
                OnCancelIn(this);
        }
        else if (!string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
        {
            logged = false;
            RaiseError(result.Error);
        }
        else
        {
            SignIn();
        }
    }

    void SignIn()
    {
        logged = true;
        if (OnSignIn != null)
            OnSignIn(this);
        FB.API("/me?fields=id,name,picture", HttpMethod.GET, OnMeResult);
    }

    void OnMeResult(IGraphResult result)
    {
        text = result.RawResult;
        if (!string.IsNullOrEmpty(result.Error))
        {
            RaiseError(result.Error);
            return;
        }
        data.user = JsonUtility.FromJson<User>(result.RawResult);
        data.user.LoadPicture(this);
        if (OnLogged != null)
            OnLogged(this);
    }

    /// <summary>
    /// Logs out without telling anyone and forgets the user.
    /// </summary>
    public void DoLogOut()
    {
        FB.LogOut();
        logged = false;
        data.user.RemoveTexture();
        data = new FacebookGameData();
    }

    public void DoLoggingOut()
    {
        DoLogOut();
        if (OnLoggOut != null)
            OnLoggOut(this);
    }

    /// <summary>
    /// Reads the friends that play the game; OnRefreshData reports GET_FRIEND_LIST.
    /// </summary>
    public void GetAppFriends()
    {
        FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, OnFriendsResult);
    }

    void OnFriendsResult(IGraphResult result)
    {
        text = result.RawResult;
        if (!string.IsNullOrEmpty(result.Error))
        {
            RaiseError(result.Error);
            return;
        }
        UserList list = JsonUtility.FromJson<UserList>(result.RawResult);
        data.friends = list != null && list.data != null ? list.data : new List<User>();
        if (OnRefreshData != null)
            OnRefreshData(QUERY_TYPE.GET_FRIEND_LIST, this, data);
    }

    /// <summary>
    /// Sends an app request to the given ids; OnRefreshData reports SEND_REQUEST with the answer in text.
    /// </summary>
    public void InviteToFriends(string message, string title, List<string> ids)
    {
        FB.AppRequest(message, ids, null, null, null, string.Empty, title, OnAppRequestResult);
    }

    void OnAppRequestResult(IAppRequestResult result)
    {
        text = result.RawResult;
        if (!string.IsNullOrEmpty(result.Error))
        {
            RaiseError(result.Error);
            return;
        }
        if (result.Cancelled)
        {
            if (OnCancelIn != null)
                OnCancelIn(this);
            return;
        }
        if (OnRefreshData != null)
            OnRefreshData(QUERY_TYPE.SEND_REQUEST, this, data);
    }

    void RaiseError(string error)
    {
        Debug.Log("Facebook error: " + error);
        if (OnError != null)
            OnError(this, error);
    }
}
