using UnityEngine;

public class ApplicationFrameRateSetup : MonoBehaviour {
    public int FrameRate = 50;
	// Use this for initialization
	void Awake () {
        // vSync is turned off so the target frame rate actually limits rendering.
        Application.targetFrameRate = FrameRate;
        QualitySettings.vSyncCount = 0;
    }
	
	// Update is called once per frame
	void Update () {
        // Mirrors the live target rate back into the field for the Inspector.
        FrameRate = Application.targetFrameRate;
	}
}
