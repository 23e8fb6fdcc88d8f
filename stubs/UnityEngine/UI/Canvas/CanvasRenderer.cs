// Stand-in of the Unity engine: CanvasRenderer (plain: keeps the colour that the UI graphics cross-fade to).
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public void SetAlpha(float alpha)
        {
            m_Color.a = alpha;
        }
    }
}
