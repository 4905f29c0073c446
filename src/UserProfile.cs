/*
 * Shows the welcome label and the current user's full name at start, and hides both when there is
 * no user or the name is empty.
 */
using Models;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserProfile : MonoBehaviour {

    public TextMeshProUGUI fullName;
    public TextMeshProUGUI welcome;

    // Use this for initialization
    void Start()
    {
        // Read once at Start, so later user changes are not shown.
        User user = Services.UserControl.control.user;
        Debug.Log("UserProfile User: " + user);
        if (user != null && !String.IsNullOrEmpty(user.fullName))
        {
            welcome.gameObject.SetActive(true);
            fullName.gameObject.SetActive(true);
            fullName.text = user.fullName;
        } 
        else
        {
            welcome.gameObject.SetActive(false);
            fullName.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
}
