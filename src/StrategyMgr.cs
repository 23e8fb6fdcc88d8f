/*
 * Shows the selected team tactic on a UI board. Start builds a 5 by 10 grid of colored cubes over
 * this RectTransform, then places three sets of markers on grid cells that TeamTactics picks for
 * the tactic: the plain set plus the A and D sets. It also draws a line from each plain marker
 * toward its A and D markers. NextTactic and PrevTactic change the tactic stored in StoryModeData,
 * save it, and start a coroutine that moves the markers to their new cells while redrawing the
 * lines every frame. Each line gets its own material, tracked in materials so it can be destroyed
 * with the lines and in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class StrategyMgr : MonoBehaviour
{
    public Material lineMaterial;

    /// <summary>
    /// Every material that DrawLine instantiates ends up here, and DestroyMaterials frees them,
    /// because an instantiated material is not released when its LineRenderer object is destroyed.
    /// </summary>
    public List<Material> materials = new List<Material>();

    /// <summary>
    /// Indexed in step with players, playersA and playersD, so SetSelected needs each of these
    /// lists to have at least as many entries as players.
    /// </summary>
    public List<Animator> Selection = new List<Animator>();

    public Text StrategyName;

    public List<Transform> players = new List<Transform>();
    public List<Transform> playersA = new List<Transform>();
    public List<Transform> playersD = new List<Transform>();

    /// <summary>
    /// Grid cells in row-major order from the rect's xMin, yMin corner: index = row * 5 + column,
    /// so region 7 is row 1, column 2.
    /// </summary>
    public List<Transform> Regions = new List<Transform>();

    public Transform LinesParent;

    TeamTactics.TACTICS SelectedTactic;

    LocalizationMgr localization;

    public Canvas m_Canvas;

    // Use this for initialization
    void Start ()
    {
        localization = FindObjectOfType<LocalizationMgr>();

        CreateRegions();
        // Highlights entry 0 at startup.
        SetSelected("0");

        // Places the markers for the saved tactic at once, with no animation.
        SetStrategyImmediate(StoryModeData.Singleton.SelectedTactic);
	}

    void DestroyMaterials()
    {
        for (int i = 0; i < materials.Count; i++)
        {
            Destroy(materials[i]);
        }
        materials.Clear();
        materials.TrimExcess();
    }

    public void SetSelected(string indexstr)
    {
        // int.Parse throws on text that is not a number; an index with no matching entry simply
        // clears every selection.
        int index = int.Parse(indexstr);
        for (int i = 0; i < players.Count; ++i)
        {
            Selection[i].SetBool("selected", index == i);
            players[i].GetComponent<Animator>().SetBool("selected", index == i);
            playersA[i].GetComponent<Animator>().SetBool("selected", index == i);
            playersD[i].GetComponent<Animator>().SetBool("selected", index == i);
        }
    }

    public void NextTactic()
    {
        int t = (int)StoryModeData.Singleton.SelectedTactic;
        // Steps the tactic by 3 and wraps past T_COUNT; with a T_COUNT of 6, for example, 4 + 3 =
        // 7 wraps to 1. A single subtraction is enough only while T_COUNT is at least 3.
        t += 3;
        if (t >= (int)TeamTactics.TACTICS.T_COUNT)
            t -= (int)TeamTactics.TACTICS.T_COUNT;

        StoryModeData.Singleton.SelectedTactic = (TeamTactics.TACTICS)t;
        SetStrategy((TeamTactics.TACTICS)t);
        StoryModeData.Singleton.Save();
    }

    public void PrevTactic()
    {
        int t = (int)StoryModeData.Singleton.SelectedTactic;
        t -= 3;
        // Mirror of NextTactic: with a T_COUNT of 6, 1 - 3 = -2 becomes 6 + (-2) = 4.
        if (t < 0)
            t = (int)TeamTactics.TACTICS.T_COUNT + t;

        StoryModeData.Singleton.SelectedTactic = (TeamTactics.TACTICS)t;
        SetStrategy((TeamTactics.TACTICS)t);
        StoryModeData.Singleton.Save();
    }

    public Transform GetRegionTransform(int index)
    {
        // Returns null for any index outside 0..Regions.Count-1.
        if ( index >= 0 && index < Regions.Count)
            return Regions[index];

        return null;
    }

    void CreateRegions()
    {
        int cols = 5;
        int rows = 10;
        float z = -5f;

        RectTransform Rtransform = GetComponent<RectTransform>();

        Vector2 size = Application.isEditor ? CylinderController.GetMainGameViewSize() : new Vector2(Screen.width, Screen.height);
        size.x *= m_Canvas.worldCamera.rect.width;
        size.y *= m_Canvas.worldCamera.rect.height;

        // Cell size comes from the rect; for example, a 500 by 1000 rect gives 100 by 100 cells.
        float width = (1.0f * Rtransform.rect.size.x) / (float)cols;
        float height = (1.0f * Rtransform.rect.size.y) / (float)rows;

        // Half-cell shifts put each cube's center in the middle of its cell, so the first center
        // lands at xMin + width/2, yMin + height/2.
        float shiftY = -height * 0.5f;
        float shiftX = -width * 0.5f;

        // All cubes are grouped under one child of this transform, at zero local offset and unit
        // scale.
        GameObject holder = new GameObject("Regions");
        holder.transform.parent = gameObject.transform;
        holder.transform.localPosition = Vector3.zero;
        holder.transform.localScale = Vector3.one;

        int index = 0;
        for (float j= 0; j < rows; ++j)
        {
            float posY = Rtransform.rect.yMin - shiftY;
            posY += j * height;
            for (float i= 0; i < cols; ++i)
            {
                float posX = Rtransform.rect.xMin - shiftX;
                posX += i * width;
                Vector3 pos = Vector3.zero;
                pos.x = posX;
                pos.y = posY;
                pos.z = z;

                GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);

                // Tint by position: red grows with the row, green with the column, and blue stays
                // at 1. For example, row 0, column 4 gives (0.1, 1, 1).
                float vr = 1f * (j + 1) / (float)(rows);
                float vg = 1f * (i + 1) / (float)(cols);

                go.GetComponent<Renderer>().material.color = new Color(vr, vg, 1f);

                go.name = "Region:" + index;
                go.transform.parent = holder.transform;
                go.transform.localPosition = pos;
                // The cube is thin on its local Y; rotating it 90 degrees about X turns that thin
                // axis toward Z, so the cell lies in the XY plane at z = -5 with the cell's width
                // and height.
                go.transform.localScale = new Vector3(width, 10/1000f , height);
                go.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

                // Removes the collider that CreatePrimitive adds to the cube.
                Destroy(go.GetComponent<Collider>());

                index++;

                Regions.Add(go.transform);
            }
        }
    }

    public void SetStrategy(TeamTactics.TACTICS tactic)
    {
        StrategyName.text = localization.GetLocalizatedKey(tactic.ToString());

        // Stops any move still running, so two coroutines never lerp the same markers at once.
        StopAllCoroutines();
        StartCoroutine(SetStrategyCoroutine(tactic));
    }

    IEnumerator SetStrategyCoroutine(TeamTactics.TACTICS tactic)
    {
        float time = 0f;
        do
        {
            // time reaches 1 after about a third of a second at 3 per second. Each frame lerps
            // from the current position with a growing factor, so the markers ease in and land
            // exactly on target once time is 1.
            time += 3f * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1f);

            PlayerPositionData[] ppd = TeamTactics.GetTactic(TeamTactics.TEAM_SIDE.TS_LEFT, tactic, "A");

            for (uint i = 0; i < ppd.Length; ++i)
            {
                Transform p = playersA[(int)i];
                int v = ppd[i].HomeRegionIndex;

                p.position = Vector3.Lerp(p.position, GetRegionTransform(v).position, time);
            }
            ppd = TeamTactics.GetTactic(TeamTactics.TEAM_SIDE.TS_LEFT, tactic, "D");

            for (uint i = 0; i < ppd.Length; ++i)
            {
                Transform p = playersD[(int)i];
                int v = ppd[i].HomeRegionIndex;

                p.position = Vector3.Lerp(p.position, GetRegionTransform(v).position, time);
            }
            // All lines and their materials are thrown away and redrawn every frame, so the lines
            // follow the moving markers.
            DestroyMaterials();
            LineRenderer[] lr = LinesParent.GetComponentsInChildren<LineRenderer>();
            for (uint i = 0; i < lr.Length; ++i)
            {
                Destroy(lr[i].gameObject);
            }
            // null selects the plain formation. The A and D sets are moved first because the lines
            // drawn here point at their new positions.
            ppd = TeamTactics.GetTactic(TeamTactics.TEAM_SIDE.TS_LEFT, tactic, null);
            for (uint i = 0; i < ppd.Length; ++i)
            {
                Transform p = players[(int)i];
                int v = ppd[i].HomeRegionIndex;

                p.position = Vector3.Lerp(p.position, GetRegionTransform(v).position, time);

                Transform a = playersA[(int)i];
                Transform d = playersD[(int)i];

                // The end point is given in p's local space, and DrawLine draws only half of that
                // vector.
                DrawLine(p,Vector3.zero, p.InverseTransformPoint(a.position), Color.red, 10);
                DrawLine(p,Vector3.zero, p.InverseTransformPoint(d.position), Color.green, 10);
            }

            yield return new WaitForEndOfFrame();
        } while (time < 1f);
    }

    /// <summary>
    /// Same placement as SetStrategyCoroutine, but positions are set directly with no lerp.
    /// </summary>
    void SetStrategyImmediate(TeamTactics.TACTICS tactic)
    {
        StrategyName.text = localization.GetLocalizatedKey(tactic.ToString());

        PlayerPositionData[] ppd = TeamTactics.GetTactic(TeamTactics.TEAM_SIDE.TS_LEFT, tactic, "A");

        for (uint i = 0; i < ppd.Length; ++i)
        {
            Transform p = playersA[(int)i];
            int v = ppd[i].HomeRegionIndex;

            p.position = GetRegionTransform(v).position;
        }
        ppd = TeamTactics.GetTactic(TeamTactics.TEAM_SIDE.TS_LEFT, tactic, "D");

        for (uint i = 0; i < ppd.Length; ++i)
        {
            Transform p = playersD[(int)i];
            int v = ppd[i].HomeRegionIndex;

            p.position = GetRegionTransform(v).position;
        }
        DestroyMaterials();
        LineRenderer[] lr = LinesParent.GetComponentsInChildren<LineRenderer>();
        for (uint i = 0; i < lr.Length; ++i)
        {
            Destroy(lr[i].gameObject);
        }
        ppd = TeamTactics.GetTactic(TeamTactics.TEAM_SIDE.TS_LEFT, tactic, null);
        for (uint i = 0; i < ppd.Length; ++i)
        {
            Transform p = players[(int)i];
            int v = ppd[i].HomeRegionIndex;

            p.position = GetRegionTransform(v).position;

            Transform a = playersA[(int)i];
            Transform d = playersD[(int)i];

            DrawLine(p,Vector3.zero, p.InverseTransformPoint(a.position), Color.red, 10);
            DrawLine(p,Vector3.zero, p.InverseTransformPoint(d.position), Color.green, 10);
        }
    }

    /// <summary>
    /// Creates a two-point line at the parent's position offset by one unit forward, then moves it
    /// under LinesParent, where the cleanup step finds it. The parent setter keeps the line's world
    /// placement.
    /// </summary>
    void DrawLine(Transform parent, Vector3 Ipos, Vector3 Epos, Color color, float width = 10f)
    {
        GameObject myLine = new GameObject();
        myLine.transform.parent = parent.transform;
        myLine.transform.localPosition = Vector3.forward;
        LineRenderer lr = myLine.AddComponent<LineRenderer>();

        // Each line gets its own material copy so it can take its own color, and the copy is
        // recorded for DestroyMaterials.
        lr.material = Instantiate(lineMaterial);
        materials.Add(lr.material);
        lr.material.color = color;
        lr.useWorldSpace = false;

        lr.gameObject.layer = LayerMask.NameToLayer("UI");

        // Both ends are set to z = -0.1 in the line's local space.
        Ipos.z = -0.1f;
        Epos.z = -0.1f;

        lr.SetPosition(0, Ipos);
        lr.SetPosition(1, Epos * 0.5f);

        lr.startWidth = width;
        lr.endWidth = width;
        // The line shades from yellow at the start to the given color at the end.
        lr.startColor = Color.yellow;
        lr.endColor = color;

        myLine.transform.parent = LinesParent;
        myLine.transform.localScale = Vector3.one;
    }

    void OnDestroy()
    {
        // Frees the instantiated line materials when the board is destroyed.
        DestroyMaterials();
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
