// Stand-in for the engine's MovieTexture: a video texture whose playback state is kept; no frames are decoded.
namespace UnityEngine
{
    public class MovieTexture : Texture
    {
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }
}
