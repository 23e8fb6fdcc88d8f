/*
 * Single-player quick match setup. The player picks an opponent among the TeamMono buttons under
 * this screen: a fading frame follows the event system's focus, and a scaling marker jumps to the
 * pressed team. Each animation is held in a ManagedCoroutine that is stopped before a new one
 * starts, so at most one of each runs. Starting the match writes teams, mode, length and side into
 * GameSetup, begins loading the "Match" scene, detaches the current scene's audio callback and
 * plays the map's audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

public class NewQuickMatch : UIScreen
{
    public float SelectionSpeed = 10.0f;
    /// <summary>
    /// Lets press handlers, which receive only the OnHighLighted, find their team.
    /// </summary>
    public Dictionary<OnHighLighted, TeamMono> ButtonsTeams = new Dictionary<OnHighLighted, TeamMono>();
    private TeamMono SelectedTeam;
    public List<TeamMono> buttons;
    public Transform Selection;

    private LocalizationMgr localization;
    public Toggle GameMode;
    public Toggle Side;
    public Slider TimeSlider;
    public Transform Selected;
    public float selectedSpeed = 10.0f;

    private ManagedCoroutine SelectedCoroutine;
    protected override void Start()
    {
        base.Start();

        localization = FindObjectOfType<LocalizationMgr>();
        // At least one TeamMono child is required, since buttons[0] is read below; a shared
        // OnHighLighted would make Add throw.
        buttons = new List<TeamMono>(GetComponentsInChildren<TeamMono>());
        foreach (TeamMono button in buttons)
        {
            button.onHightLighted.OnHighLightedEvt += Button_OnHighLightedEvt; ;
            button.onHightLighted.OnPressedEvt += Button_OnPressedEvt;
            ButtonsTeams.Add(button.onHightLighted, button);
        }

        // The frame starts on the first button, which is also the initial pick; the marker is not
        // moved to it.
        Button_OnHighLightedEvt(buttons[0].onHightLighted, buttons[0].gameObject);
        SelectedTeam = buttons[0];
    }
    private void SetSelectedInPos(Vector3 pos)
    {
        // Stopping the running marker animation keeps two of them from writing the scale each
        // frame.
        if (SelectedCoroutine != null)
        {
            SelectedCoroutine.Stop();
            SelectedCoroutine = null;
        }
        var wrapped = this.SetSelectedInPosCoroutine(pos);
        SelectedCoroutine = new ManagedCoroutine(wrapped);
        StartCoroutine(SelectedCoroutine.Start());
    }


    /// <summary>
    /// Runs in two phases: scale to zero, move, then scale back to one. time grows by selectedSpeed
    /// times the frame delta, so at speed 10 and 0.02 s per frame each phase lasts five frames.
    /// </summary>
    IEnumerator SetSelectedInPosCoroutine(Vector3 position)
    {
        Vector3 initialScale = Selected.transform.localScale;
        Vector3 finalScale = Vector3.zero;

        float time = 0.0f;
        do
        {
            time += selectedSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            Selected.transform.localScale = Vector3.Lerp(initialScale, finalScale, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);

        Selected.transform.position = position;

        // The first phase ends at time 1, so this start scale is zero.
        initialScale = Selected.transform.localScale;
        finalScale = Vector3.one;
        time = 0.0f;
        do
        {
            time += selectedSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            Selected.transform.localScale = Vector3.Lerp(initialScale, finalScale, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);
    }

    private void Button_OnPressedEvt(OnHighLighted mgr, GameObject button)
    {
        var team = ButtonsTeams[mgr];
        
        // Pressing the current team or a blocked team has no effect.
        if (SelectedTeam != team && !team.isBlocked)
        {
            SelectedTeam = team;
            SetSelectedInPos(mgr.transform.position);
        }
    }

    private void Button_OnHighLightedEvt(OnHighLighted mgr, GameObject button)
    {
        SetSelectionInPos(button.transform.position);
    }

 
    public void OnPressBack()
    {
        ScreenMgr.LoadScreen(
            "MainMenu"
            );
    }

    private ManagedCoroutine SelectionManaged;

    private void SetSelectionInPos(Vector3 position)
    {
        if (SelectionManaged != null)
        {
            SelectionManaged.Stop();
            SelectionManaged = null;
        }
        var wrapped = this.SetSelectionIn(position);
        SelectionManaged = new ManagedCoroutine(wrapped);
        StartCoroutine(SelectionManaged.Start());
    }

    /// <summary>
    /// Fades alpha out, places the frame at the point in its parent's local space, fades alpha back
    /// in, then clears SelectionManaged.
    /// </summary>
    IEnumerator SetSelectionIn(Vector3 position)
    {
        var selection = Selection.GetComponent<Image>();
        var target = selection.transform.parent.InverseTransformPoint(position);

        Color initialColor = selection.color;
        Color finalColor = initialColor;
        finalColor.a = 0.0f;

        float time = 0.0f;
        do
        {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            selection.color = Color.Lerp(initialColor, finalColor, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);

        selection.transform.localPosition = target;

        initialColor = selection.color;
        finalColor = initialColor;
        finalColor.a = 1.0f;

        time = 0.0f;
        do
        {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            selection.color = Color.Lerp(initialColor, finalColor, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);

        SelectionManaged = null;
    }

    private bool lastSelectedBuyItem;

    protected override void Update()
    {
        base.Update();
        
        EventSystem current_event_system = EventSystem.current;

        // True only when the focused object carries a TeamMono.
        bool selectedBuyItem = ((current_event_system != null) && (current_event_system.currentSelectedGameObject != null) && (current_event_system.currentSelectedGameObject.GetComponent<TeamMono>() != null));

        // Acts only on changes. Losing focus sends the frame to x = 100000, and gaining focus
        // moves it onto the focused object.
        if (lastSelectedBuyItem != selectedBuyItem)
        {
            if (!selectedBuyItem)
            {
                SetSelectionInPos(Vector3.right * 100000.0f);
            }
            else
            {
                SetSelectionInPos( current_event_system.currentSelectedGameObject.transform.position);
            }
        }

        lastSelectedBuyItem = selectedBuyItem;
    }

    public void OnChangeGameMode(bool yes)
    {
        TimeSlider.interactable = yes;
    }

    public void OnChangeSide(bool yes)
    {   
    }

    public void OnPressStartMatch()
    {
        if (SelectedTeam != null)
        {
            var setup = FindObjectOfType<GameSetup>();
            setup.data.MatchInfo.gameMode = GameMode.isOn ? Field.GAME_MODE.ONLY_PENALTIES : Field.GAME_MODE.NO_PRORROGE_BUT_PENALTIES;
            // Side on makes the local team home and the selected team visitor; off swaps them.
            setup.data.MatchInfo.VisitorTeam = Side.isOn ? SelectedTeam.teamData : StoryModeData.Singleton.MyTeam;
            setup.data.MatchInfo.HomeTeam = Side.isOn ? StoryModeData.Singleton.MyTeam : SelectedTeam.teamData;
            // Example: a slider value of 0.5 gives 7.5.
            setup.data.MatchInfo.GameTime = 5.0f + TimeSlider.value * 5.0f;
            setup.data.MatchInfo.PlayAtHome = Side.isOn;
            GameSetup.GameMode = GameSetup.GAME_MODE.SINGLE_MATCH;

            GameSetup.Map = SelectedTeam.teamData.Map;
            FindObjectOfType<LoadingScreen>().Load("Match", true);
            BaseScene baseScreen = FindObjectOfType<BaseScene>();

            if (baseScreen != null)
            {
                baseScreen.RemoveAudioCallback();

            }

            // The mode was set to SINGLE_MATCH just above, so this branch runs; the first '/'
            // segment of the map is what PlayAudio receives.
            if (GameSetup.GameMode == GameSetup.GAME_MODE.SINGLE_MATCH || GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
            {
                var scenes = GameSetup.Map.Split('/');
                AssetBundleLoaderMgr.PlayAudio(null, scenes[0]);
            }

        }
    }
}
