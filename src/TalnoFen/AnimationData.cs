/*
 * Describes one animation, built from a JSON node, copied from another instance, or filled field
 * by field as EffectsData does. The nested AnimType limits the kind to a fixed set of named
 * values, looked up through TypeSafeEnum.FromString. Fields the JSON leaves out keep their
 * defaults: zero, null or false, except loop and autostart, which default to true.
 */
using SimpleJSON;

namespace TalnoFen
{
    public class AnimationData
    {
        public AnimType animType;
        public string anim_name;
        /// <summary>
        /// EffectsData stores -1 here for every spin effect it builds, while the JSON constructor
        /// takes whatever integer the node gives.
        /// </summary>
        public int spins;
        public float dur;
        /// <summary>
        /// Both flags start true, so a node with no loop or autostart key gives a looping,
        /// autostarting animation.
        /// </summary>
        public bool loop = true;
        public bool autostart = true;
        public float opacity;
        public float size;
        public string rgb;
        public bool hide;

        public AnimationData()
        {

        }
        public AnimationData(JSONNode node) 
        {
            // animType is read without a presence check, unlike the optional keys below.
            animType = AnimType.FromString((string)node["animType"]);
            if (node["spins"] != null)
            {
                spins = (int)node["spins"];
            }
            if (node["dur"] != null)
            {
                dur = (float)node["dur"]; 
            }
            if (node["opacity"] != null)
            {
                opacity = (float)node["opacity"];
            }
            if (node["size"] != null)
            {
                size = (float)node["size"];
            }
            if (node["rgb"] != null)
            {
                rgb = (string)node["rgb"];
            }
            if (node["anim_name"] != null)
            {
                anim_name = (string)node["anim_name"];
            }
            if (node["loop"] != null)
            {
                loop = (bool)node["loop"];
            }
            if (node["autostart"] != null)
            {
                autostart = (bool)node["autostart"];
            }
        }

        /// <summary>
        /// Copies field by field. The AnimType reference is shared, and its values are static
        /// readonly instances.
        /// </summary>
        public AnimationData(AnimationData orig)
        {
            animType = orig.animType;
            spins = orig.spins;
            dur = orig.dur;
            opacity = orig.opacity;
            size = orig.size;
            rgb = orig.rgb;
            anim_name=orig.anim_name;
            loop=orig.loop;
            autostart=orig.autostart;
        }
        public sealed class AnimType : TypeSafeEnum
        {
            private AnimType(string name) :  base(name) {} 
            
            /// <summary>
            /// Hands the lookup of a name such as spinx to TypeSafeEnum.FromString.
            /// </summary>
            public static AnimType FromString(string name) => TypeSafeEnum.FromString<AnimType>(name);
            public static readonly AnimType SPINX = new AnimType("spinx");
            public static readonly AnimType SPINY = new AnimType("spiny");
            public static readonly AnimType SPINZ = new AnimType("spinz");
            public static readonly AnimType OPACITY = new AnimType("opacity");
            public static readonly AnimType GROW = new AnimType("grow");
            public static readonly AnimType NAME = new AnimType("name");
            public static readonly AnimType CIRCLE = new AnimType("circle");
            public static readonly AnimType UNDO = new AnimType("undo");
            public static readonly AnimType STOP = new AnimType("stop");
            public static readonly AnimType MODELANIM = new AnimType("modelanim");
        }
    }
}
