/*
 * Shows or hides the left and right XR controller objects of a rig to match the controller devices
 * the XR input system reports. Setup finds the controller objects under the rig and sets their
 * first visibility from a query of present devices. After that, the connect and disconnect events
 * switch them on and off while the component is enabled. Setup must run before those events can
 * act, since a handler skips any side whose object is still null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

public class ControllerPresenseHandler : MonoBehaviour
{
    [HideInInspector]
    public GameObject RightController;
    [HideInInspector]
    public GameObject LeftController;

    /// <summary>
    /// Subscribed here and removed in OnDisable, so only an enabled component reacts to device
    /// changes.
    /// </summary>
    private void OnEnable()
    {
        InputDevices.deviceConnected += InputDevices_deviceConnected;
        InputDevices.deviceDisconnected += InputDevices_deviceDisconnected;
    }

    public void Update()
    {

    }

    public void Setup(GameObject rig)
    {
        XRBaseController[] controllers = rig.GetComponentsInChildren<XRBaseController>();
        foreach (var controller in controllers)
        {
            // Sides are matched by "left" or "right" anywhere in the lower-cased object name, and
            // only among objects active at that moment. A name holding both words sets both
            // fields, and with several matches the last one wins. A controller object already
            // inactive when Setup runs is not picked up.
            if (controller.gameObject.activeSelf && controller.gameObject.name.ToLower().Contains("left"))
            {
                LeftController = controller.gameObject;
                LeftController.SetActive(IsLeftControllerPresent());
            }
            if (controller.gameObject.activeSelf && controller.gameObject.name.ToLower().Contains("right"))
            {
                RightController = controller.gameObject;
                RightController.SetActive(IsRightControllerPresent());
            }
        }
    }

    private void OnDisable()
    {
        InputDevices.deviceConnected -= InputDevices_deviceConnected;
        InputDevices.deviceDisconnected -= InputDevices_deviceDisconnected;
    }

    private void InputDevices_deviceDisconnected(InputDevice device)
    {
        // The whole device is serialized to indented JSON only for the log line.
        var jsonDevice = JsonConvert.SerializeObject(device, Formatting.Indented);
        Debug.Log("Input Device Disconnected: " + jsonDevice);
        // Because of the else-if, a device flagged both right and left is handled only as right on
        // disconnect, while the connect handler checks each side on its own.
        if (IsRightController(device))
        {
            Debug.Log("Right Controller DisConnected");
            if (RightController != null)
            {
                RightController.gameObject.SetActive(false);
            }
        }
        else if (IsLeftController(device))
        {

            Debug.Log("Left Controller DisConnected");
            if (LeftController != null)
            {
                LeftController.gameObject.SetActive(false);
            }
        }
    }

    private void InputDevices_deviceConnected(InputDevice device)
    {
        var jsonDevice = JsonConvert.SerializeObject(device, Formatting.Indented);
        Debug.Log("Input Device Connected: " + jsonDevice);
        if (IsRightController(device))
        {
            Debug.Log("Right Controller Connected");
            if (RightController != null)
            {
                RightController.gameObject.SetActive(true);
            }
        }
        if (IsLeftController(device))
        {
            Debug.Log("Left Controller Connected");
            if (LeftController != null)
            {
                LeftController.gameObject.SetActive(true);
            }
        }
    }

    bool IsRightController(InputDevice device)
    {
        // Both flags must be set; a device flagged Right but not Controller is ignored.
        return device.characteristics.HasFlag(InputDeviceCharacteristics.Right) &&
                            device.characteristics.HasFlag(InputDeviceCharacteristics.Controller);
    }

    bool IsLeftController(InputDevice device)
    {
        return device.characteristics.HasFlag(InputDeviceCharacteristics.Left) &&
                            device.characteristics.HasFlag(InputDeviceCharacteristics.Controller);
    }


    public bool IsRightControllerPresent()
    {
        var rightControllerDevices = new List<InputDevice>();
        // The query keeps devices carrying every flag passed, so this is true when at least one
        // device is both a controller and right-handed.
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Controller | InputDeviceCharacteristics.Right, rightControllerDevices);
        if ((rightControllerDevices).Count > 0)
        {
            return true;
        }
        return false;
    }
    public bool IsLeftControllerPresent()
    {
        var leftControllerDevices = new List<InputDevice>();
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Controller | InputDeviceCharacteristics.Left, leftControllerDevices);

        if ((leftControllerDevices).Count > 0)
        {
            return true;
        }
        return false;
    }

}
