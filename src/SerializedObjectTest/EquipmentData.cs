/*
 * A plain serializable equipment record with a name, a protection level and a material list, plus
 * helpers that read the list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace SerializedObjectTest {
    [Serializable]
    public class EquipmentData {
        public string Name;
        public float ProtectionLevel;
        public List<MaterialType> MaterialTypeList;

        /// <summary>
        /// MaterialTypeList must not be null. An empty list returns the text "No Material".
        /// </summary>
        public string GetFirstMaterialName() {
            if (MaterialTypeList.Count > 0)
                return "First material: " + MaterialTypeList[0].MaterialName;
            else return "No Material";
        }
        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public MaterialType GetMaterialAt(int index) {
            return MaterialTypeList[index];
        }
    }
}
