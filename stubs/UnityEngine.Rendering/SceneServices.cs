// Stand-in for the Unity engine (camera, colliders, physics, render settings, colour parsing, device info): plain replacement so the project's code runs outside Unity.
using System.Globalization;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// Fixed in this stub; Unity derives it from the target size unless it is set.
        /// </summary>
        public float aspect { get; set; } = 1440f / 1600f;
    }

    public class ReflectionProbe : Behaviour
    {
        public int RenderProbe()
        {
            // Renders nothing and gives 0 in this stub; Unity starts a render and returns its ID.
            return 0;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
        public Vector3 center { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public static class Physics
    {
        // Rays hit the enabled BoxColliders of active objects: the nearest box the ray enters from outside.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float nearest = maxDistance;
            // Only BoxColliders are tested in this stub; Unity's raycast hits every collider type.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled)
                {
                    continue;
                }
                // The ray in the box's own space, where the box is axis-aligned.
                Vector3 o = box.transform.InverseTransformPoint(origin);
                Vector3 d = box.transform.InverseTransformPoint(origin + direction) - o;
                Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                if (!Slab(o.x, d.x, min.x, max.x, ref enter, ref exit) || !Slab(o.y, d.y, min.y, max.y, ref enter, ref exit)
                    || !Slab(o.z, d.z, min.z, max.z, ref enter, ref exit) || enter < 0)
                {
                    continue;
                }
                Vector3 point = box.transform.TransformPoint(o + d * enter);
                float distance = Vector3.Distance(origin, point);
                if (distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = box, point = point };
                }
            }
            return hitInfo.collider != null;
        }

        // Narrows the ray's span [enter, exit] to where it lies between min and max on one axis.
        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (d == 0)
            {
                return o >= min && o <= max;
            }
            float a = (min - o) / d, b = (max - o) / d;
            enter = Mathf.Max(enter, Mathf.Min(a, b));
            exit = Mathf.Min(exit, Mathf.Max(a, b));
            return enter <= exit;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; } = new Material();
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            // A fixed name in this stub; Unity reports the model of the device running the app.
            get { return "Oculus Quest"; }
        }
    }

    public static class ColorUtility
    {
        // Accepts #rgb, #rgba, #rrggbb and #rrggbbaa. On failure the colour is (0,0,0,0).
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            // Only '#' forms parse in this stub; Unity also accepts colour names such as red.
            if (htmlString == null || !htmlString.StartsWith("#"))
            {
                return false;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var wide = "";
                foreach (char c in hex)
                {
                    wide += new string(c, 2);
                }
                hex = wide;
            }
            if (hex.Length == 6)
            {
                hex += "ff";
            }
            uint v;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
            {
                return false;
            }
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xff) / 255f, ((v >> 8) & 0xff) / 255f, (v & 0xff) / 255f);
            return true;
        }
    }
}
