using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Weelco.VRKeyboard;

/// <summary>
/// The headset stand-in: one command a line (click, hover, leave, key, button, wait, offline, online, show, quit),
/// acted out on the running program with frames run in between.
/// </summary>
public static class Headset
{
    /// <summary>Runs one command; returns false for quit.</summary>
    public static bool Run(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click": Click(Find(arg)); break;
            case "hover": Send<IPointerEnterHandler>(Find(arg), h => h.OnPointerEnter(Pointer())); break;
            case "leave": Send<IPointerExitHandler>(Find(arg), h => h.OnPointerExit(Pointer())); break;
            case "key": UnityEngine.Object.FindObjectOfType<VRKeyboardFull>().Press(arg); break;
            case "button": OVRInput.Press((OVRInput.Button)Enum.Parse(typeof(OVRInput.Button), arg)); break;
            case "wait": Host.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture)); return true;
            case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
            case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
            case "show": Console.WriteLine(Show()); break;
            case "quit": return false;
            case "": break;
            default: Console.WriteLine("unknown command: " + parts[0]); break;
        }
        Host.RunFrames(2);
        return true;
    }

    /// <summary>The pointer enters, the trigger is pressed and released over the object, and the pointer leaves.</summary>
    public static void Click(GameObject target)
    {
        Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(Pointer()));
        OVRInput.Press(OVRInput.Button.PrimaryIndexTrigger);
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(Pointer()));
        Host.RunFrames(1);
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(Pointer()));
        Send<IPointerClickHandler>(target, h => h.OnPointerClick(Pointer()));
        Host.RunFrames(1);
        Send<IPointerExitHandler>(target, h => h.OnPointerExit(Pointer()));
    }

    /// <summary>An object by name or /path, else a scenario object by its id or name.</summary>
    public static GameObject Find(string name)
    {
        GameObject found = GameObject.Find(name);
        if (found != null)
        {
            return found;
        }
        ImagePlane plane = UnityEngine.Object.FindObjectsOfType<ImagePlane>()
            .FirstOrDefault(p => p.getObjData() != null && (p.getId() == name || p.getObjData().name == name));
        if (plane == null)
        {
            throw new ArgumentException("nothing named " + name);
        }
        return plane.gameObject;
    }

    /// <summary>Each active object's path, with its text and whether it can be used.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            string path = "";
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                path = "/" + t.name + path;
            }
            var label = go.GetComponent<TMPro.TMP_Text>();
            var legacy = go.GetComponent<Text>();
            var input = go.GetComponent<TMPro.TMP_InputField>();
            var selectable = go.GetComponent<Selectable>();
            text.Append(path);
            if (label != null) text.Append(" \"" + label.text + "\"");
            if (legacy != null) text.Append(" \"" + legacy.text + "\"");
            if (input != null) text.Append(" \"" + input.text + "\"");
            if (selectable != null) text.Append(selectable.interactable && selectable.enabled ? " [enabled]" : " [disabled]");
            text.AppendLine();
        }
        return text.ToString();
    }

    static PointerEventData Pointer()
    {
        return new PointerEventData(null);
    }

    static void Send<T>(GameObject target, Action<T> call) where T : class
    {
        foreach (T handler in target.GetComponents<Component>().OfType<T>().ToList())
        {
            call(handler);
        }
    }
}
