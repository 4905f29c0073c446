using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TalnoFen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Weelco.VRKeyboard;

/// <summary>
/// The headset stand-in: one command a line (click, press, release, hover, leave, aim, look, recenter, key, button,
/// wait, offline, online, show, quit), acted out on the running program with frames run in between.
/// </summary>
public static class Headset
{
    static GameObject pressed;

    /// <summary>Runs one command; returns false for quit. A name that nothing answers to is told, and the session goes on.</summary>
    public static bool Run(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            return Act(parts[0], arg);
        }
        catch (ArgumentException e)
        {
            Console.WriteLine(e.Message);
            return true;
        }
    }

    static bool Act(string command, string arg)
    {
        switch (command)
        {
            case "click": Click(Find(arg)); break;
            case "press": Press(Find(arg)); break;
            case "release": Release(); break;
            // The pointing controller, the right hand, turns the way an object at that yaw and pitch lies.
            case "aim": Find("RightHand").transform.rotation = Direction(arg, -1); break;
            // The head turns in the tracking space: yaw to the right, pitch up.
            case "look": Find("CenterEyeAnchor").transform.localRotation = Direction(arg, 1); break;
            case "recenter": OVRInput.Recenter(); break;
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
            default: Console.WriteLine("unknown command: " + command); break;
        }
        Host.RunFrames(2);
        return true;
    }

    /// <summary>The pointer enters, the trigger is pressed and released over the object, and the pointer leaves.</summary>
    public static void Click(GameObject target)
    {
        Press(target);
        Host.RunFrames(1);
        Release();
        Send<IPointerClickHandler>(target, h => h.OnPointerClick(Pointer()));
        Host.RunFrames(1);
        Send<IPointerExitHandler>(target, h => h.OnPointerExit(Pointer()));
    }

    /// <summary>The pointer enters the object and the trigger goes down on it, and stays down until Release.</summary>
    public static void Press(GameObject target)
    {
        Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(Pointer()));
        OVRInput.Press(OVRInput.Button.PrimaryIndexTrigger);
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(Pointer()));
        pressed = target;
    }

    /// <summary>The trigger comes up on the pressed object, wherever the pointer is.</summary>
    public static void Release()
    {
        if (pressed != null)
        {
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(Pointer()));
        }
        pressed = null;
    }

    /// <summary>"YAW PITCH" in degrees as a rotation; yawSign -1 takes an object's yaw, which turns to the left.</summary>
    static Quaternion Direction(string arg, int yawSign)
    {
        float[] angles = arg.Split(' ').Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
        return Quaternion.Euler(-angles[1], yawSign * angles[0], 0);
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

    /// <summary>
    /// Each active object's path, with its text and whether it can be used; a scenario object's id, name and what its
    /// card shows; and any rotation.
    /// </summary>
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
            ObjectData data = go.GetComponent<ImagePlane>()?.getObjData();
            if (data != null) text.Append(" " + data.id + " (" + data.name + ")" + Shows(data));
            Vector3 angles = go.transform.localEulerAngles;
            if (angles != Vector3.zero) text.Append(" rotation " + angles);
            text.AppendLine();
        }
        return text.ToString();
    }

    /// <summary>What a scenario object's card shows: a text or question with its variables filled in, a choice's text, a timer's time.</summary>
    static string Shows(ObjectData data)
    {
        if (data.type == ObjType.TEXT || data.type == ObjType.QUESTION) return " \"" + Iris.GetVariableValue(data.txt) + "\"";
        if (data.type == ObjType.QCHOICE || data.type == ObjType.QCHOICECARD) return " \"" + data.txt + "\"";
        if (data.type == ObjType.TIMER) return " time " + Iris.GetVariableById(data.varid)?.value;
        return "";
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
