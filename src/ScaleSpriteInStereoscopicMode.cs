/*
 * Sets nodeToScale to a uniform scale chosen by the GameSetup glasses mode: scaleInStereoscopic in
 * eye_magic mode and scaleOutOfStereoscopic otherwise. It runs once at start, and every frame
 * while inUpdate is set, so mode changes are followed. Only the x component is compared, so a node
 * whose x already matches is left alone.
 */
using UnityEngine;

public class ScaleSpriteInStereoscopicMode : MonoBehaviour {

    private GameSetup setup;

    public Transform nodeToScale;

    public bool inUpdate = false;

    public float scaleInStereoscopic = 1f;
    public float scaleOutOfStereoscopic = 2f;

    void Start()
    {
        setup = FindObjectOfType<GameSetup>();
        UpdateScale();
    }

    void UpdateScale()
    {
        if (setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
	    {
            if (nodeToScale.localScale.x != scaleInStereoscopic)
            {
                float actualHeight = Application.isEditor ? CylinderController.GetMainGameViewSize().y : Screen.height;

                float difference = actualHeight / 720.0f;
                float factor = difference / difference;
                nodeToScale.localScale = factor * Vector3.one * scaleInStereoscopic;
            }
	    }
        else if (nodeToScale.localScale.x != scaleOutOfStereoscopic)
	    {
            nodeToScale.localScale = Vector3.one * scaleOutOfStereoscopic;
	    }
    }
	void Update () {
        if (inUpdate)
        {
            UpdateScale();
        }
	}
}
