/*
 * Initialises the child ImagePlane of an image object from scene object data, always after a 16 ms
 * timer, and subscribes the caller's ready callback to the plane's onObjectReady event before the
 * plane's Init runs. The id overload looks the data up through Iris and calls the data overload,
 * so it waits through two timers. That overload also places fixed objects against the camera's
 * view, or turns free, ungrouped ones by their pitch and yaw.
 */
using UnityEngine;
using System;

public class ImagePrefab : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.Log("Image prefab instantiated");
	}

	void Update() {
	}

	//Init dynamically created children
	public void InitChild(TalnoFen.ObjectData obj, Action onReadyCallback) {

		AsyncUtil.setTimeout(16, () => {
			var plane = this.transform.Find("ImagePlane").GetComponent<ImagePlane>();
			plane.onObjectReady += onReadyCallback;

			// Choice objects give the plane their full data; every other type passes only its id.
			if (obj.type == TalnoFen.ObjType.QCHOICE || obj.type == TalnoFen.ObjType.QCHOICECARD) {
				plane.Init(obj);
			}
			else {
				plane.Init(obj.id);
			}
		});
	}

	public void Init(TalnoFen.ObjectData obj, Action onReadyCallback) {

		AsyncUtil.setTimeout(16, () => {
			var plane = this.transform.Find("ImagePlane").GetComponent<ImagePlane>();

			// Position
			if (obj.isFixed) { 
				Camera mc = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
				// This is the view height at distance 1. A 60° field of view gives 2 × tan 30° ≈
				// 1.155, and a 16:9 aspect then gives a width near 2.05, which the offsets and HUD
				// factors scale.
				float height = 2.0f * Mathf.Tan (0.5f * mc.fieldOfView * Mathf.PI / 180) * 1;
				float width = height * mc.aspect;

				HudSizes.HudDim hudDim = HudSizes.GetDimensions (SystemInfo.deviceModel);
                float halfContentHeight = obj.offsetY > 0 ? hudDim.top : hudDim.bottom; 
				float halfContentWidth = hudDim.width; 

				this.transform.localPosition = new Vector3((float)obj.offsetX * (width / 2) * halfContentWidth,           
														   (float)obj.offsetY * (height / 2) * halfContentHeight, 0);
			}
			else if(!obj.isGrouped()) {
				this.transform.eulerAngles = new Vector3(-(float)obj.pitch, -(float)obj.yaw, 0);
			}

			plane.onObjectReady += onReadyCallback;
			plane.Init(obj.id);
		});
	}

	public void Init(string id, Action onReadyCallback)
	{
		AsyncUtil.setTimeout(16, () => {
			TalnoFen.ObjectData obj = TalnoFen.Iris.GetObjectById(id);
			Init (obj, onReadyCallback);
		});
	}
}
