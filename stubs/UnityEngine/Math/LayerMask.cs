// Stand-in for UnityEngine.LayerMask (Unity engine): layer bit masks and the project's layer names.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct LayerMask
    {
        private int m_Mask;

        // The project's layers: Unity's built-in ones, then the game's named layers from 8 up.
        // 8 holds enemies (BrachinGoo puts its goo on 8 and FairyBottleGem finds it on "Enemies"),
        // 9 is the parasol-only layer BrambleBopperDamage switches to.
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Enemies", 8 },
            { "ParasolHitOnly", 9 },
            { "Ground", 10 },
            { "Platforms", 11 },
            { "Destructibles", 12 },
            { "Player", 13 },
            { "Climbable", 14 },
            { "CameraBounds", 15 },
            { "EnemyBoundaries", 16 },
        };

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName != null && layers.TryGetValue(layerName, out int layer) ? layer : -1;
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
