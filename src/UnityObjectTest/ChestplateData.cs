/*
 * MonoBehaviour equipment component for chestplates that adds nothing to its base.
 */
using NaughtyAttributes;


using UnityEngine;
using UnityEngine.Events;

namespace UnityObjectTest {
    public class ChestplateData : MonobehaviourEquipmentData {

    }
}
