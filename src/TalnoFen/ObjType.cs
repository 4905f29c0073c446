/*
 * Names the kinds of scene object, each tied to the string that ObjectData reads from the JSON
 * type key.
 */
namespace TalnoFen
{
    public sealed class ObjType : TypeSafeEnum
    {
        private ObjType(string name) : base(name) { }

        public static ObjType FromString(string name) => TypeSafeEnum.FromString<ObjType>(name);
        public static readonly ObjType HOTSPOT= new ObjType("hotspot");
        public static readonly ObjType IMAGE = new ObjType("image");
        public static readonly ObjType TEXT = new ObjType("text");
        public static readonly ObjType QUESTION = new ObjType("question");
        public static readonly ObjType AUDIO = new ObjType("audio");
        public static readonly ObjType VIDEO = new ObjType("video");
        public static readonly ObjType TIMER = new ObjType("timer");
        public static readonly ObjType GROUP = new ObjType("group");
        public static readonly ObjType LAYER = new ObjType("layer");
        public static readonly ObjType MODEL = new ObjType("model");
        /// <summary>
        /// renderQuestion passes these two strings when it creates the choice objects of a
        /// question, using the card form for the choice-cards appearance.
        /// </summary>
        public static readonly ObjType QCHOICE = new ObjType("questionchoice");
        public static readonly ObjType QCHOICECARD = new ObjType("questionchoicecard");
    }
}
