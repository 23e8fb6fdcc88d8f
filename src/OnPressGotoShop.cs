/*
 * Saves the origin under ForceToShop in PlayerPrefs, then loads the MainMenu scene from the
 * cylinder or the Shop screen from the league.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnPressGotoShop : MonoBehaviour {

	public FROMWHERE fromWhere = FROMWHERE.FROMCYLINDER;

	public void OnPress()
	{
		PlayerPrefs.SetInt ("ForceToShop", (int)fromWhere);
		switch (fromWhere) 
		{
		case FROMWHERE.FROMCYLINDER:
			FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
			break;
		case FROMWHERE.FROMLEAGUE:
			FindObjectOfType<ScreenManager>().LoadScreen("Shop");
			break;
		}
	}
}
