// Stand-in of the Unity engine: AnimatorControllerParameter (plain: a parameter that an Animator was given, with its defaults).
namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }

        public float defaultFloat { get; set; }

        public int defaultInt { get; set; }

        public bool defaultBool { get; set; }
    }
}
