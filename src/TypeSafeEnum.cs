/*
 * Base class for enum-like types whose values are public static fields of the subclass, each
 * carrying a name. FromString uses reflection to find the static field of type T whose name
 * matches exactly. It returns null for null or unknown input.
 */
using System;
using UnityEngine;

public abstract class TypeSafeEnum
{
    public readonly String name;

    protected TypeSafeEnum(String name)
    {
        this.name = name;
    }

    public static T FromString<T>(String cond) where T : TypeSafeEnum
    {
        if (cond == null)
        {
            return null;
        }
        foreach (var prop in typeof(T).GetFields())
        {
            // Matching is case-sensitive and covers only public fields of type T.
            if (prop.FieldType == typeof(T) && (prop.GetValue(null) as TypeSafeEnum).name == cond)
            {
                return prop.GetValue(null) as T;
            }
        }

        //If we hit here, we forgot to add the enum to the enum list.
        Debug.LogError("Did you forget to add the following to " + typeof(T));
        Debug.LogError("public static readonly " + typeof(T) + " " + cond.ToUpper() + " = new " + typeof(T) + "(\"" + cond + "\");");
        return null;
    }
}
