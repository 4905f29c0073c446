/*
 * Hides its object at Awake when DeviceModelName names one of four headset models and
 * Iris.isDevice reports a different device. Any other DeviceModelName leaves the object active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TalnoFen;

public class ControllerCheck : MonoBehaviour
{
    public String DeviceModelName;

    void Awake()
    {
        // The match against the Inspector string is exact and case-sensitive.
        if (DeviceModelName == "Oculus Go" && !Iris.isDevice(Iris.Devices.GO))
        { 
                gameObject.SetActive(false);
               
        }
        else if (DeviceModelName == "Oculus Quest" && !Iris.isDevice(Iris.Devices.QUEST))
        {
           
                gameObject.SetActive(false);

        }
        else if (DeviceModelName == "Oculus Rift" && !Iris.isDevice(Iris.Devices.RIFT))
        {

                gameObject.SetActive(false);
        }else if (DeviceModelName == "Gear VR" && !Iris.isDevice(Iris.Devices.GEARVR))
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {

    }

}
