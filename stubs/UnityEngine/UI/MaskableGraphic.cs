// Part of the engine stand-in (replaces Unity): MaskableGraphic, a Graphic that a mask may clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
