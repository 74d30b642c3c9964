// Stand-in for the Unity engine's AudioSource and AudioClip: they keep what is set; no sound plays.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;
        public float volume = 1;
        public bool mute;
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object { }
}
