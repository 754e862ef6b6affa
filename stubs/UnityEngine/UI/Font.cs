// Part of the engine stand-in (replaces Unity): Font, an asset that a Text names; nothing is drawn with it.
namespace UnityEngine
{
    public sealed class Font : Object
    {
    }
}
