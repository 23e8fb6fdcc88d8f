using UnityEngine;
using UnityEngine.SceneManagement;

public class OnPressGotoMatch : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnGoBackFromLeague()
	{
		FindObjectOfType<LoadingScreen>().Load("Map", true);
	}

	public void OnGoBack()
	{
		// The game mode is cleared only on this path, while OnGoBackFromLeague leaves it
		// unchanged.
		GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
		FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
	}

	public void OnPress()
	{
		FindObjectOfType<LoadingScreen>().Load("Match", true);
	}
}
