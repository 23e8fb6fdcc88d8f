using UnityEngine;
using UnityEngine.UI;

public class TeamButton : MonoBehaviour
{

    public string ReferenceTeam;

    public Transform Selection;

    public Image blockImg;

	void Start ()
    {
        if (blockImg != null)
        {
            // The block image is shown while the team is still locked.
            blockImg.gameObject.SetActive(!StoryModeData.Singleton.IsTeamUnblocked(ReferenceTeam));
        }
	}

    public void OnPress()
    {
        Selection.transform.position = transform.position;
    }
}
