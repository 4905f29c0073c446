// Stand-in for the Oculus Integration (OVR): plain replacement so the project's code runs outside Unity.

public class OVRHapticsClip
{
    private readonly byte[] samples;

    public OVRHapticsClip(int capacity)
    {
        Capacity = capacity >= 0 ? capacity : 0;
        samples = new byte[Capacity];
    }

    public int Capacity { get; private set; }
    public int Count { get; private set; }

    // Samples past the capacity are dropped.
    public void WriteSample(byte sample)
    {
        if (Count >= Capacity)
        {
            return;
        }
        samples[Count] = sample;
        Count++;
    }
}
