// Stand-in of the Unity engine: LayerMask (real: the layer-name table and the 32-bit masks GetMask makes from it).
// The project's TagManager is not in the repository, so the user layers that the scripts name are
// given fixed numbers from 8 up here; the built-in layers keep Unity's numbers.

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] layerNames = BuildNames();

        static string[] BuildNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            // User layers named by the game's scripts.
            names[8] = "Player";
            names[9] = "Ball";
            names[10] = "Terrain";
            names[11] = "OnlyWithBall";
            names[12] = "UI2";
            names[13] = "CAMERA1";
            names[14] = "CAMERA2";
            return names;
        }

        /// <summary>The layer number of the name, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            for (int i = 0; i < layerNames.Length; i++)
                if (layerNames[i] == layerName) return i;
            return -1;
        }

        /// <summary>The mask with the bits of the named layers; unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) return 0;
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
