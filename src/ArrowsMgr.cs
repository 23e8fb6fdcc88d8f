/*
 * Points an arrow at each associated human player whose VisibleObject renderer is not being drawn.
 * Arrows come from the pool in transformList. AssociatePlayer binds the front entry to a player,
 * names and colours it by index, and drops it from the pool, while the dictionaries keep that
 * pairing. Each frame Update walks every bound arrow. It places, turns and scales the arrow at the
 * screen border only while no window is open, time runs, the player's team has more than one
 * member, the camera manager is active and the stereo mode is not eye_magic. Otherwise it hides
 * the arrow.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ArrowsMgr : MonoBehaviour {

    /// <summary>
    /// Arrows still free to hand out. Each association takes index 0 and removes it, so the list
    /// shrinks by one per player.
    /// </summary>
    public List<RectTransform> transformList = new List<RectTransform>();
    /// <summary>
    /// dict drives Update (arrow to player) and dictByPlayer is its reverse for colour changes.
    /// dict2 caches each arrow's Image, and colors holds the tint used when the player is not
    /// IA-controlled.
    /// </summary>
    public Dictionary<RectTransform, HumanPlayer> dict = new Dictionary<RectTransform, HumanPlayer>();
	public Dictionary<HumanPlayer, RectTransform> dictByPlayer = new Dictionary<HumanPlayer, RectTransform>();
    public Dictionary<RectTransform, Image> dict2 = new Dictionary<RectTransform, Image>();
    public Dictionary<RectTransform, Color> colors = new Dictionary<RectTransform, Color>();
    public Camera camera;
    public Camera UICamera;
    Vector3 position = Vector3.zero;
    Vector3 preposition = Vector3.zero;
    Vector2 center = new Vector2(0.5f, 0.5f);
    Field field;
    GameSetup setup;
    CameraMgr cammgr;
    void Start()
    {
        cammgr = FindObjectOfType<CameraMgr>();
        setup = FindObjectOfType<GameSetup>();
        field = FindObjectOfType<Field>();
        camera = Camera.main;
		foreach (Camera cam in Camera.allCameras)
		{
			if (cam.name=="GUI Camera")
			{
				UICamera=cam;
				break;
			}
		}

		for (int j = 0; j < transformList.Count; j++) 
		{
			transformList[j].gameObject.SetActive(false);		
		}
    }

	public void ChangeAssociatedColor(HumanPlayer pl,Color color)
	{
		if (dictByPlayer.ContainsKey (pl)) {
			colors[dictByPlayer [pl]] = color;
		}
	}

	public void AssociatePlayer(HumanPlayer pl,int iaIndexForUpdate)
    {
        if (!dict.ContainsValue(pl))
        {
            // Only local network players or non-network players get an arrow. Remote players, and
            // players already in dict, leave the pool untouched.
            if (pl.IsALocalNetPlayer()||!pl.IsNetPlayer())
            {
                dict.Add(transformList[0], pl);
                dict2.Add(transformList[0], transformList[0].GetComponent<Image>());
				dictByPlayer.Add (pl, transformList [0]);
				// Both -1 and 0 give magenta. Values outside -1 to 4 set no name and add no
				// colour.
				switch (iaIndexForUpdate)
				{
				case -1:
					transformList [0].name = "Magenta";
					colors.Add (transformList [0], Color.magenta);
					break;
				case 0:
					transformList [0].name = "Magenta";
					colors.Add (transformList [0], Color.magenta);
					break;
				case 1:
					transformList [0].name = "Red";
					colors.Add (transformList [0], Color.red);
					break;
				case 2:
					transformList [0].name = "Blue";
					colors.Add (transformList [0], Color.blue);
					break;
				case 3:
					transformList [0].name = "Green";
					colors.Add (transformList [0], Color.green);
					break;	
				case 4:
					transformList [0].name = "Clear";
					colors.Add (transformList [0], Color.clear);
					break;	
				}
			
				
                transformList.RemoveAt(0);
                transformList.TrimExcess();
            }
        }
		for (int j = 0; j < transformList.Count; j++) 
		{
			transformList[j].gameObject.SetActive(false);		
		}
    }

    // Update is called once per frame
    void Update()
    {
        foreach (RectTransform t in dict.Keys)
        {
            Renderer r = dict[t].VisibleObject;

			// Any open system window or UI screen, a paused game, a missing team or a team of one
			// hides this arrow.
			bool canNotShow=SystemWindow.GetCurrentWindowNumber()!=0
				|| UIScreen.GetCurrentWindowNumber()!=0
				|| Time.timeScale==0
				|| dict [t].MyTeam==null || (dict [t].MyTeam!=null && dict [t].MyTeam.Players.Count<=1);
				
			if (!canNotShow && cammgr!=null && cammgr.enabled && cammgr.Activated&&  r!=null && !r.isVisible && setup.data.glassesMode != StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic && Time.timeScale!=0
				
                )
            {

                // With no Field in the scene, arrows show freely. With one, they show only while
                // GameOn is set and the game is outside the penalty state.
                if (field == null || (field != null && field.GameOn && !field.GameStateMachine.IsState(field.penaltyState)))
                {
                    Color c = colors[t];
					dict2 [t].color = dict [t].control == HumanPlayer.CONTROL_TYPE.IA ? Color.white : c;
                    t.gameObject.SetActive(true);

                    Vector3 viewPos = camera.WorldToViewportPoint(dict[t].Pelvis.transform.position);
					preposition.x = Mathf.Clamp(viewPos.x, 0f, 1f);
					preposition.y = Mathf.Clamp(viewPos.y, 0f, 1f);
                    preposition.z = 0f;

                    Vector2 actuación = (Vector2)viewPos;
                    Vector2 desviaciónDelCentro = actuación - center;
                    // The cross product with down has z equal to minus the x offset, so the angle
                    // from straight down is positive for a player right of centre. An offset of
                    // (1, 0) gives +90 degrees.
                    float angleSign = Vector3.Cross(desviaciónDelCentro, Vector3.down).z < 0 ? 1 : -1;
                    float angle = angleSign * Vector2.Angle(desviaciónDelCentro, Vector2.down);

                    t.transform.rotation = Quaternion.Euler(0, 0, angle);

                    float Indicator = 20f;
                    Vector3 offset = Vector3.zero;
                    float scale =0;
					// Scale grows with how far past the edge the player is. viewPos.x 1.6 gives f
					// 0.6 and scale 0.55, and pulls the arrow 11 units back inside. A vertical
					// overshoot replaces this scale.
					if(viewPos.x >= 1)
					{
						float f = viewPos.x - 1;
						f = Mathf.Min(f, 2f);
						scale = 0.25f + (f * .5f);
						scale = Mathf.Clamp(scale, 0.25f, 1.5f);
						offset.x -= Indicator * scale;
					}
					else if(viewPos.x <= 0)
					{
						float f = Mathf.Abs(viewPos.x);
						f = Mathf.Min(f, 2f);
						scale = 0.25f + (f * .5f);
						scale = Mathf.Clamp(scale, 0.25f, 1.5f);
						offset.x += Indicator * scale;
					}
					if(viewPos.y >= 1)
					{
						float f = viewPos.y - 1;
						f = Mathf.Min(f, 2f);
						scale = 0.25f + (f * .5f);
						scale = Mathf.Clamp(scale, 0.25f, 1.5f);
                        offset.y -= (Indicator + 6) * scale;
					}
					else if(viewPos.y <= 0)
					{
						float f = Mathf.Abs(viewPos.y);
						f = Mathf.Min(f, 2f);

						scale = 0.25f + (f * .5f);
						scale = Mathf.Clamp(scale, 0.25f, 1.5f);
						offset.y += (Indicator + 6) * scale;
					}
					preposition.x *= 1280;
					preposition.y *= 720;
					position = preposition + offset;

					// The scale range 0.25 to 1.5 becomes 0.17 to 1. If viewPos lies inside 0 to 1
					// on both axes, scale stays 0 and the arrow shrinks to nothing.
					t.transform.localScale = Vector3.one*scale/1.5f;
					
                    position.z = 10;

                    t.transform.localPosition = position;
                    // Skips the hide at the end of the loop for an arrow that was just placed.
                    continue;
                }
            }


            


            t.gameObject.SetActive(false);
        }
    }
}
