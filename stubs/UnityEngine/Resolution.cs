// Stand-in for the engine's Resolution: a screen mode.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height, refreshRate;
    }
}
