using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

public class LivesMgr : MonoBehaviour
{
	public Text Timmming;
	public Text Lives;
	public Button BuyLivesButton;
	public ScreenManager mgr;
	public Button button;
	private LocalizationMgr localization;
	public MessageBox SceneMail;
	public Image img;
	private BuyLives toldBuyScreen;

	/// <summary>
	/// Minutes needed to regain one life; LivesData also uses it.
	/// </summary>
	public static int numMinutsperLive = 240;

	void Awake ()
	{
	}
	// Use this for initialization
	void Start ()
	{
		BaseScene baseScene = FindObjectOfType<BaseScene> ();
		SceneMail = baseScene.Mail;

		localization = FindObjectOfType<LocalizationMgr> ();
	}

	// Applies the lives earned since the last loss and shows the lives and the time to the next one.
	void Update ()
	{
		LivesData data = StoryModeData.Singleton.livesData;
		float remainingTime = 0;
		int earned = data.GetLivesSinceLastLostLive (ref remainingTime);
		if (earned > 0) {
			data.LastLostLive = System.DateTime.Parse (data.LastLostLive).AddMinutes (earned * numMinutsperLive).ToString ();
			for (int i = 0; i < earned && data.nLives < StoryModeData.MaxLives; i++)
				IncreaseOneLive ();
		}
		// Full lives close the buy screen that mgr shows, told once it listens: opened at full lives, or filled by a purchase or the time.
		BuyLives buyScreen = mgr != null ? mgr.currentScreen as BuyLives : null;
		if (data.nLives >= StoryModeData.MaxLives && buyScreen != null && buyScreen != toldBuyScreen && SceneMail.IsRegistered (buyScreen.transform)) {
			toldBuyScreen = buyScreen;
			SceneMail.SendSMS (new EnumSMS (transform, ENUMSMS_TYPE.MAX_LIVES_REACHED));
		}
		Lives.text = data.nLives.ToString ();
		Timmming.text = string.IsNullOrEmpty (data.LastLostLive) ? string.Empty : System.TimeSpan.FromSeconds ((int)remainingTime).ToString ();
	}

	void OnDestroy ()
	{
	}

	public static void RemoveOneLive ()
	{
		LivesData data = StoryModeData.Singleton.livesData;
		// The refill timer starts when the first life is lost from full lives.
		if (data.nLives == StoryModeData.MaxLives) {
			data.LastLostLive = System.DateTime.Now.ToString ();
		}
		data.nLives--;
		StoryModeData.Singleton.Save ();
	}

	public static void IncreaseOneLive ()
	{
		LivesData data = StoryModeData.Singleton.livesData;
		data.nLives++;
		
		// Keeps lives within 0..MaxLives even if already full.
		data.nLives = Mathf.Clamp (data.nLives, 0, StoryModeData.MaxLives);
		
		if (data.nLives == StoryModeData.MaxLives) {
			// At full lives the refill timer is cleared so no more lives accrue.
			data.LastLostLive = null;
		}
		
		StoryModeData.Singleton.livesData = data;
		
		StoryModeData.Singleton.Save ();
	}

	public static void IncreaseAllLive ()
	{
		LivesData data = StoryModeData.Singleton.livesData;
		data.nLives = StoryModeData.MaxLives;
		
		data.nLives = Mathf.Clamp (data.nLives, 0, StoryModeData.MaxLives);
		
		if (data.nLives == StoryModeData.MaxLives) {
			data.LastLostLive = null;
		}
		
		StoryModeData.Singleton.livesData = data;
		
		StoryModeData.Singleton.Save ();
	}

	public void OnPressBuy ()
	{
		// Clearing selection and toggling the button resets its highlighted state before leaving
		// the screen.
		EventSystem.current.SetSelectedGameObject (null);
		button.enabled = false;
		button.enabled = true;
		if (mgr != null)
			mgr.LoadScreen ("BuyLives");
	}
}
