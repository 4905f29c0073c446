// Stand-in for the Oculus Integration (OVR): plain replacement so the project's code runs outside Unity.

// Reports a Quest headset.
public static class OVRPlugin
{
    // Order matters: every value at or above Rift_DK1 counts as a Rift (Iris.isDevice).
    public enum SystemHeadset
    {
        None = 0,
        Oculus_Go = 1,
        Oculus_Quest = 2,
        Rift_DK1 = 0x1000
    }

    public static SystemHeadset GetSystemHeadsetType()
    {
        return SystemHeadset.Oculus_Quest;
    }
}
