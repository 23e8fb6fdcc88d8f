/*
 * A Button that also drives the Text components under its target graphic. The texts are switched
 * on and off with the button. On a color-tint transition, their alpha fades to the alpha of the
 * state color times the color multiplier. The target graphic itself cross-fades to the state color
 * whatever the transition mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonText : Button
{
    private Text[] m_graphics;

    protected Text[] Graphics
    {
        get
        {
            // Children are collected only on first access, so targetGraphic must be assigned by
            // then, and texts added later are not included.
            if (m_graphics == null) { m_graphics = targetGraphic.transform.GetComponentsInChildren<Text>(); }
            return m_graphics;
        }
    }

    protected override void OnDisable()
    {
        foreach (var graph in Graphics) { graph.enabled = false; }
        base.OnDisable();
    }
    protected override void OnEnable()
    {
        foreach (var graph in Graphics) { graph.enabled = true; }
        base.OnEnable();
    }
    /// <summary>
    /// Replaces the base transition entirely, so sprite swap and animation modes do nothing here.
    /// Any state not listed falls back to black.
    /// </summary>
    protected override void DoStateTransition(SelectionState state, bool instant)
    {

        Color color;

        switch (state)
        {
            case SelectionState.Normal:
                color = this.colors.normalColor;
                break;
            case SelectionState.Highlighted:
                color = this.colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                color = this.colors.pressedColor;
                break;
            case SelectionState.Disabled:
                color = this.colors.disabledColor;
                break;
            default:
                color = Color.black;
                break;
        }

        // Nothing fades while the object is inactive in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            if (targetGraphic != null)
                targetGraphic.CrossFadeColor(color, instant ? 0f : this.colors.fadeDuration, true, true);

            switch (transition)
            {
                case Transition.ColorTint:
                    // Multiplying the color also multiplies its alpha. For example, a disabled
                    // color with alpha 0.5 and a multiplier of 1 fades the texts to 0.5.
                    ColorTween(color * this.colors.colorMultiplier, instant);
                    break;
                case Transition.SpriteSwap:
                    break;
                case Transition.Animation:
                    break;

                default:
                    break;
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant)
    {
        if (targetGraphic == null)
            return;

        // Kill all ongoing coroutines
        StopAllCoroutines();

        foreach (var graph in Graphics)
        {
            // Only alpha is faded on the texts, and instant transitions use a duration of zero.
            graph.CrossFadeAlpha(targetColor.a, instant ? 0f : this.colors.fadeDuration, true);
        }

    }
}
