// Part of the engine stand-in (replaces Unity): Resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Every object of the type, active or not: the components of the scenes' objects and those objects.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Runtime.LiveObjects().ToArray())
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            // An array of the type asked for, as the engine gives, so that callers may cast it.
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        /// <summary>Unloads the assets that nothing uses: the stand-in keeps no asset apart from what references it, so it is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
