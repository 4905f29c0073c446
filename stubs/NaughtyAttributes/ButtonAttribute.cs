// Stand-in for the NaughtyAttributes library: plain replacement so the project's code runs outside Unity.
using System;

namespace NaughtyAttributes
{
    // Editor-only inspector button; no runtime behaviour.
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : Attribute
    {
    }
}
