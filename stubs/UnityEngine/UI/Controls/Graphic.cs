// Stand-in of the Unity engine: Graphic, the base of the UI visuals (plain: keeps colour, material and raycast flag;
// a cross-fade sets the CanvasRenderer's colour at once, nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // As in Unity, a UI graphic lives on a RectTransform and has a CanvasRenderer.
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material { get; set; }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        // The tint that Unity would tween to is applied to the CanvasRenderer at once (without useAlpha
        // its alpha stays).
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CanvasRenderer renderer = canvasRenderer;
            if (renderer == null)
                return;
            if (!useAlpha)
                targetColor.a = renderer.GetColor().a;
            renderer.SetColor(targetColor);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer renderer = canvasRenderer;
            if (renderer == null)
                return;
            renderer.SetAlpha(alpha);
        }
    }
}
