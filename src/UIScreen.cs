/*
 * Drives a screen's visibility through the Animator bool Show. A BehaviourCallbacks state machine
 * behaviour reports the outcome: its state-enter callbacks update state, run overridable hooks and
 * raise OnShown and OnHidden. A static counter tracks how many screens are shown, and the shown
 * flag makes each screen add and remove itself only once. The time from entering Showing to
 * entering Hidden is logged in milliseconds. On Start the screen registers with the scene's
 * MessageBox, and it unregisters on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen : LocalizationBehaviour {

	public enum STATE {UNKNOWN, SHOWN, HIDDEN, SHOWING, HIDDING};
	/// <summary>
	/// Stays UNKNOWN until the animator enters one of the four hooked states, so IsShown and
	/// IsHidden both return false before that.
	/// </summary>
	public STATE state = STATE.UNKNOWN;

	public BehaviourCallbacks UnityBehaviour;
	public Animator animator;
	public FadeMgr FadeMgr;
	public ScreenManager ScreenMgr;

	public GameObject StartOption;

	public MessageBox SceneMail;
	public bool SendSystemSMS = false;


	public Button lastButton;


	protected bool shown = false;

	public delegate void OnEventDelegate(UIScreen screen);
	public event OnEventDelegate OnShown;
	public event OnEventDelegate OnHidden;
	public float initialTime = 0;

	public static int CurrentWindowNumberInUse = 0;
	
	protected override void Awake() {
		shown = false;
		base.Awake ();
		FadeMgr = FindObjectOfType<FadeMgr> ();
		Setup ();
	}

	public static int GetCurrentWindowNumber()
	{
		return CurrentWindowNumberInUse;
	}

	protected override void Start()
	{
		base.Start();

		BaseScene baseScene = FindObjectOfType<BaseScene>();
		SceneMail = baseScene.Mail;

		SceneMail.Register(this.transform, ReceiverCallBack);


	}
	
	protected override void OnDestroy() {
		if (shown) {
			// Balances the counter when a screen is destroyed while still shown.
			CurrentWindowNumberInUse--;
		}
		base.OnDestroy ();

		if (SceneMail != null) {
			SceneMail.UnRegister(this.transform);
		}
	}
	
	/// <summary>
	/// Does nothing here; subclasses override it to handle messages delivered through the
	/// MessageBox registration made in Start.
	/// </summary>
	public virtual void ReceiverCallBack(MessageBox mail, Message message)
	{

	}
	
	
	void Setup() {
		animator = GetComponent<Animator>();
		// Setup expects an Animator on this GameObject, and these names must match the
		// controller's state names, including the Hidding spelling.
		UnityBehaviour = animator.GetBehaviour<BehaviourCallbacks>();
		
		if (UnityBehaviour != null) {
			UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Hidden"), OnHiddenEnter);
			UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Shown"), OnShownEnter);
			UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Showing"), OnShowingEnter);
			UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Hidding"), OnHidingEnter);
		}
		
	}
	
	public virtual void OnHiddenEnter() {
	}
	
	public void OnHiddenEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		state = STATE.HIDDEN;


		if (shown) {
			CurrentWindowNumberInUse --;
			// Example: Showing entered at 10.0 s unscaled time and Hidden at 12.5 s gives 2500 ms.
			long milisec = (long) ((Time.unscaledTime - initialTime) * 1000);
			Singletons.LogTiming("Screen:", milisec, this.name, this.name + "_Timer");

			shown = false;
			OnHiddenEnter ();
			if (SendSystemSMS) {
				MessageBox.SendEnumSMS (this.transform, ENUMSMS_TYPE.SYSTEM_SMS_OUT);
			}
			
			if (OnHidden != null) {
				OnHidden (this);
			}
		}

		shown = false;
	}
	
	public virtual void OnShownEnter() {
	}
	
	public void OnShownEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		state = STATE.SHOWN;	
		OnShownEnter ();
		
		if (OnShown != null) {
			OnShown(this);
		}
	}
	
	public virtual void OnHidingEnter() {

	}
	
	public void OnHidingEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		state = STATE.HIDDING;
		OnHidingEnter ();
	}
	
	public virtual void OnShowingEnter() {
		// Overrides should call the base version so initialTime is set for the duration logged
		// when the screen hides.
		initialTime = Time.unscaledTime;
		Singletons.LogTiming("Screen:", 0, this.name, this.name + "_Timer");
	}
	
	public void OnShowingEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// The shown flag keeps a repeated Showing entry from counting this screen twice.
		if (!shown) {
			CurrentWindowNumberInUse ++;
		}

		shown = true;
		if (SendSystemSMS) {
			MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.SYSTEM_SMS_IN);
		}
		state = STATE.SHOWING;
		OnShowingEnter ();
	}

	public bool IsShown() {
		return (state == STATE.SHOWN);
	}

	public bool IsHidden() {
		return (state == STATE.HIDDEN);
	}

	public void Show() {
		if (!animator)
			Setup();
		if (animator)
			animator.SetBool ("Show", true);
	}

	public void Hide() {
		if (!animator)
			Setup();
		if (animator)
			animator.SetBool ("Show", false);
	}

	protected virtual void Update() {

	}
}
