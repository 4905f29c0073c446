// Stand-in for UnityGLTF (the project's clip-done events): plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;
using UnityEngine;

namespace UnityGLTF
{
    // Calls onDone once the named clip, having played, stops playing on this object's Animation.
    public class GLTFEvents : MonoBehaviour
    {
        private class Pending
        {
            public string clipName;
            public System.Action onDone;
            public bool seenPlaying;
        }

        private readonly List<Pending> pending = new List<Pending>();

        public void AddOnDoneEvent(string clipName, System.Action onDone)
        {
            pending.Add(new Pending { clipName = clipName, onDone = onDone });
        }

        void Update()
        {
            var anim = GetComponent<Animation>();
            if (anim == null || pending.Count == 0)
            {
                return;
            }
            // A copy, because onDone may add new events.
            foreach (var p in pending.ToArray())
            {
                bool playing = anim.IsPlaying(p.clipName);
                if (playing)
                {
                    p.seenPlaying = true;
                }
                else if (p.seenPlaying)
                {
                    pending.Remove(p);
                    p.onDone?.Invoke();
                }
            }
        }
    }
}
