// Stand-in for the Shapes2D asset: plain replacement so the project's code runs outside Unity.
using System;
using UnityEngine;

namespace Shapes2D
{
    // A struct, so a cloned Shape gets its own copy of the settings.
    [Serializable]
    public struct ShapeSettings
    {
        public Color outlineColor;
    }

    public class Shape : MonoBehaviour
    {
        public ShapeSettings settings;
    }
}
