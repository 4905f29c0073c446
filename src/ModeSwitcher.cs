/*
 * Waits until the VR controls report IsInit, then activates the login loader; the scenario loader
 * is left untouched.
 */
using UnityEngine;
using System.Collections;

public class ModeSwitcher : MonoBehaviour
{
    public GameObject loginLoader;
    public GameObject scenarioLoader;
    public CreateVRControls createVrControls;

    IEnumerator Start()
    {
        yield return new WaitUntil(()=> createVrControls.IsInit); 
        loginLoader.SetActive(true);
    }
}
