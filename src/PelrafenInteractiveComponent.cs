/*
 * Runs drag-and-drop and spinning of ImagePlane objects for VR pointers. Each instance is a left
 * hand, right hand or headset, and it registers itself in a static slot; the static methods pick
 * the active hand from these slots. setDragItem moves the item into that hand, fires begin-drag
 * and drag-out actions and clears its drop state. setHoverDropSpot records the target, and
 * dropDragItem parents the item to that spot or back home before it records the state and fires
 * onDrop. Between beginSpinDrag and endSpinDrag, the active instance's Update raycasts forward and
 * turns the item's effect layer by how far the hit point has moved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TalnoFen;

public class PelrafenInteractiveComponent : MonoBehaviour
{
    /// <summary>
    /// isHeadset takes precedence over isRight in both Start and OnDestroy.
    /// </summary>
    public bool isRight;

    public static bool isDragging = false;
    public bool isHeadset;

    public GameObject TwoDAnchor;
    public GameObject ThreeDAnchor;
    public GameObject controllerModels;

    /// <summary>
    /// One slot per role; the instance that started last fills it.
    /// </summary>
    public static PelrafenInteractiveComponent leftInstance, rightInstance, headsetInstance;
    public static ImagePlane dragObj;

    private static bool isSpinDragging;
    internal static bool isSpinning;
    
    private static ImagePlane imagePlane;
    private static ImagePlane hoveringDropSpot;
    /// <summary>
    /// Both points are in the local space of whichever collider the ray hit. The start is fixed at
    /// the first hit of a spin, and the end follows every frame.
    /// </summary>
    private static Vector3? spinDragStartPt = null;
    private static Vector3? spinDragEndPt = null;
    private static GameObject spinObj;
    private static Vector3? savedAngles = null;
    /// <summary>
    /// World rotation of the spin object when the spin began. Each frame's rotation is built from
    /// this, not accumulated, so the angle depends only on total pointer travel.
    /// </summary>
    private static Quaternion? savedQuat = null;
    private static Renderer savedRenderer = null;
    /// <summary>
    /// Holds only the controllers that were active at drag start, so controllers that were already
    /// off stay off after the drop.
    /// </summary>
    private static List<GameObject> hiddenControllers = null;

    /// <summary>
    /// Only this instance's Update runs the spin raycast, so the other hand cannot also turn the
    /// object.
    /// </summary>
    private static PelrafenInteractiveComponent activeSpinInstance;

    /// <summary>
    /// Each instance runs at most one position tween and one scale tween; starting a new one
    /// replaces the old without finishing it.
    /// </summary>
    private TinyTween.Vector3Tween postween;
    private Transform postweenxform;
    private TinyTween.Vector3Tween scaletween;
    private Transform scaletweenxform;

    // Use this for initialization
    void Start()
    {
        if(isHeadset)
        {
            headsetInstance = this;
        } else if(isRight)
        {
            rightInstance = this;
        } else
        {
            leftInstance = this;
        }
    }

    private void OnDestroy()
    {
        // The identity check keeps a newer instance that already took the slot from being cleared.
        if (isHeadset && PelrafenInteractiveComponent.headsetInstance == this)
        {
            PelrafenInteractiveComponent.headsetInstance = null;
        }
        if (!isHeadset && isRight && PelrafenInteractiveComponent.rightInstance == this)
        {
            PelrafenInteractiveComponent.rightInstance = null;
        }
        if (!isHeadset && !isRight && PelrafenInteractiveComponent.leftInstance == this)
        {
            PelrafenInteractiveComponent.leftInstance = null;
        }
    }

    private static PelrafenInteractiveComponent getActiveInstance()
    {
        // If we are dragging with the right hand use the right instance
        // If we are dragging with the left hand use the left instance
        // If we are dragging with the headset use the headset instance
        PelrafenInteractiveComponent curr = null;
        var right = false;
        var left = false;
        var headset = false;

        // With both hands present the dominant hand decides. With only the right hand, right is
        // used. Otherwise left is chosen, so the result is null when no hand is registered.
        if (rightInstance != null && leftInstance != null)
        {
            right = OVRInput.GetDominantHand() == OVRInput.Handedness.RightHanded;
            left = OVRInput.GetDominantHand() == OVRInput.Handedness.LeftHanded;
        }
        else if (rightInstance != null)
        {
            right = true;
        }
        else
        {
            left = true;
        }

        if (right)
        {
            curr = rightInstance;
        }
        else if (left)
        {
            curr = leftInstance;
        }
        else if (headset)
        {
            curr = headsetInstance;
        }

        return curr;
    }

    public static void setDragItem(ImagePlane obj)
    {
        // A second drag is ignored until dropDragItem ends the current one.
        if (!isDragging)
        {
            isDragging = true;
            dragObj = obj;

            reparentObjForDD(obj, null, true, null);

            Iris.fireActions(dragObj.getObjData().onBeginDrag, dragObj.getId());

            // If the item was sitting in a drop zone, that zone's onDragOut fires before the
            // item's drop state is cleared.
            if (Iris.isDragItemOnAnyDropZone(obj.getId()))
            {
                ImagePlane dz = Iris.getDropZoneForDragItem(obj.getId());
                TalnoFen.Iris.fireActions(dz.getObjData().onDragOut, dz.getId());
            }

            Iris.setDDState(dragObj.getId(), null);

            Iris.onSwitchDraggingState(true);

            // Hide the hands and controllers while dragging
            if (dragObj.getObjData().hasModel)
            {
                // Controllers are hidden only for 3D model items and only if they are tagged
                // HidableController.
                GameObject[] controllers = GameObject.FindGameObjectsWithTag("HidableController");
                hiddenControllers = new List<GameObject>();
                foreach (var controller in controllers)
                {
                    if (controller.activeSelf)
                    {
                        hiddenControllers.Add(controller);
                        controller.SetActive(false);
                    }
                }
            }
        }
    }

    public static void setHoverDropSpot(ImagePlane dropSpot)
    {
        // Outside a drag the hover is ignored; passing null clears the target.
        if (isDragging)
        {
            hoveringDropSpot = dropSpot;
        }
    }

    public static bool userStillHoldingDown()
    {
        bool ret = false;
        return ret;
    }

    public static void dropDragItem()
    {
        if (isDragging)
        {
            // The drag state clears now; onDone, which for model items runs 500 ms later, acts on
            // the dropped item and spot kept here, so a drag begun meanwhile is left alone.
            isDragging = false;
            var droppedObj = dragObj;
            var dropSpot = hoveringDropSpot;
            dragObj = null;
            hoveringDropSpot = null;

            // Restore the hidden hand models
            if (hiddenControllers != null)
            {
                // Controllers come back before the drop animation starts, not after onDone.
                foreach (var controller in hiddenControllers)
                {
                    controller.SetActive(true);
                }
                hiddenControllers = null;
            }

            // After the reparent, the drop state is set to the spot or cleared, then the item's
            // onDrop fires, then the spot's.
            reparentObjForDD(droppedObj, dropSpot, false, () =>
            {

                //On successful Drop / Dragging Space
                if (dropSpot != null)
                {
                    Iris.setDDState(droppedObj.getId(), dropSpot.getId());

                    // Passing null leaves the spot as if the pointer had just left it, ending its
                    // hover look.
                    dropSpot.OnPointerExit(null);
                }
                else
                {
                    Iris.setDDState(droppedObj.getId(), null);
                }

                Iris.fireActions(droppedObj.getObjData().onDrop, droppedObj.getId());

                if (dropSpot)
                {
                    Iris.fireActions(dropSpot.getObjData().onDrop, dropSpot.getId());
                }

                // If a new drag began during the 500 ms drop delay, the dragging state is left on
                // for it.
                if (!isDragging)
                {
                    Iris.onSwitchDraggingState(false);
                }
            });
        }
    }
    
    public static void beginSpinDrag(ImagePlane obj)
    {
        // Further calls are ignored until endSpinDrag.
        if (!isSpinDragging)
        {
            isSpinning = true;
            Iris.onSwitchSpinningState(true);
            activeSpinInstance = getActiveInstance();

            // Physics.Raycast skips disabled colliders, so enabling this gives the pointer's ray a
            // surface on the object for the duration of the spin.
            obj.spinCollider.enabled = true;

            isSpinDragging = true;
            imagePlane = obj;

            // Init Rotation Anchor
            spinObj = obj.effectLayer;
            // The local angles are kept only to be cleared at the end; the rotation math uses the
            // saved world quaternion.
            savedAngles = spinObj.transform.localEulerAngles;
            savedQuat = spinObj.transform.rotation;
        }   

    }

    public static void endSpinDrag()
    {
        if (isSpinDragging)
        {
            Iris.onSwitchSpinningState(false);
            isSpinning = false;

            isSpinDragging = false;
            spinDragStartPt = null;
            spinDragEndPt = null;

            imagePlane.spinCollider.enabled = false;
            savedAngles = null;
            // Saving inner's world rotation, putting the spin object back to its start and then
            // reassigning inner's world rotation bakes the spin into inner.
            var tmp = imagePlane.inner.transform.rotation;
            spinObj.transform.rotation = (Quaternion)savedQuat;
            imagePlane.inner.transform.rotation = tmp;
            spinObj = null;
            savedQuat = null;

            imagePlane = null;
            activeSpinInstance = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Postion tween, used for the item snapping into your hand "animation"
        if (postween != null)
        {
            // Advanced by frame time and written to the transform each frame; the tween is dropped
            // once it reports Stopped.
            postween.Update(Time.deltaTime);
            postweenxform.localPosition = postween.CurrentValue;
            if (postween.State == TinyTween.TweenState.Stopped)
            {
                postween = null;
            }
        }

        // Scale tween, use for the item scaling in "animation" when it's let go
        if (scaletween != null)
        {
            scaletween.Update(Time.deltaTime);
            scaletweenxform.localScale = scaletween.CurrentValue;
            if (scaletween.State == TinyTween.TweenState.Stopped)
            {
                scaletween = null;
            }
        }

        if (isSpinDragging && activeSpinInstance == this)
        {
            RaycastHit hit;
            Ray ray = new Ray(transform.position, transform.forward);

            Debug.DrawRay(ray.origin, ray.direction, Color.red);
            // Any collider on the pointer's forward ray counts, at unlimited range.
            if(Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity))
            {
                var hitLocalPos = hit.collider.transform.InverseTransformPoint(hit.point);
                if (spinDragStartPt == null)
                {
                    spinDragStartPt = hitLocalPos;
                }
            
                spinDragEndPt = hitLocalPos;

                // Each local unit of travel is 250°. A hit moving 0.1 in negative x and 0.04 in
                // positive y gives growL = 25° and growW = 10°.
                var growL = (-(((Vector3)spinDragEndPt).x - ((Vector3)spinDragStartPt).x)) * 250;
                var growW = (((Vector3)spinDragEndPt).y - ((Vector3)spinDragStartPt).y) * 250;

                // Multiplying on the right applies both turns about the object's own axes as they
                // were at spin start.
                spinObj.transform.rotation = (Quaternion)(savedQuat) * 
                                                        Quaternion.AngleAxis(growL, Vector3.right) * 
                                                        Quaternion.AngleAxis(growW, Vector3.up);            
            }            
        }
    }

    /// <summary>
    /// With dragging set, inner moves onto the active hand's anchor: the 3D anchor for model items,
    /// the 2D anchor otherwise. Without it, the whole item is parented to the drop zone, or back to
    /// its own parent, and inner returns to effectLayerZAxis before onDone runs.
    /// </summary>
    internal static void reparentObjForDD(ImagePlane dragItem, ImagePlane dropZone, bool dragging = false, System.Action onDone = null)
    {
        if (dragging)
        {
            var inst = getActiveInstance();
            // Parent Drag
            GameObject anchor = dragItem.getObjData().hasModel ? inst.ThreeDAnchor : inst.TwoDAnchor;

            dragItem.inner.gameObject.transform.SetParent(anchor.transform, false);

            if (!dragItem.getObjData().hasModel)
            {
                dragItem.inner.transform.localEulerAngles = new Vector3(0, -180, 0);
            }
            else if (dragItem.getObjData().hasModel)
            {
                // A model flies in from one unit ahead to the anchor over 0.4 s while the anchor's
                // parent shrinks from 25 to 1 over 0.3 s.
                anchor.transform.localPosition = new Vector3(0, 0, 1);
                inst.postween = new TinyTween.Vector3Tween();
                inst.postweenxform = anchor.transform;
                inst.postween.Start(anchor.transform.localPosition,
                                    new Vector3(0, 0, 0), 0.4f, TinyTween.ScaleFuncs.Linear);

                // We need to move this up, awkward that we restore it on transform
                anchor.transform.parent.localScale = new Vector3(25, 25, 25);
                inst.scaletween = new TinyTween.Vector3Tween();
                inst.scaletweenxform = anchor.transform.parent;
                inst.scaletween.Start(inst.scaletweenxform.localScale,
                                    new Vector3(1, 1, 1), 0.3f, TinyTween.ScaleFuncs.QuadraticEaseOut);
            }
        }
        else
        {
            // Parent to New Drop Zone, local position is important to determine success vs. failure animation
            // of a drag item attempt
            if (dropZone != null)
            {
                // SetParent with false keeps local values, so zeroing first puts the item at the
                // origin of the zone's peripheral layer.
                dragItem.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                dragItem.gameObject.transform.SetParent(dropZone.peripheralLayer.transform, false);
                // Flick
                if (!dragItem.getObjData().hasModel)
                {
                    dragItem.inner.transform.localEulerAngles = new Vector3(0, -180, 0);
                }
                else
                {
                    dragItem.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
            }
            else
            {
                // With no drop zone, grouped items return to their offset through resetOffsetPos;
                // others go one unit along local z.
                if (dragItem.isGrouped()) {
                    dragItem.resetOffsetPos();
                }
                else {
                    dragItem.gameObject.transform.localPosition = new Vector3(0, 0, 1);
                }

                if (!dragItem.getObjData().hasModel)
                {
                    dragItem.inner.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
                else if (!dragItem.isGrouped())
                {
                    dragItem.transform.localEulerAngles = new Vector3(0, 180, 0);
                }

                // Don't fly back but treat it like a drop animation
                dragItem.gameObject.transform.SetParent(dragItem.parent.transform, false);
            }

            // Model items with a callback animate home: inner keeps its world pose when
            // reparented, gets back its old local rotation, eases to the origin and grows from
            // 0.002 to 1 over 0.5 s. Without a model or a callback, inner snaps back and onDone
            // runs at once.
            if (dragItem.getObjData().hasModel &&
                onDone != null)
            {
                var save = dragItem.inner.gameObject.transform.localRotation;
                // The scale tween ends at 1, so the original scale is kept here and restored once
                // the 500 ms timer fires.
                var save2 = dragItem.inner.gameObject.transform.localScale;
                dragItem.inner.gameObject.transform.SetParent(dragItem.effectLayerZAxis.transform, true);
                dragItem.inner.gameObject.transform.localRotation = save;

                var inst = getActiveInstance();
                inst.postween = new TinyTween.Vector3Tween();
                inst.postweenxform = dragItem.inner.gameObject.transform;
                inst.postween.Start(inst.postweenxform.localPosition,
                                    new Vector3(0, 0, 0), 0.5f, TinyTween.ScaleFuncs.QuadraticEaseIn);

                // We need to move this up, awkward that we restore it on transform
                dragItem.inner.gameObject.transform.localScale = new Vector3(0.002f, 0.002f, 0.002f);
                inst.scaletween = new TinyTween.Vector3Tween();
                inst.scaletweenxform = dragItem.inner.gameObject.transform;
                inst.scaletween.Start(inst.scaletweenxform.localScale,
                                    new Vector3(1, 1, 1), 0.5f, TinyTween.ScaleFuncs.QuadraticEaseIn);

                AsyncUtil.setTimeout(500, () => {
                    dragItem.inner.gameObject.transform.localScale = save2;
                    onDone();
                });
            }
            else
            {
                // Move it back to drag item
                dragItem.inner.gameObject.transform.SetParent(dragItem.effectLayerZAxis.transform, false);

                onDone?.Invoke();
            }
        }
    }
}
