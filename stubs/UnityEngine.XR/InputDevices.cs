// Stand-in for Unity XR input (UnityEngine.XR): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    [Flags]
    public enum InputDeviceCharacteristics : uint
    {
        None = 0,
        HeadMounted = 1,
        HandTracking = 8,
        TrackedDevice = 32,
        Controller = 64,
        Left = 256,
        Right = 512
    }

    /// <summary>A connected device; plain values, so it serialises without loops.</summary>
    public struct InputDevice
    {
        internal InputDevice(string name, InputDeviceCharacteristics characteristics)
        {
            this.name = name;
            this.characteristics = characteristics;
        }

        public string name { get; }

        public InputDeviceCharacteristics characteristics { get; }
    }

    /// <summary>
    /// The connected devices: the headset alone at first, so no controller is found until a test connects one.
    /// </summary>
    public static class InputDevices
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>
        {
            new InputDevice("Oculus Quest", InputDeviceCharacteristics.HeadMounted | InputDeviceCharacteristics.TrackedDevice)
        };

        public static event Action<InputDevice> deviceConnected;
        public static event Action<InputDevice> deviceDisconnected;

        /// <summary>Clears the list, then adds every device that has all the given flags.</summary>
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            foreach (var device in devices)
            {
                if ((device.characteristics & desiredCharacteristics) == desiredCharacteristics)
                {
                    inputDevices.Add(device);
                }
            }
        }

        /// <summary>Stand-in only: connects a device and raises deviceConnected. Call on the loop thread.</summary>
        public static InputDevice Connect(string name, InputDeviceCharacteristics characteristics)
        {
            var device = new InputDevice(name, characteristics);
            devices.Add(device);
            deviceConnected?.Invoke(device);
            return device;
        }

        /// <summary>Stand-in only: disconnects a device and raises deviceDisconnected. Call on the loop thread.</summary>
        public static void Disconnect(InputDevice device)
        {
            if (devices.Remove(device))
            {
                deviceDisconnected?.Invoke(device);
            }
        }
    }
}
