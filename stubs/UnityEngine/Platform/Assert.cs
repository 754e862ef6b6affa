// Part of the engine stand-in (replaces Unity): the UnityEngine.Assertions namespace. The files import it and call no assertion;
// the engine strips assertions from release players, and the stand-in is one.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
