// Stand-in for the EazyTools SoundManager asset: plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;
using UnityEngine;

namespace EazyTools.SoundManager
{
    // One playable UI sound; there is no audio device, so Play does nothing.
    public class Audio
    {
        public Audio(int audioID, AudioClip clip, float volume)
        {
            AudioID = audioID;
            Clip = clip;
            Volume = volume;
        }

        public int AudioID { get; }
        public AudioClip Clip { get; }
        public float Volume { get; set; }
        public void Play()
        {
        }
    }

    public static class SoundManager
    {
        private static readonly List<Audio> uiSounds = new List<Audio>();
        private static int nextID;

        // The UI sound made for this clip by an earlier PlayUISound, or null.
        public static Audio GetUISoundAudio(AudioClip audioClip)
        {
            if (audioClip == null)
            {
                return null;
            }
            return uiSounds.Find(a => a.Clip == audioClip);
        }

        public static int PlayUISound(AudioClip clip)
        {
            return PlayUISound(clip, 1f);
        }

        // A null clip (asset "none") is ignored.
        public static int PlayUISound(AudioClip clip, float volume)
        {
            if (clip == null)
            {
                return -1;
            }
            var audio = GetUISoundAudio(clip);
            if (audio == null)
            {
                audio = new Audio(nextID++, clip, volume);
                uiSounds.Add(audio);
            }
            audio.Volume = volume;
            audio.Play();
            return audio.AudioID;
        }
    }
}
