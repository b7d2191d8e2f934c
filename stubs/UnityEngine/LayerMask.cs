// Stand-in for the Unity engine's layer type (UnityEngine.LayerMask), with the project's layer table (Unity's built-in layers, then the game's).
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// The names are fixed here, whereas Unity reads them from the project's Tags and Layers
        /// settings.
        /// </summary>
        private static readonly string[] layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Obstacles", "TouchAreas", "Decorations", "TouchBlockers", "PlayArea", "", "", "",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
        };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < layerNames.Length ? layerNames[layer] : "";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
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
