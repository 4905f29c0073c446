// Stand-in for the Oculus Integration (OVR): plain replacement so the project's code runs outside Unity.

public static class OVRHaptics
{
    public static class Config
    {
        public static int SampleRateHz { get; } = 320;
        public static int SampleSizeInBytes { get; } = 1;
        public static int MinimumBufferSamplesCount { get; } = 1;
        public static int OptimalBufferSamplesCount { get; } = 25;
        public static int MaximumBufferSamplesCount { get; } = 256;
    }

    public static readonly OVRHapticsChannel LeftChannel = new OVRHapticsChannel(0);
    public static readonly OVRHapticsChannel RightChannel = new OVRHapticsChannel(1);

    // One controller's vibration output; there is no device, so it keeps the last clip and prints a line for it.
    public class OVRHapticsChannel
    {
        private readonly string controller;

        public OVRHapticsChannel(uint outputIndex)
        {
            controller = outputIndex == 0 ? "left" : "right";
        }

        // Stand-in only: the clip of the last Preempt.
        public OVRHapticsClip LastClip { get; private set; }

        public void Preempt(OVRHapticsClip clip)
        {
            LastClip = clip;
            System.Console.WriteLine("[haptics] " + controller + " controller: " + clip.Count + " samples");
        }
    }
}
