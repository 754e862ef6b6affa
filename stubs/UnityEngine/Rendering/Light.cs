// Part of the engine stand-in (replaces Unity): Light, which keeps its color and lights nothing.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        [SerializeField] private Color colorValue = Color.white;

        public Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }
    }
}
