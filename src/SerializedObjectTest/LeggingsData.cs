/*
 * Serializable EquipmentData subtype for leggings that adds no fields or behavior.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using System;

namespace SerializedObjectTest
{
    [Serializable]
    public class LeggingsData : EquipmentData
    {
    }
}
