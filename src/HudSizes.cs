/*
 * Looks up HUD dimensions (top, bottom, width) for a device model string in a shared static table.
 * The table is filled on the first lookup. The lookup tries an exact key match, then a "samsung"
 * prefix, then device checks through TalnoFen.Iris, and finally a fixed default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HudSizes
{
    public class HudDim
    {
        public float top, bottom, width;

        public HudDim(float t, float b, float w)
        {
            top = t;
            bottom = b;
            width = w;
        }
    }

    /// <summary>
    /// Public and mutable. InitPresets uses Add, so it must run only once, because a second run
    /// throws on duplicate keys.
    /// </summary>
    public static Dictionary<string, HudDim> dimensions = new Dictionary<string, HudDim>();

    public static HudDim GetDimensions(string model) {
        // Presets load only while the table is empty.
        if (dimensions.Count == 0) {
            InitPresets();
        }
        // A null model throws here, because Dictionary rejects null keys.
        if (dimensions.ContainsKey(model)) {
            return dimensions[model];
        }
        if (model.StartsWith("samsung")) {
            return dimensions["Oculus GearVR"];
        }
        // First match wins, so Daydream is checked before Rift, and Rift before Vive.
        if (TalnoFen.Iris.isDevice(TalnoFen.Iris.Devices.DAYDREAM)) {
            return dimensions["Daydream Phone"];
        }

        if (TalnoFen.Iris.isDevice(TalnoFen.Iris.Devices.RIFT)) {
            return dimensions["Oculus Rift"];
        }

        if (TalnoFen.Iris.isDevice(TalnoFen.Iris.Devices.VIVE)) {
            return dimensions["HTC Vive"];
        }
        // A new default object is returned on each call and is not stored in the table.
        return new HudDim(0.45f, 0.5f, 0.5f);
    }
    public static void InitPresets() {
        dimensions.Add("Oculus Quest", new HudDim(0.30f, 0.6f, 0.45f));
        dimensions.Add("Oculus Pacific", new HudDim(0.47f, 0.52f, 0.52f));
        dimensions.Add("Oculus GearVR", new HudDim(0.3f, 0.48f, 0.44f));
        dimensions.Add("Pico Pico G2", new HudDim(0.4f, 0.46f, 0.45f));
        dimensions.Add("Pico Pico G2 4K", new HudDim(0.4f, 0.46f, 0.45f));
        dimensions.Add("Pico Pico Neo", new HudDim(0.4f, 0.46f, 0.45f));
        dimensions.Add("HTC Vive Focus", new HudDim(0.45f, 0.51f, 0.37f));
        dimensions.Add("Lenovo VR-1541F", new HudDim(0.38f, 0.6f, 0.48f));
        dimensions.Add("Daydream Phone", new HudDim(0.25f, 0.39f, 0.29f));
        dimensions.Add("HTC Vive", new HudDim(0.23f, 0.39f, 0.37f));
        dimensions.Add("Oculus Rift", new HudDim(0.4f, 0.58f, 0.62f));
    }
}
