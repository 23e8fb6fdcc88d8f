/*
 * Drives the friends' leaderboard panel. An animator's Activate and Enter booleans decide whether
 * the panel is available and whether it is shown. Score data flows from the FacebookAPI component
 * through CloudPHPServerMgr.ReadScoreData into OnAllScoresRead, which rebuilds the ScoreItem rows.
 * Activate follows login and connection state; Enter follows the settings input, the close button
 * and a stored preference. Animator state callbacks mark the panel open or closed, and Update sets
 * controller.AnotherFactor2 to 0 while the pointer is over or pressing the panel and to 1
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ScoreMgr : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

    public GameObject item;
    public Transform ScrollContent;

    FacebookAPI facebook;

    public float refreshTime = 5;

    public bool pressed = false;
    public bool enter = false;

    public Animator animator;
    /// <summary>
    /// Animator state behaviour whose enter callbacks for the OnHidden and OnEnter states set
    /// closed and trigger a refresh.
    /// </summary>
    protected BehaviourCallbacks UnityBehaviour;

    public CylinderController controller;
    public OnRecoverInternetConnectionMgr Connection;
    private float lastInput = 0;
	
	void Start () 
    {
        UnityBehaviour = animator.GetBehaviour<BehaviourCallbacks>();

        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHiddenEnter);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnEnter"), OnEnter);

        facebook = GameObject.FindObjectOfType<FacebookAPI>();

        // The panel is offered only when logged in with network access. The stored close
        // preference decides whether it starts open, and only an open start requests the friend
        // list.
        if(facebook.logged && Application.internetReachability != NetworkReachability.NotReachable)
        {
            facebook.OnRefreshData += new FacebookAPI.FaceBookAPIDelegate1Param(Facebook_OnRefreshData);
            animator.SetBool("Activate", true);

            if (PlayerPrefs.HasKey("CloseFacebook"))
            {
                animator.SetBool("Enter", false);
            }
            else
            {
                animator.SetBool("Enter", true);
                facebook.GetAppFriends();
            }
        }
        else
            animator.SetBool("Activate", false);


        Connection = FindObjectOfType<OnRecoverInternetConnectionMgr>();
        // Connection changes toggle only Activate and leave Enter as it was, so on recovery while
        // logged in the panel returns in its previous shown or hidden state.
        Connection.OnLostConnection += new OnRecoverInternetConnectionMgr.Callback(Connection_OnLostConnection);
        Connection.OnRecoverConnection += new OnRecoverInternetConnectionMgr.Callback(Connection_OnRecoverConnection);
	}
    public bool IsActive()
    {
        // The panel counts as active only when it is both available and entered.
        return animator.GetBool("Activate") && animator.GetBool("Enter");
    }
    void OnDestroy()
    {
        if (facebook != null)
            facebook.OnRefreshData -= new FacebookAPI.FaceBookAPIDelegate1Param(Facebook_OnRefreshData);

        if (Connection != null)
        {
            Connection.OnLostConnection -= new OnRecoverInternetConnectionMgr.Callback(Connection_OnLostConnection);
            Connection.OnRecoverConnection -= new OnRecoverInternetConnectionMgr.Callback(Connection_OnRecoverConnection);
        }
    }

    void Connection_OnRecoverConnection(OnRecoverInternetConnectionMgr onRecover)
    {
        if (facebook.logged)
        {
            animator.SetBool("Activate", true);
        }
    }

    void Connection_OnLostConnection(OnRecoverInternetConnectionMgr onRecover)
    {
        animator.SetBool("Activate", false);
    }

    public void OnPointerDown(PointerEventData data)
    {
        pressed = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        enter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        enter = false;
    }

    /// <summary>
    /// Every call ends by unsubscribing once. The friend-list case subscribes again first, so after
    /// a friend-list result the subscription count is unchanged, and after any other type it drops
    /// by one.
    /// </summary>
    void Facebook_OnRefreshData(FacebookAPI.QUERY_TYPE type, FacebookAPI api, FacebookGameData data)
    {
        switch (type)
        {
            case FacebookAPI.QUERY_TYPE.APP_SCORE_READ:
                break;
            case FacebookAPI.QUERY_TYPE.GET_FRIEND_LIST:
                {
                    api.OnRefreshData += new FacebookAPI.FaceBookAPIDelegate1Param(Facebook_OnRefreshData);
                    CloudPHPServerMgr.ReadScoreData(api, api.data.user, OnReadScoreData, null, null);
                }
                break;
            case FacebookAPI.QUERY_TYPE.GET_INVITABLE_LIST:
                break;
            case FacebookAPI.QUERY_TYPE.SEND_REQUEST:
                break;
        }

        api.OnRefreshData -= new FacebookAPI.FaceBookAPIDelegate1Param(Facebook_OnRefreshData);
    }

    public void OnReadScoreData(List<Score> score, object data)
    {
        OnAllScoresRead(score);
    }

    /// <summary>
    /// Reached on each entry into the OnEnter state, so the list reloads every time the panel
    /// opens.
    /// </summary>
    void Refresh()
    {
        if(facebook!= null && facebook.logged)
        {
            facebook.OnRefreshData += new FacebookAPI.FaceBookAPIDelegate1Param(Facebook_OnRefreshData);
            CloudPHPServerMgr.ReadScoreData(facebook, facebook.data.user, OnReadScoreData, null, null);
        }
    }

    private bool isItemInList(List<Score> list, Score score)
    {
        foreach (var elem in list)
        {
            // Matches by user id and skips entries where either score or user is null.
            if (elem != null && score != null && elem.user != null && score.user != null && elem.user.id == score.user.id)
            {
                return true;
            }  
        }
        return false;
    }

    void Clear(List<Score> ScoreList) 
    {
        ScoreItem[] scores = GetComponentsInChildren<ScoreItem>();

        for (int i = 0; i < scores.Length; i++)
        {
            // A row whose user is absent from the new list removes that user's texture when
            // destroyed; users still listed keep theirs.
            scores[i].CleanTexture = !isItemInList(ScoreList, scores[i].score);
            // Destroys the row's parent, because each ScoreItem sits on a child of the
            // instantiated item.
            Destroy(scores[i].transform.parent.gameObject);
        }
    }

    void OnAllScoresRead(List<Score> AllScores)
    {
        // An empty result deactivates the panel object, but Enter is still set below.
        if (AllScores.Count == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Clear(AllScores);

            int i = 1;
            bool friendsRequested = false;

            // Sorts by descending score. For example, Item1 30 and Item2 50 give 50 - 30 = 20 > 0,
            // which places 50 first.
            AllScores.Sort(OrderByPoints);

            foreach (Score score in AllScores)
            {
                GameObject obj = Instantiate(item);

                obj.SetActive(true);

                ScoreItem scoreItem = obj.GetComponentInChildren<ScoreItem>();

                if(score.user == null)
                {
                    // An unknown user triggers at most one friend-list request per rebuild; the
                    // row is skipped and rank i does not advance.
                    if (!friendsRequested)
                    {
                        friendsRequested = true;
                        facebook.GetAppFriends();
                    }
                    continue;
                }

                // The logged-in user's score is bound to that user's own data object; other scores
                // are looked up in the friends list.
                bool isUser = facebook.data.user.id == score.user.id;

                if (isUser)
                {
                    score.user = facebook.data.user;
                }
                else
                {
                    score.user = facebook.data.GetUserInList(facebook.data.friends, score.user);
                }

                if (score.user == null)
                {
                    if (!friendsRequested)
                    {
                        friendsRequested = true;
                        facebook.GetAppFriends();
                    }
                    continue;
                }

                scoreItem.ParentTransform = ScrollContent.parent.GetComponent<RectTransform>();
                obj.transform.SetParent(ScrollContent);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.identity;

                // Rank labels start at 1 and count only placed rows.
                scoreItem.SetInfo(isUser, i.ToString(), score);
                i++;
            }
        }
        animator.SetBool("Enter", true);
    }
    public static int OrderByPoints(Score Item1, Score Item2)
    {
        return Item2.score - Item1.score;
    }

    public void OnPressClose()
    {
        this.CancelInvoke();

        animator.SetBool("Enter", false);
    }

    public void Show()
    {
        // Toggles Enter and stores the choice, so a panel closed here starts closed on the next
        // Start.
        bool enter = !animator.GetBool("Enter");

        if(enter)
        {
            PlayerPrefs.DeleteKey("CloseFacebook");
        }else
        {
            PlayerPrefs.SetInt("CloseFacebook", 1);
        }

        animator.SetBool("Enter", enter);
    }

    void OnEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        pressed = false;
        controller.AnotherFactor2 = 1;
        Refresh();
        closed = false;
    }

    /// <summary>
    /// True while the panel is hidden; it starts true until the OnEnter state is first reached.
    /// </summary>
    bool closed = true;

    void OnHiddenEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        closed = true;
        controller.AnotherFactor2 = 1;
    }

    void Update()
    {
        if (SystemWindow.GetCurrentWindowNumber() == 0 && UIScreen.GetCurrentWindowNumber() == 0)
        {
            // lastInput holds the previous frame's axis value, so Show fires only on the frame the
            // settings input leaves zero, not while it is held.
            if (lastInput == 0 && Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SETTINGS]) != 0)
            {
                Show();
            }
        }

        if (closed)
        {
            controller.AnotherFactor2 = 1;
            // The axis is recorded before the early return so edge detection keeps working while
            // the panel is closed.
            lastInput = Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SETTINGS]);
            return;
        }

        if (pressed)
        {
            // pressed is cleared here once the left mouse button is up, since OnPointerUp leaves
            // it set.
            if (!Input.GetMouseButton(0))
            {
                pressed = false;
            }
        }

       // For example, hovering gives enter true and a factor of 0; leaving with the button
       // released gives 1.
       controller.AnotherFactor2 = !pressed && !enter ? 1 : 0;

        lastInput = Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SETTINGS]);
    }
}
