/*
 * Saves the origin under ForceToEdit in PlayerPrefs, then loads the MainMenu scene from the
 * cylinder or the EditTeam screen from the league.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnPressGotoEdit : MonoBehaviour
{
	public FROMWHERE fromWhere = FROMWHERE.FROMCYLINDER;

	public void OnPress()
	{
		PlayerPrefs.SetInt ("ForceToEdit", (int)fromWhere);
		switch (fromWhere) 
		{
		case FROMWHERE.FROMCYLINDER:
			FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
			break;
		case FROMWHERE.FROMLEAGUE:
			FindObjectOfType<ScreenManager>().LoadScreen("EditTeam");
			break;
		}
	}
}
