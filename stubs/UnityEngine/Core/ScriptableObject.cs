// Part of the engine stand-in (replaces Unity): ScriptableObject, a data asset with the engine's messages.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(instance);
            Messages.SendAssetAwake(instance);
            return instance;
        }
    }
}
