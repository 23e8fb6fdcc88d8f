/*
 * Credits screen that controls where its scrolling root sits. Once the screen has entered,
 * LateUpdate pins Root to the Reference position every frame until StartScroll is called. On exit,
 * Root's current position is captured and held there while the main menu loads.
 */
using UnityEngine;

public class CreditsScr :UIScreen {
    public RectTransform Root;
    Vector3 position;
    public Vector3 startPosition;
    bool exit;
    public Transform Reference;
    public bool startScroll;
    bool shownEntered;
	// Use this for initialization
	protected override void Awake () {
        base.Awake();
	}

    public override void OnShownEnter()
    {
        base.OnShownEnter();
        shownEntered = true;
        startPosition = Reference.transform.position;
        startPosition.z = 0f;
    }
	
    public void PressExit()
    {
        exit = true;
        position = Root.transform.position;
        position.z = 0f;
        ScreenMgr.LoadScreen("MainMenu");
    }

    /// <summary>
    /// LateUpdate runs after Update and animation, so these writes override any other movement of
    /// Root in the same frame.
    /// </summary>
    protected void LateUpdate()
    {
        if(!startScroll && !exit && shownEntered)
        {
            Root.transform.position = startPosition;
        }else if(exit)
        {
            Root.transform.position = position;
        }
    }

    public void StartScroll()
    {
        startScroll = true;
    }
}
