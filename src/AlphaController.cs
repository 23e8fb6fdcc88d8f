using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales the alpha of every child Image by AlphaValue whenever AlphaValue changes.
/// </summary>
public class AlphaController : MonoBehaviour
{
    public List<Image> childs;
    public float AlphaValue = 0;
    public float lastAlpha = 0;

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
            // Multiplies the current alpha rather than setting it, so changes compound: 0.5 then
            // 0.5 again leaves 0.25 of the original.
            newC.a = newC.a * AlphaValue;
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
