// Stand-in of the Unity engine: AnimationClip (plain: an asset with a name and a length; no curves).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
