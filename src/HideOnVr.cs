/*
 * Drives a button's Show animator flag. The object is removed when glasses mode is eye_magic;
 * otherwise the button shows only while SystemWindow reports window number 0, until Hide stops
 * that update.
 */
using UnityEngine;

public class HideOnVr : MonoBehaviour {

    public UnityEngine.UI.Button button;
    Animator animator;
    bool exit;

	// Use this for initialization
	void Start ()
    {
		if(button != null)
        {
            animator = button.GetComponent<Animator>();
        }
        GameSetup setup = FindObjectOfType<GameSetup>();
        if(setup != null && setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {
            // Destroy takes effect at the end of the frame, so Show below still runs.
            Destroy(gameObject);
        }
        Show();
	}
	
	public void Show()
    {
        exit = false;
        if(animator != null)
            animator.SetBool("Show", true);
    }
    public void Hide()
    {
        exit = true;
        if (animator != null)
            animator.SetBool("Show", false);
    }

	// Update is called once per frame
	void Update () {
        if (!exit &&  animator != null)
            animator.SetBool("Show", SystemWindow.GetCurrentWindowNumber() == 0);
    }
}
