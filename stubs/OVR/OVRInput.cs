// Stand-in for the Oculus Integration (OVR): plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;
using UnityEngine;

// No controller is attached: every button reads false unless the stand-in-only Press was called.
public static class OVRInput
{
    public enum Button
    {
        None,
        One,
        Back,
        PrimaryIndexTrigger,
        SecondaryIndexTrigger
    }

    public enum RawButton
    {
        None,
        B
    }

    public enum Controller
    {
        None,
        Active
    }

    public enum Handedness
    {
        RightHanded,
        LeftHanded
    }

    // The frame during which each pressed button reads true.
    private static readonly Dictionary<Button, int> pressedButtons = new Dictionary<Button, int>();
    private static int recenteredFrame = -1;

    public static bool Get(Button virtualMask, Controller controllerMask = Controller.Active)
    {
        lock (pressedButtons)
        {
            return pressedButtons.TryGetValue(virtualMask, out var frame) && frame == Time.frameCount;
        }
    }

    // A press lasts one frame, so it went down on the frame it reads true.
    public static bool GetDown(Button virtualMask, Controller controllerMask = Controller.Active)
    {
        return Get(virtualMask, controllerMask);
    }

    // Raw buttons are never pressed.
    public static bool Get(RawButton rawMask, Controller controllerMask = Controller.Active)
    {
        return false;
    }

    // True during the frame after the stand-in-only Recenter.
    public static bool GetControllerWasRecentered(Controller controllerMask = Controller.Active)
    {
        return recenteredFrame == Time.frameCount;
    }

    public static Handedness GetDominantHand()
    {
        return Handedness.RightHanded;
    }

    // Stand-in only: the button reads true during the next frame only.
    public static void Press(Button button)
    {
        lock (pressedButtons)
        {
            pressedButtons[button] = Time.frameCount + 1;
        }
    }

    // Stand-in only: the headset's recenter, seen during the next frame only.
    public static void Recenter()
    {
        recenteredFrame = Time.frameCount + 1;
    }

    // Forgets every press and recenter; Host.Reset calls it, since the frame count starts again from 0.
    internal static void Clear()
    {
        lock (pressedButtons)
        {
            pressedButtons.Clear();
        }
        recenteredFrame = -1;
    }
}
