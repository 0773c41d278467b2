// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers, with the project's fixed layer name/number table (the engine's built-in layers plus the game's own).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The project's layer table: the engine's built-in layers, then the layers the game names.
        private static readonly string[] s_LayerNames = BuildLayerTable();

        [SerializeField] private int m_Mask;

        private static string[] BuildLayerTable()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[6] = "Ground";
            names[7] = "GroundJumpable";
            names[8] = "GroundJumpableTimed";
            names[9] = "GroundMovable";
            names[10] = "GroundMovableJumpable";
            names[11] = "Obstacles";
            names[12] = "Player";
            names[13] = "PlayerTriggers";
            names[14] = "PlayerTriggerLedges";
            names[15] = "UnitsGeneric";
            names[16] = "Enemy";
            names[17] = "HealthSystem";
            return names;
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // -1 for a name the table does not hold.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < s_LayerNames.Length; i++)
            {
                if (s_LayerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        // The mask of the named layers; unknown names add nothing.
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException("layerNames");
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
