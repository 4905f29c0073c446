/*
 * Plays a short vibration clip on the haptic output that PelrafenInputModule provides. The clip is
 * built once, on the first Vibrate call, and reused after that.
 */
using UnityEngine;

public static class Haptics
{
    static bool initialized = false;
    static OVRHapticsClip _clip = null;

    static void init()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;

        Debug.Log(OVRHaptics.Config.MinimumBufferSamplesCount);
        Debug.Log(OVRHaptics.Config.MaximumBufferSamplesCount);
        Debug.Log(OVRHaptics.Config.OptimalBufferSamplesCount);
        Debug.Log(OVRHaptics.Config.SampleRateHz);
        Debug.Log(OVRHaptics.Config.SampleSizeInBytes);

        int sampleCount = 15;
        _clip = new OVRHapticsClip(sampleCount);
        for (int i = 0; i < _clip.Capacity; i++)
        {
            // Five sine cycles over sampleCount samples. Each value is shifted into 0..1 and
            // scaled to a byte from 0 to 155; sample 0 gives 0.5 * 155 = 77.5, which truncates to
            // 77.
            float v = 0.5f + 0.5f * Mathf.Sin((float)i / sampleCount * 5.0f * Mathf.PI * 2);
            _clip.WriteSample((byte)(v * 155));
        }
    }

    public static void Vibrate()
    {
        init();
        var output = PelrafenInputModule.GetHapticOutput();
        if (output != null)
        {
            output.Preempt(_clip);
        }
    }
}
