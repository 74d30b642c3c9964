// Stand-in for the Unity engine's Animator: triggers and bools are kept so they can be read back,
// and the current clip is the one the scene (the host) sets. Animation events are the host's.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public AnimationClip currentClip;
        public List<string> triggers = new List<string>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            currentClip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = currentClip } };
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class AnimationClip : Object
    {
        public float length;
    }
}
