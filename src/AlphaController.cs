/*
 * Fades a group of UI Images together: each child Image found at Awake gets its recorded alpha
 * multiplied by AlphaValue, and Update reapplies this only on frames where AlphaValue changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlphaController : MonoBehaviour
{
    public List<Image> childs;
    public float AlphaValue = 0;
    public float lastAlpha = 0;
    /// <summary>
    /// Per-image alpha at first use; e.g. a base of 0.8 with AlphaValue 0.5 gives 0.4.
    /// </summary>
    private Dictionary<Image, float> baseAlphas = new Dictionary<Image, float>();

    private void Awake()
    {
        childs = new List<Image>(GetComponentsInChildren<Image>());
        UpdateAlpha();
    }

    private void UpdateAlpha()
    {
        foreach (Image i in childs)
        {
            Color newC = i.color;
            // Scales the original alpha recorded on first use, so changes do not compound.
            float baseA;
            if (!baseAlphas.TryGetValue(i, out baseA))
            {
                baseA = newC.a;
                baseAlphas[i] = baseA;
            }
            newC.a = baseA * AlphaValue;
            i.color = newC;
        }
    }

    private void Update()
    {
        if (AlphaValue != lastAlpha)
        {
            UpdateAlpha();
        }
        lastAlpha = AlphaValue;
    }
}
