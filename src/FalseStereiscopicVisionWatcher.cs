/*
 * Keeps the FalseStereoscopicVision component enabled only while the setup's glassesMode is
 * eye_magic. It checks the mode every frame but writes enabled only when the mode changes.
 */
using UnityEngine;

public class FalseStereiscopicVisionWatcher : MonoBehaviour
{
	public FalseStereoscopicVision falseStereoscopic;
    public GameSetup setup;

    private StereoscopicVision.STEREOSCOPIC_TYPE lastGlasesMode;
    // Use this for initialization
    void Start ()
    {
        setup = FindObjectOfType<GameSetup>();
        lastGlasesMode = setup.data.glassesMode;
        falseStereoscopic.enabled = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Because enabled is written only when the mode changes, a manual toggle of the component
        // lasts until the next mode switch.
        if(lastGlasesMode!= setup.data.glassesMode)
        falseStereoscopic.enabled = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
        lastGlasesMode = setup.data.glassesMode;
    }
}
