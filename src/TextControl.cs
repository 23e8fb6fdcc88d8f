/*
 * Keeps this object at its start scale, except in eye_magic glasses mode, where the scale becomes
 * startScale times 1280 over the screen width, halved; at 2560 pixels wide that is a quarter of
 * startScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextControl : MonoBehaviour
{
    GameSetup setup;
  
	// Use this for initialization
	void Start ()
    {
        setup = FindObjectOfType<GameSetup>();
        startScale = transform.localScale;
    }

    public Vector3 startScale;
    void Update()
    {
        
        if( setup != null && setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {
            transform.localScale = (1280f/ Screen.width) * startScale * 0.5f;
        }
        else
        {
            transform.localScale = startScale;
        }
        
    }
}
