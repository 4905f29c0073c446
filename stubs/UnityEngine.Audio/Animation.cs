// Stand-in for the Unity engine (legacy Animation): plain replacement so the project's code runs outside Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1
    }

    // One clip's playback state. Clips have no data here, so each lasts `length` seconds (1 s).
    public class AnimationState
    {
        internal bool playing;

        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }
        public float length { get; set; } = 1f;
    }

    // Enumerates its states. A state is made the first time its name is used, since the
    // stand-in glTF loader has no clips to register.
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in states)
                {
                    if (s.name == name)
                    {
                        return s;
                    }
                }
                var state = new AnimationState(name);
                states.Add(state);
                return state;
            }
        }

        public bool IsPlaying(string name)
        {
            foreach (var s in states)
            {
                if (s.name == name)
                {
                    return s.playing;
                }
            }
            return false;
        }

        public void CrossFade(string animation)
        {
            CrossFade(animation, 0.3f);
        }

        // Plays the named clip from its start and stops the others.
        public void CrossFade(string animation, float fadeLength)
        {
            var target = this[animation];
            foreach (var s in states)
            {
                s.playing = s == target;
            }
            target.time = 0f;
        }

        public void Stop()
        {
            foreach (var s in states)
            {
                s.playing = false;
                s.time = 0f;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(states).GetEnumerator();
        }

        // A clip set to Once stops at its end; others loop.
        void Update()
        {
            foreach (var s in states)
            {
                if (!s.playing)
                {
                    continue;
                }
                s.time += Time.deltaTime * s.speed;
                if (s.wrapMode == WrapMode.Once && s.time >= s.length)
                {
                    s.playing = false;
                    s.time = 0f;
                }
            }
        }
    }
}
