/*
 * Forwards each pointer enter, exit, down and up event on this object to the assigned ImagePlane,
 * so the hotspot reacts as the plane does.
 */
using UnityEngine.EventSystems;

public class HotspotCollider : UnityEngine.MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler , IPointerUpHandler
{
	/// <summary>
	/// Each handler calls this directly, so it must be assigned before any pointer event arrives.
	/// </summary>
	public ImagePlane imagePlane;

	public void OnPointerDown(PointerEventData eventData)
	{
		imagePlane.OnPointerDown(eventData);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		imagePlane.OnPointerEnter(eventData);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		imagePlane.OnPointerExit(eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		imagePlane.OnPointerUp(eventData);
	}
	
	void Start()
	{

	}

	void Update()
	{
		
	}
}
