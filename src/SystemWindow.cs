using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of the modal windows. The window is driven by its Animator, whose states "OnEnter",
/// "OnIddle", "OnExit" and "OnHidden" call back through BehaviourCallbacks; the window counts itself
/// as in use from OnEnter until OnHidden.
/// </summary>
public class SystemWindow : MonoBehaviour {

	public Animator animator;
	public BehaviourCallbacks bh;
	public Button lastButton;

	/// <summary>
	/// Set to skip the SYSTEM_SMS_OUT of the next hide; it is cleared once that hide is done.
	/// </summary>
	public bool CancelNextSMS = false;

	protected bool inUse = false;

	public delegate void Callback(SystemWindow sw);
	public event Callback OnHiddenEvent;
	public event Callback OnShowEvent;
	public event Callback OnStartToHideEvent;

	/// <summary>
	/// Number of windows currently in use; raised on entering "OnEnter", lowered on "OnHidden".
	/// </summary>
	public static int CurrentWindowNumberInUse = 0;

	public static int GetCurrentWindowNumber()
	{
		return CurrentWindowNumberInUse;
	}

	protected virtual void Awake() {
		inUse = false;
		animator = GetComponent<Animator>();
		if (animator != null) {
			bh = animator.GetBehaviour<BehaviourCallbacks>();
		}
		if (bh != null) {
			bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHidden);
			bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnEnter"), OnEnter);
			bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnIddle"), OnIddle);
			bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnExit"), OnStartToHide);
		}
	}

	protected virtual void Start() {
	}

	/// <summary>
	/// The window starts to show: it counts as in use and the scene is told a system window is in.
	/// </summary>
	public void OnEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// A window entering again before it was hidden is not counted twice.
		if (!inUse) {
			CurrentWindowNumberInUse++;
		}
		inUse = true;
		MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.SYSTEM_SMS_IN);
	}

	/// <summary>
	/// The window is fully shown.
	/// </summary>
	public void OnIddle(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		OnShown();
	}

	public void OnStartToHide(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (OnStartToHideEvent != null) {
			OnStartToHideEvent(this);
		}
	}

	/// <summary>
	/// Only a window that was in use counts down, so the first entry of the hidden state at start
	/// does nothing.
	/// </summary>
	public void OnHidden(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (inUse) {
			CurrentWindowNumberInUse--;
			inUse = false;
			OnHidden();

			if (OnHiddenEvent != null) {
				OnHiddenEvent(this);
			}

			// Handlers of the hidden event may cancel the message of this hide.
			if (!CancelNextSMS) {
				MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.SYSTEM_SMS_OUT);
			}
			CancelNextSMS = false;
		}
	}

	/// <summary>
	/// Called when the window is fully shown; raises the show event through OnEnter.
	/// </summary>
	protected virtual void OnShown() {
		OnEnter();
	}

	protected virtual void OnEnter() {
		if (OnShowEvent != null) {
			OnShowEvent(this);
		}
	}

	/// <summary>
	/// Called when the window is hidden; the focus goes back to lastButton when one is set.
	/// </summary>
	protected virtual void OnHidden() {
		if (lastButton != null && EventSystem.current != null) {
			EventSystem.current.SetSelectedGameObject(lastButton.gameObject);
			lastButton.Select();
			lastButton.OnSelect(null);
		}
	}
}
