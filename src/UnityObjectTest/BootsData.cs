/*
 * MonoBehaviour equipment component for boots that adds nothing to its base.
 */
using NaughtyAttributes;


using UnityEngine;
using UnityEngine.Events;

namespace UnityObjectTest{
    public class BootsData : MonobehaviourEquipmentData{

    }
}
