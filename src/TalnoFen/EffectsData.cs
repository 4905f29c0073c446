/*
 * Holds at most one animation per effect slot of an object, and each slot stays null until it is
 * filled. The JSON constructor fills each slot whose key is present, giving it a fixed AnimType
 * and reading only the sub-keys that slot uses. Merge lets a second EffectsData overwrite the
 * slots it has filled and keeps the rest. ObjectData uses the opacity slot to override its own
 * opacity.
 */
using SimpleJSON;

namespace TalnoFen
{
	public class EffectsData
    {
        public AnimationData opacity;
        public AnimationData spinx;
        public AnimationData spiny;
        public AnimationData spinz;
        public AnimationData name;
        public AnimationData modelanim;

        public EffectsData()
        {

        }
        /// <summary>
        /// Shallow copy: the new instance points at the same AnimationData objects, so a change
        /// inside one slot shows through both.
        /// </summary>
        public EffectsData(EffectsData orig)
        {
            opacity = orig.opacity;
            spinx = orig.spinx;
            spiny = orig.spiny;
            spinz = orig.spinz;
            name = orig.name;
            modelanim = orig.modelanim;
        }

        /// <summary>
        /// Only the non-null slots of merge replace ours. For example, if merge has spinx set and
        /// opacity null, spinx is replaced and the current opacity stays.
        /// </summary>
        public void Merge(EffectsData merge)
        {
            if (merge.opacity != null)
            {
                opacity = merge.opacity;
            }
            if (merge.spinx != null)
            {
                spinx = merge.spinx;
            }
            if (merge.spiny != null)
            {
                spiny = merge.spiny;
            }
            if (merge.spinz != null)
            {
                spinz = merge.spinz;
            }
            if (merge.name != null)
            {
                name = merge.name;
            }
            if (merge.modelanim != null)
            {
                modelanim = merge.modelanim;
            }
        }

        public EffectsData(JSONNode node)
        {
            if (node["opacity"] != null)
            {
                // The value sits one level down, under opacity.opacity.
                opacity = new AnimationData
                {
                    animType = AnimationData.AnimType.OPACITY,
                    opacity = (float)node["opacity"]["opacity"]
                };
            }

            if (node["name"] != null)
            {
                // Only the presence of the key matters, and no sub-keys are read.
                name = new AnimationData
                {
                    animType = AnimationData.AnimType.NAME
                };
            }

            if (node["spiny"] != null)
            {
                // Spin slots always get spins = -1, and only dur comes from the node.
                spiny = new AnimationData
                {
                    animType = AnimationData.AnimType.SPINY,
                    spins = -1,
                    dur = (float) node["spiny"]["dur"]
                };
            }

            if (node["spinx"] != null)
            {
                spinx = new AnimationData
                {
                    animType = AnimationData.AnimType.SPINX,
                    spins = -1,
                    dur = (float) node["spinx"]["dur"]
                };
            }

            if (node["spinz"] != null)
            {
                spinz = new AnimationData
                {
                    animType = AnimationData.AnimType.SPINZ,
                    spins = -1,
                    dur = (float) node["spinz"]["dur"]
                };
            }

            if (node["modelanim"] != null)
            {
                // loop is forced to true whatever the node says, while autostart and anim_name are
                // read without presence checks.
                modelanim = new AnimationData
                {
                    animType = AnimationData.AnimType.MODELANIM,
                    loop = true,
                    autostart = (bool) node["modelanim"]["autostart"],
                    anim_name = (string) node["modelanim"]["anim_name"]
                };
            }
        }
    }
}
