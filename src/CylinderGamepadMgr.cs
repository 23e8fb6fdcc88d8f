using UnityEngine;
using UnityEngine.EventSystems;

public class CylinderGamepadMgr : SceneMailer {
	StateMachine<CylinderGamepadMgr> stMachine;
	public EventSystem system;
	public CylinderController controller;
	public CylinderLoader loader;
	public CursorMgr cursor;
	public GameObject HomeButton;
	public string state;
	public CanvasActivationMgr canvasMgr;
	private LoadingScreen ls;
	public ScreenManager mgr;
#if UNITY_STORE
	private SoundButton soundButton;
#endif
	public InGameCylinderState InGameState = new InGameCylinderState();
	public InMenuCylinderState InMenuState = new InMenuCylinderState();
	private bool ignore;
	private float last;
	public void ActivateWorldInput(bool yes) {
		controller.enabled = yes;
		loader.enabled = yes;
		cursor.enabled = yes;
	}
	
	protected override void Start () {
		base.Start ();
		
#if UNITY_STORE
		soundButton = HomeButton.GetComponent<SoundButton>();
#endif
		
		canvasMgr = FindObjectOfType<CanvasActivationMgr> ();
		stMachine = new StateMachine<CylinderGamepadMgr>(this);
		stMachine.SetState (InGameState);
		ls = FindObjectOfType<LoadingScreen> ();
	}
	
	public void DisableSoundButton() {
#if UNITY_STORE
		soundButton.enabled = false;
#endif
		this.enabled = false;
	}
	public override void OnReceiveEnuSMS (MessageBox mail, ENUMSMS_TYPE type)
	{
		base.OnReceiveEnuSMS (mail, type);
		switch (type) {
		case ENUMSMS_TYPE.SYSTEM_SMS_IN:
			FindObjectOfType<BaseScene>().AutoSelectButton = true;
			this.enabled = false;
#if UNITY_STORE
			soundButton.enabled = false;
#endif
			ignore = true;
			stMachine.SetState(null);
			ActivateWorldInput(false);
			break;
		case ENUMSMS_TYPE.SYSTEM_SMS_OUT:
			if (SystemWindow.GetCurrentWindowNumber() == 0 && UIScreen.GetCurrentWindowNumber() == 0)
			{
				this.enabled = true;
#if UNITY_STORE
				soundButton.enabled = true;
#endif
				ignore = false;
				EventSystem.current.SetSelectedGameObject(null);
				stMachine.SetState(InGameState);
				ActivateWorldInput(true);
			}
			break;
		}
	}
	void Update () {
		if (ls != null && !ls.hasExited) return;
		if (ignore) return;
		float f = Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS]);
		if (last == 0.0f && f > 0.0f)
		{
			if (stMachine.IsState(InGameState)) stMachine.SetState(InMenuState);
			else stMachine.SetState(InGameState);
		}
		if (stMachine.Enabled)
			stMachine.Update ();
		state = stMachine.GetCurrentState().ToString();
		last = f;
	}
}
