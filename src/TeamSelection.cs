/*
 * Builds the team-selection map. Every database team but the first gets a shield placed by its map
 * coordinates, with unlocked teams tinted red. A coroutine then highlights random locked teams in
 * turn by scaling their shields up and down. The last one highlighted becomes the visitor against
 * the player's team before StartMenu loads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class TeamSelection : UIScreen {

    public RectTransform map;
    TeamsDataJSON TeamsData;
    public TeamDataJSON SelectedTeam;

    Dictionary<TeamDataJSON, Image> dictionary = new Dictionary<TeamDataJSON, Image>();
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        TeamsData = SetupFiles.TeamsDataBase;
        InitializeTeams();

        StartCoroutine(SelectRandom());
       
    }
    IEnumerator SelectRandom()
    {
        yield return new WaitForSeconds(1f);
        int nTimes = 0;
        // Int Random.Range excludes the upper bound, so 10 teams give 20 to 29 rounds. Each pick
        // is a locked team from index 1 on, never the one just shown.
        int maxTimes = UnityEngine.Random.Range(TeamsData.teams.Count * 2, TeamsData.teams.Count * 3);
        int index = 0;
        int lastTeam = -1;

        while (nTimes < maxTimes)
        {
            int currentTeam = 1;
            do
            {
                currentTeam = UnityEngine.Random.Range(1, TeamsData.teams.Count);
            }
            while (currentTeam == lastTeam || StoryModeData.Singleton.IsTeamUnblocked(TeamsData.teams[currentTeam].TeamName));
            lastTeam = currentTeam;
            TeamDataJSON team = TeamsData.teams[currentTeam];
            Vector3 finalScale = 2 * Vector3.one;
            Vector3 initialScale = Vector2.one;
            float timing = 0;
            // Lerp clamps its factor at 1, so the scale reaches finalScale exactly and the loop
            // ends, after about 0.2 s at 5 per second.
            while (dictionary[team].transform.localScale != finalScale)
            {
                dictionary[team].transform.localScale = Vector3.Lerp(initialScale, finalScale, timing);
                yield return new WaitForEndOfFrame();
                timing += Time.deltaTime * 5;
            }
            timing = 0;
            nTimes++;
            // The shield shrinks back for another round unless this was the last round or at most
            // one team remains; then this team is chosen.
            if (nTimes < maxTimes && StoryModeData.Singleton.RemainingTeams(TeamsData.teams) > 1)
            {
                while (dictionary[team].transform.localScale != initialScale)
                {
                    dictionary[team].transform.localScale = Vector3.Lerp(finalScale, initialScale, timing);
                    yield return new WaitForEndOfFrame();
                    timing += Time.deltaTime * 5;
                }
                index++;
                if (index >= TeamsData.teams.Count)
                {
                    index = 0;
                }
            }
            else
            {
                SelectedTeam = team;
                GameSetup setup = FindObjectOfType<GameSetup>();
                setup.data.MatchInfo.HomeTeam = StoryModeData.Singleton.MyTeam;
                setup.data.MatchInfo.VisitorTeam = team;
               

               
                yield return new WaitForSeconds(1f);

                nTimes =maxTimes;
                ScreenMgr.LoadScreen("StartMenu");
            }
        }
    }

	void InitializeTeams()
    {
        // Once every team is unlocked, the story is reset before shields are built and tinted.
        if(StoryModeData.Singleton.AllTeamsUnblocked(TeamsData.teams))
        {
            StoryModeData.Singleton.ResetStory();
        }
        int i = 0;
        foreach (TeamDataJSON team in TeamsData.teams)
        {
            // The first database entry gets no shield; random picks also start at index 1.
            if(i==0)
            { i++; continue; }
            Sprite sprite = LoadShield.LoadShieldSprite(team.ShieldPath);
            CreateShield(team.TeamName, sprite, team);
            if (StoryModeData.Singleton.IsTeamUnblocked(team.TeamName))
            {
                dictionary[team].color = Color.red;
            }
            i++;
        }
    }

    public void CreateShield(string name, Sprite sprite, TeamDataJSON data)
    {
        GameObject team = new GameObject(name);
        RectTransform teamRtran = team.AddComponent<RectTransform>();
        Image img = team.AddComponent<Image>();
        img.sprite = sprite;
        CanvasRenderer ren = team.AddComponent<CanvasRenderer>();
        team.transform.parent = map.transform;
        
        teamRtran.anchorMin = new Vector2(0, 1);
        teamRtran.anchorMax = new Vector2(0, 1);
        teamRtran.pivot = new Vector2(0.5f, 0.5f);
        // Shields are 50 units square scaled by the camera viewport width, e.g. 25 for a width of
        // 0.5.
        teamRtran.sizeDelta = 50 * Vector2.one * GetComponent<Canvas>().worldCamera.rect.width;
        teamRtran.localScale = Vector2.one;

        Vector3[] v = new Vector3[4];
        map.GetWorldCorners(v);

        Vector3 bottomLeft = v[0];
        Vector3 topLeft = v[1];
        Vector3 bottomRight = v[3];
        Vector3 topRight = v[2];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. Half the diagonal
        // with y flipped, added to the top-left corner, gives the map's centre.
        Vector3 center = (topRight - bottomLeft) / 2;
        center.y *= -1;
        center.z = 0;
        center = topLeft + center;
        float x = bottomRight.x - bottomLeft.x;
        float y = bottomLeft.y - topLeft.y;

        float coefProportion = 0.6881533f;
        // Coordinates are shifted so (0.5, 0.5) lands on the centre. x scales by the map width and
        // y by the width times coefProportion, inverted so larger y goes down. For (0.75, 0.25)
        // the offset is 0.25 width right and 0.25 × coefProportion × width up.
        Vector2 p = data.CoordinatesInMap - (0.5f * Vector2.one);
        Vector3 finalPos = center + new Vector3(p.x * x, -p.y * (x * coefProportion), 0);

        teamRtran.position = finalPos;
        // Dictionary.Add throws if the same team object is added twice.
        dictionary.Add(data, img);
    }

}
