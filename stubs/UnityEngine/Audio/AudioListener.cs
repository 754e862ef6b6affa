// Part of the engine stand-in (replaces Unity): AudioListener, the ears in the scene; nothing is heard here.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour { }
}
