/*
 * Shows a team shield sprite chosen by type: the home or visitor team of the current match, or the
 * story-mode team.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadShield : MonoBehaviour
{
	public TEAM_TYPE type;

	public enum TEAM_TYPE
	{
		OWNER = 0,
		VISITOR = 1,
		PLAYER = 2
	}

	/// <summary>
	/// Looks up a preloaded sprite in SetupFiles by the path's file name without extension, so
	/// folder and extension are ignored. Returns null when there is no SetupFiles object or no such
	/// key.
	/// </summary>
	public static Sprite LoadShieldSprite (string Path)
	{
		string key = System.IO.Path.GetFileNameWithoutExtension (Path);
		SetupFiles setupFilesComp = FindObjectOfType<SetupFiles> ();
		if (setupFilesComp != null && setupFilesComp.spritesDict.ContainsKey (key)) {
			return setupFilesComp.spritesDict [key];
		}
		return null;
	}

	// Use this for initialization
	void Start ()
	{
		GameSetup gameSetup = FindObjectOfType<GameSetup> ();

		string path = string.Empty;
		switch (type) {
		case TEAM_TYPE.OWNER:
			path = gameSetup.data.MatchInfo.HomeTeam.ShieldPath;
				break;
		case TEAM_TYPE.VISITOR:
			path = gameSetup.data.MatchInfo.VisitorTeam.ShieldPath;
				break;
		case TEAM_TYPE.PLAYER:
			path = StoryModeData.Singleton.MyTeam.ShieldPath;
			break;
		}

		Sprite sprite = LoadShieldSprite (path);
		if (sprite != null) {
			GetComponent <Image> ().sprite = sprite;
		}
	}
}
