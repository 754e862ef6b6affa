// Part of the engine stand-in (replaces Unity): the UnityEngine.Profiling namespace. The files import it and call none of the Profiler's members.
namespace UnityEngine.Profiling
{
    public static class Profiler { }
}
