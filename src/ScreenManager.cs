/*
 * Swaps UI screens by loading each one as a prefab from Resources, with Screens mapping a screen
 * name to its resource path. Start waits for team data, then shows a screen already in the scene
 * or picks one from PlayerPrefs flags, the story league state or the first Screens entry.
 * LoadCoroutine turns input off, hides the current screen and waits for it to reach Hidden, then
 * destroys it. It then instantiates the new screen, shows it, waits for Shown, and re-enables
 * input with StartOption selected.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Non-generic subclass used for the Screens map of screen names to Resources paths.
/// </summary>
[Serializable]
public class StringDictionary : SerializableDictionary<string, string>{ }

public class ScreenManager : SceneMailer {

	public delegate void ScreenMgrDelegate(ScreenManager mgr, UIScreen screen);
	public event ScreenMgrDelegate OnLoadScreen;
	public EventSystem system;
	public StandaloneInputModule inputModule;

	public bool BlockAnotherInputs = false;

	public Camera cameraMain;
	public UIScreen currentScreen;
	public UIScreen loadedScreen;
	public StringDictionary Screens = new StringDictionary();

	public bool LoadOnStart = true;

	protected override void Start() {
		base.Start();
		system = EventSystem.current;

		if (LoadOnStart)
		StartCoroutine(WaitToLoad());
	}

	private void OnEnable()
	{
		system = EventSystem.current;

		if (system != null && currentScreen != null)
			system.SetSelectedGameObject(currentScreen.StartOption);
	}

	private IEnumerator WaitToLoad()
	{
		// Polls once per frame until SetupFiles.TeamsDataBase is set; no screen is chosen before
		// that.
		while (SetupFiles.TeamsDataBase == null)
			yield return null;
		
		currentScreen = FindObjectOfType<UIScreen> ();
		if (currentScreen != null) {
			
			currentScreen.Show ();
		} 
		else {
			TeamsDataJSON tdata = SetupFiles.TeamsDataBase;
			
			// Only ForceToCredits is deleted here; the edit and shop keys stay in PlayerPrefs
			// after their screen loads.
			if (PlayerPrefs.HasKey ("ForceToCredits")) {
				LoadScreen ("Credits");
				PlayerPrefs.DeleteKey ("ForceToCredits");
			} else if (PlayerPrefs.HasKey ("ForceToEdit")) {
				LoadScreen ("EditTeam");
			} else if (PlayerPrefs.HasKey ("ForceToShop")) {
				LoadScreen ("Shop");
			} else {
				if (GameSetup.GameMode == GameSetup.GAME_MODE.STORY_MODE && GameSetup.LevelType == LevelData.LEVEL_TYPE.LEAGUE && StoryModeData.Singleton.League != null && StoryModeData.Singleton.League.HasBegan()) {
					LoadScreen ("League");
				} else {
					GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
					// Falls back to the first key the Screens enumerator yields, after clearing
					// the game mode.
					IEnumerator e = Screens.Keys.GetEnumerator ();
					e.MoveNext ();
					string screenName = e.Current as string;
					LoadScreen (screenName);
				}
				
			}
		}
	}
	public void LoadScreen(string menu) {
		// Unknown names are ignored: nothing is logged, hidden or loaded.
		if (Screens.ContainsKey(menu)) {
		
			Singletons.LogScreen("Screen:" + menu);

			if (BlockAnotherInputs)
			{

				SceneMail.SendSMS(new EnumSMS(this.transform, ENUMSMS_TYPE.MENU_OUT));

				// Collects every ScreenManager in the scene, this one included; HideAllCoroutine
				// clears the list and sends the matching MENU_IN message.
				Managers.AddRange(FindObjectsOfType<ScreenManager>());

				EnableAnotherCasters(false);
			}

			string path = Screens[menu];
			StartCoroutine(LoadCoroutine(path));
		}
	}

	public List<ScreenManager> Managers = new List<ScreenManager>();

	public void EnableAnotherCasters(bool yes)
	{
	}

	public void HideAll() {
		StartCoroutine(HideAllCoroutine());
	}

	public IEnumerator HideAllCoroutine() {
		if (currentScreen != null) 
			currentScreen.Hide();

		if (currentScreen != null) 
		{
			while (!currentScreen.IsHidden())
			{
				yield return new WaitForEndOfFrame();
			}

			Destroy(currentScreen.gameObject);

			SceneMail.SendSMS(new EnumSMS(this.transform, ENUMSMS_TYPE.MENU_IN));
			Managers.Clear();
		}
	}

	public IEnumerator LoadCoroutine(string path) {
		system = EventSystem.current;
		if (system != null) {
			// Input stays off for the whole swap, so neither the outgoing nor the incoming screen
			// reacts to clicks or navigation.
			system.enabled = false;
			system.gameObject.SetActive (false);
		}
		
		if (currentScreen != null) 
			currentScreen.Hide();

		if (currentScreen != null) 
		{
			
			
			// Waits for the animator callback to set HIDDEN; if the screen's animator never enters
			// Hidden, this loop keeps waiting.
			while (!currentScreen.IsHidden())
			{
				yield return new WaitForEndOfFrame();
			}
			
			Destroy(currentScreen.gameObject);
		}

		ResourceRequest request = Resources.LoadAsync<GameObject>(path);
		while (!request.isDone)
			yield return null;

		GameObject go = Instantiate (request.asset as GameObject);

		// GetComponentInChildren checks the root first, so a UIScreen on the prefab root gets the
		// manager reference.
		go.GetComponentInChildren<UIScreen>().ScreenMgr = this;

		Vector3 position = go.transform.localPosition;
		Vector3 scale = go.transform.localScale;
		Quaternion rotation = go.transform.localRotation;

		// Setting parent keeps the world position, so the next line resets it to place the screen
		// at the manager's origin.
		go.transform.parent = this.transform;
		go.transform.localPosition = Vector3.zero;

		currentScreen = go.GetComponent<UIScreen>();


		Canvas canvas = currentScreen.GetComponent<Canvas> ();
		if (canvas != null)
		{
			canvas.worldCamera = cameraMain;
		}


		if (OnLoadScreen != null)
		{
			OnLoadScreen(this, currentScreen);
		}


		if (currentScreen != null) 
			currentScreen.Show();
		
		// As with hiding, this depends on the new screen's animator reaching its Shown state.
		while (!currentScreen.IsShown())
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (system != null) 
		{
			system.enabled = true;
			system.gameObject.SetActive(true);
			// Selecting StartOption gives keyboard and gamepad navigation a starting point on the
			// new screen.
			system.firstSelectedGameObject = currentScreen.StartOption;
			system.SetSelectedGameObject(currentScreen.StartOption);

		}


		FindObjectOfType<BaseScene> ().lastSelection = currentScreen.StartOption;
	}
}
