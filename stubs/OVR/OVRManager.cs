// Stand-in for the Oculus Integration (OVR): plain replacement so the project's code runs outside Unity.

// The headset always has focus and is worn.
public class OVRManager
{
    public static bool hasInputFocus { get; } = true;

    public static OVRManager instance { get; } = new OVRManager();

    public bool isUserPresent { get; } = true;
}
