/*
 * Extension helpers: a depth-first child search by partial name, and a deep copy made by a JSON
 * round trip.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;

public static class ExtensionUtils
{
    public static Transform FindChildRecursiveByName(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            // Contains makes this a substring match. Each child is tested before its descendants,
            // so the first hit in depth-first order wins.
            if (child.name.Contains(name))
            {
                return child;
            }

            Transform found = FindChildRecursiveByName(child, name); // 递归调用
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// 深拷贝任意对象（需可序列化）
    /// </summary>
    public static T DeepClone<T>(this T obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj), "Object cannot be null.");
        }

        // Only what Newtonsoft serializes carries over, so private fields without attributes take
        // their default values in the copy.
        string json = JsonConvert.SerializeObject(obj);
        return JsonConvert.DeserializeObject<T>(json);
    }
}
