// Stand-in of the Unity engine: Renderer (plain: keeps its materials and whether it is enabled; draws nothing, so it is
// never visible). As in Unity, `material` makes this renderer its own copy of its first material on first use.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] slots = new Material[0];

        public bool enabled { get; set; } = true;

        public bool isVisible { get { return false; } }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set
            {
                if (slots.Length == 0)
                    slots = new Material[1];
                else
                    slots = (Material[])slots.Clone();
                slots[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared != null && shared.Owner == this)
                    return shared;
                Material own = shared == null ? new Material((Shader)null) : new Material(shared) { name = shared.name + " (Instance)" };
                own.Owner = this;
                sharedMaterial = own;
                return own;
            }
            set { sharedMaterial = value; }
        }
    }
}
