using UnityEngine;
#if UNITY_STORE
using UnityEngine.EventSystems;
using UnityEngine.UI;
#endif

public class CylinderWindow : SystemWindow {
	public bool OnAwake;
	public CylinderController controller;
	public CylinderLoader loader;
	public CursorMgr controller2;
	public GameObject activateButtonOnStart;
	
	protected void ActivateStartButton() {

#if UNITY_STORE
		EventSystem.current.SetSelectedGameObject(activateButtonOnStart.gameObject);
		Button b = activateButtonOnStart.GetComponent<Button>();
		b.Select();
		b.OnSelect(null);
#endif
	}
	
	protected override void Awake() {
		base.Awake ();
		controller = FindObjectOfType<CylinderController>();
		loader = FindObjectOfType<CylinderLoader>();
		controller2 = FindObjectOfType<CursorMgr> ();
	}
	
	void OnDestroy() {
	}
}
