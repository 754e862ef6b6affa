// Part of the engine stand-in (replaces Unity): a bit mask of the 32 layers, and the layers' names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        // The names of the layers; the engine's built-in ones, the rest unnamed until set.
        internal static readonly string[] layerNames = MakeLayerNames();

        private static string[] MakeLayerNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
                names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= layerNames.Length)
                return "";
            return layerNames[layer];
        }

        // The layer's index, or -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            return Array.IndexOf(layerNames, layerName);
        }

        // The mask with the bits of the named layers set; unknown names add nothing.
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
                throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
