// Stand-in for UnityEngine.LayerMask (Unity engine): layer bit masks and the project's layer names
// (ProjectSettings).
namespace UnityEngine
{
    public partial struct LayerMask
    {
        private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName != null && ProjectSettings.layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }

        // Mask with the bit of every named layer; unknown names are skipped.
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

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
