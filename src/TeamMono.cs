/*
 * Sets up the map shield for the team at index in the teams database. The object hides itself when
 * index is out of range; otherwise it loads the shield, then greys out and marks locked teams.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(OnHighLighted))]
public class TeamMono : MonoBehaviour {

    public int index;
    public OnHighLighted onHightLighted;
    public Sprite sprite;
    Image image;
    public Image Blocked;
    public TeamDataJSON teamData;

    public bool isBlocked;

    public void Awake()
    {
        onHightLighted = GetComponent<OnHighLighted>();
        if (index >= SetupFiles.TeamsDataBase.teams.Count)
        {
            gameObject.SetActive(false);
            return;
        }

        teamData = SetupFiles.TeamsDataBase.teams[index];
        sprite = LoadShield.LoadShieldSprite(teamData.ShieldPath);

        image = GetComponent<Image>();
        image.sprite = sprite;


        // isBlocked is the inverse of the story mode's unblocked check and drives both the Blocked
        // overlay and the grey tint.
        bool unBlocked = StoryModeData.Singleton.IsTeamUnblocked(teamData.TeamName);
        isBlocked = !unBlocked;

        Blocked.gameObject.SetActive(!unBlocked);
        if (unBlocked == false)
        {
            image.color = Color.gray;
        }

    }

}
