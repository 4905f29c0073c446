/*
 * MonoBehaviour equipment component for helmets that adds nothing to its base.
 */
using NaughtyAttributes;


using UnityEngine;
using UnityEngine.Events;

namespace UnityObjectTest {
    public class HelmetData: MonobehaviourEquipmentData {
    }
}
