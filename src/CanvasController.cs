/*
 * Copies the canvas's enabled flag onto every listed behaviour, only on frames where the flag
 * changed; lastActive starts false, so an enabled canvas enables them on the first frame.
 */
using UnityEngine;

public class CanvasController : MonoBehaviour
{
    public Canvas canvas;
    public System.Collections.Generic.List<MonoBehaviour> mono;
    private bool lastActive = false;

    void Update()
    {
        if (canvas.enabled != lastActive)
        {
            for (int i = 0; i < mono.Count; i++)
                mono[i].enabled = canvas.enabled;
        }

        lastActive = canvas.enabled;
    }
}
