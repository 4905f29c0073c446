using UnityEngine;

/// <summary>
/// The scene's VR pointer input. Haptic feedback goes to the controller of the dominant hand,
/// the one that points; with no enabled module in the scene there is nothing to vibrate.
/// </summary>
public class PelrafenInputModule : MonoBehaviour
{
    static PelrafenInputModule instance;

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static OVRHaptics.OVRHapticsChannel GetHapticOutput()
    {
        if (instance == null)
        {
            return null;
        }
        return OVRInput.GetDominantHand() == OVRInput.Handedness.LeftHanded
            ? OVRHaptics.LeftChannel
            : OVRHaptics.RightChannel;
    }
}
