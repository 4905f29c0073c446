/*
 * Parses one condition of an action: the object or pair of objects it checks, the Condition test,
 * and an optional target. Condition is a closed set of tests, each named by the exact string in
 * the JSON condition key. Most tests come in positive and negated pairs, such as shown and
 * notshown.
 */
using SimpleJSON;

namespace TalnoFen
{
    public class ConditionData
    {
        public string objectid;
        public string objectid2;
        public Condition condition;
        public string target;
        
        /// <summary>
        /// The node is one element of an action's conditions array, passed in by ActionData.
        /// </summary>
        public ConditionData(JSONNode node)
        {
            // objectid stays null when the object key is missing, and objectid2 and target
            // likewise keep null.
            objectid = null;
            if (node["object"] != null)
            {
                objectid = (string)node["object"];
            }
            if (node["object2"] != null)
            {
                objectid2= (string)node["object2"];
            }
            // The condition key is read without a presence check.
            condition = Condition.FromString((string)node["condition"]);
            if (node["target"] != null)
            {
                target = (string) node["target"];
            }
            
        }
    }

    public sealed class Condition : TypeSafeEnum
    {
        private Condition(string name) : base(name) { }

        public static Condition FromString(string name) => TypeSafeEnum.FromString<Condition>(name);

        /// <summary>
        /// The field names shorten the JSON strings: NEQUAL is notequal, GT is greater, GTE is
        /// gtequal, LT is less and LTE is ltequal.
        /// </summary>
        public static readonly Condition EQUAL = new Condition("equal");
        public static readonly Condition NEQUAL = new Condition("notequal");
        public static readonly Condition GT = new Condition("greater");
        public static readonly Condition GTE = new Condition("gtequal");
        public static readonly Condition LT = new Condition("less");
        public static readonly Condition LTE = new Condition("ltequal");        
        /// <summary>
        /// From here to NOTDROPPED, each N- or NOT-prefixed value is the not-form of the value
        /// before it.
        /// </summary>
        public static readonly Condition SELECTED= new Condition("selected");
        public static readonly Condition NSELECTED = new Condition("notselected");
        public static readonly Condition SHOWN = new Condition("shown");
        public static readonly Condition NSHOWN = new Condition("notshown");        
        public static readonly Condition PASS = new Condition("pass");
        public static readonly Condition NPASS = new Condition("notpass");
        public static readonly Condition CORRECT = new Condition("correct");
        public static readonly Condition NCORRECT = new Condition("notcorrect");
        public static readonly Condition ANSWERED= new Condition("answered");
        public static readonly Condition NANSWERED = new Condition("notanswered");
        public static readonly Condition PLAYED = new Condition("played");
        public static readonly Condition NPLAYED = new Condition("notplayed");
        public static readonly Condition VISITED = new Condition("visited");
        public static readonly Condition NVISITED = new Condition("notvisited");
        public static readonly Condition CONTAINS = new Condition("contains");
        public static readonly Condition NOTCONTAINS  = new Condition("notcontains");
        public static readonly Condition DROPPED  = new Condition("dropped");
        public static readonly Condition NOTDROPPED  = new Condition("notdropped");
        /// <summary>
        /// containsobj has no not-form partner.
        /// </summary>
        public static readonly Condition CONTAINSOBJ = new Condition("containsobj");
    }       
}
