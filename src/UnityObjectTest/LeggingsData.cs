/*
 * MonoBehaviour equipment component for leggings that adds nothing to its base.
 */
using NaughtyAttributes;


using UnityEngine;
using UnityEngine.Events;

namespace UnityObjectTest {
    public class LeggingsData : MonobehaviourEquipmentData {
    }
}
