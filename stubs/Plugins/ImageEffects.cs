// Stand-ins for the image effects Colorful.Pixelate and Unity Standard Assets' BloomOptimized and
// Antialiasing: plain components that are enabled or not; nothing is drawn.
namespace Colorful
{
    public class Pixelate : UnityEngine.MonoBehaviour { }
}

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : UnityEngine.MonoBehaviour { }

    public class Antialiasing : UnityEngine.MonoBehaviour { }
}
