/*
 * Fills one row of a league standings table from a TeamDataLeague entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamClassification : MonoBehaviour
{
    public Text TeamName;
    public Text Played;
    public Text Won;
    public Text Tied;
    public Text Lose;

    public Text Points;

    public Text MyGoals;
    public Text AnotherGoals;

    public Transform NextNode;

    public Color UserColor;
    public Color IAColor;

    public void SetTeamData(TeamDataLeague team)
    {
        if (team == null)
            return;
        // Team index 0 is the user's own team and shows the story-mode team name; other indexes
        // read their name from the team database. A null team leaves the row unchanged.
        TeamName.text = (team.TeamIndex == 0) ? StoryModeData.Singleton.MyTeamName.ToUpper() : SetupFiles.TeamsDataBase.teams[team.TeamIndex].TeamName.ToUpper();

        Played.text= team.TotalMatchesPlayed.ToString(); 
        Won.text = team.MatchesWon.ToString();
        Tied.text = team.MatchesTied.ToString();
        Lose.text = team.MatchesLose.ToString();
        Points.text = team.Points.ToString();

        MyGoals.text = team.MyGoals.ToString();
        AnotherGoals.text = team.AnotherGoals.ToString();
    }
}
