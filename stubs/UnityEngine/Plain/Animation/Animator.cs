// Stand-in of the Unity engine: Animator (plain: keeps its parameters by name and the state that Play sets on each layer;
// no controller exists, so there are no transitions and no StateMachineBehaviour calls).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, AnimatorControllerParameter> parameterTable = new Dictionary<string, AnimatorControllerParameter>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
        // Behaviours given with AddBehaviour: their types are copied by Instantiate, each animator makes its own.
        private readonly List<string> behaviourTypes = new List<string>();
        [System.NonSerialized] private List<StateMachineBehaviour> behaviours;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorCullingMode cullingMode { get; set; }

        public AnimatorUpdateMode updateMode { get; set; }

        // The parameters this animator was given so far (no controller declares any).
        public AnimatorControllerParameter[] parameters
        {
            get { return new List<AnimatorControllerParameter>(parameterTable.Values).ToArray(); }
        }

        public static int StringToHash(string name)
        {
            return unchecked((int)Crc32(name ?? string.Empty));
        }

        public void SetBool(string name, bool value)
        {
            Declare(name, AnimatorControllerParameterType.Bool);
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return name != null && bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            Declare(name, AnimatorControllerParameterType.Float);
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return name != null && floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            Declare(name, AnimatorControllerParameterType.Int);
            ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return name != null && ints.TryGetValue(name, out value) ? value : 0;
        }

        // A trigger stays set until ResetTrigger: no transition ever consumes it.
        public void SetTrigger(string name)
        {
            Declare(name, AnimatorControllerParameterType.Trigger);
            bools[name] = true;
        }

        public void ResetTrigger(string name)
        {
            Declare(name, AnimatorControllerParameterType.Trigger);
            bools[name] = false;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1);
        }

        public void Play(string stateName, int layer)
        {
            if (layer < 0)
                layer = 0;
            stateName = stateName ?? string.Empty;
            int dot = stateName.LastIndexOf('.');
            int shortHash;
            int fullHash;
            if (dot >= 0)
            {
                shortHash = StringToHash(stateName.Substring(dot + 1));
                fullHash = StringToHash(stateName);
            }
            else
            {
                shortHash = StringToHash(stateName);
                fullHash = layer == 0 ? StringToHash("Base Layer." + stateName) : shortHash;
            }
            states[layer] = new AnimatorStateInfo(shortHash, fullHash, 0f);
        }

        public void Play(int stateNameHash)
        {
            states[0] = new AnimatorStateInfo(stateNameHash, stateNameHash, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return states.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo();
        }

        // No transition is ever running.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        // Advances the normalized time of the current states (each state is taken as one second long).
        public void Update(float deltaTime)
        {
            foreach (int layer in new List<int>(states.Keys))
            {
                AnimatorStateInfo info = states[layer];
                states[layer] = new AnimatorStateInfo(info.shortNameHash, info.fullPathHash, info.normalizedTime + deltaTime * speed);
            }
        }

        // No controller exists, so there is no behaviour unless one was added with AddBehaviour.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour behaviour in Behaviours())
            {
                T found = behaviour as T;
                if (found != null)
                    return found;
            }
            return null;
        }

        // Stand-in hook (not in Unity): gives this animator a state machine behaviour, as its controller would have,
        // so that GetBehaviour finds it. The stand-in never calls its OnState… methods.
        public T AddBehaviour<T>() where T : StateMachineBehaviour, new()
        {
            List<StateMachineBehaviour> own = Behaviours();
            T behaviour = new T();
            behaviourTypes.Add(typeof(T).AssemblyQualifiedName);
            own.Add(behaviour);
            return behaviour;
        }

        private List<StateMachineBehaviour> Behaviours()
        {
            if (behaviours == null)
                behaviours = new List<StateMachineBehaviour>();
            for (int i = behaviours.Count; i < behaviourTypes.Count; i++)
                behaviours.Add((StateMachineBehaviour)System.Activator.CreateInstance(System.Type.GetType(behaviourTypes[i], true)));
            return behaviours;
        }

        private void Declare(string name, AnimatorControllerParameterType type)
        {
            if (name == null || parameterTable.ContainsKey(name))
                return;
            parameterTable[name] = new AnimatorControllerParameter { name = name, type = type };
        }

        private static uint[] crcTable;

        private static uint Crc32(string text)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[i] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(text))
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
