// Stand-in for Unity's standard assets: the antialiasing image effect, which here draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// An image effect on a camera; enabling it is kept, and there is no image to smooth.
    /// </summary>
    public class Antialiasing : MonoBehaviour
    {
    }
}
