/*
 * Shows a confirm dialog on start with an empty callback.
 */
using UnityEngine;

public class TestDialog : MonoBehaviour

{

	void Start ()

	{

		ConfirmDialog.ShowConfirmDialog (() => {});

	}



	void Update ()

	{

	

	}

}
