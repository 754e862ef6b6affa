// Part of the engine stand-in (replaces Unity): the UnityEngine.U2D namespace. The files import it and use none of its types.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
