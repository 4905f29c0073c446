/*
 * Registers itself with the service locator once the locator exists, then relays presses of a
 * configured back-button input action as the backButtonClick event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
public class InputService : MonobehaviourService
{
    [SerializeField]
    private InputAction backButton;

    public event Action backButtonClick;

    public override IEnumerator Start()
    {
        yield return new WaitUntil(() => Services.Singleton<CVRServiceLocator>.Instance != null);
        Services.Singleton<CVRServiceLocator>.Instance.Register(this);
        backButton.performed += BackButton_performed;
        backButton.Enable();
    }

    private void BackButton_performed(InputAction.CallbackContext obj)
    {
        // With no subscribers, a press is simply dropped.
        backButtonClick?.Invoke();
    }

    private void Update()
    {

    }
}
