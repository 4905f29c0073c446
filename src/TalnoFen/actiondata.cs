/*
 * Parses one action entry of an object's JSON into ActionData: the Action to run, its target, an
 * optional timeout, conditions, a variable modification, a value and an animation. Action and
 * ModVariable are closed sets of string-named values, looked up through TypeSafeEnum.FromString.
 * Nested condition nodes are passed on to ConditionData and animation nodes to AnimationData.
 * ObjectData creates these objects for each of its action lists.
 */
using System;
using SimpleJSON;

namespace TalnoFen
{
    public class ActionData
    {
        public Action action;
        public string target;
        public int timeout;
        public ConditionData[] conditions;
        public ModVariable modVariable;
        public string value;
        public AnimationData animation;
        public bool bOr;

        public ActionData()
        {
            // All references start null, timeout starts at -1 and bOr starts false. The JSON
            // constructor uses the same -1 when timeout is absent.
            action = null;
            target = null;
            timeout = -1;
            conditions = null;
            modVariable = null;
            value = null;
            animation = null;
            bOr = false;
        }
        
        public ActionData(JSONNode node)
        {
            // action and target are read without checks, and every other key is optional.
            action = Action.FromString((string)node["action"]);
            target = (string)node["target"];
            timeout = -1;
            if (node["timeout"] != null)
            {
                timeout = (int)node["timeout"];
            }

            // Builds one ConditionData per array element, in the same order. Without the key,
            // conditions stays null rather than becoming an empty array.
            if (node["conditions"] != null)
            {
                JSONArray conds = node["conditions"].AsArray;
                conditions = new ConditionData[conds.Count];
                for (int i = 0; i < conds.Count; i++)
                {
                    conditions[i] = new ConditionData(conds[i]);
                }
            }

            // The JSON key is modtype, not modVariable.
            if (node["modtype"] != null)
            {
                modVariable = ModVariable.FromString((string)node["modtype"]);
            }
            if (node["value"] != null)
            {
                value = (string)node["value"];
            }
            if (node["animation"] != null)
            {
                animation = new AnimationData(node["animation"]);
            }
            // bOr is read as a string and parsed with Boolean.TryParse, which accepts true or
            // false in any letter case. Any other text makes the parse fail and leaves bOr false.
            if (node["bOr"] != null)
            {
                Boolean.TryParse((string)node["bOr"], out bOr);
            }
        }
    }
    /// <summary>
    /// Each name is the exact string expected in the action key of an action node.
    /// </summary>
    public sealed class Action : TypeSafeEnum
    {
        private Action(string name) : base(name) { }

        public static Action FromString(string name) => TypeSafeEnum.FromString<Action>(name);

        public static readonly Action LINK = new Action("link");
        public static readonly Action SHOW = new Action("show");
        public static readonly Action HIDE = new Action("hide");
        public static readonly Action PLAYMEDIA = new Action("playmedia");
        public static readonly Action STOPMEDIA = new Action("stopmedia");
        public static readonly Action PAUSEMEDIA = new Action("pausemedia");
        public static readonly Action SETTIME = new Action("settime");
        public static readonly Action PLAY = new Action("play");
        public static readonly Action PAUSE = new Action("pause");
        public static readonly Action JUMP = new Action("jump");
        public static readonly Action PAN =  new Action("pan");
        public static readonly Action ADDSCORE = new Action("addscore");
        public static readonly Action SETSCORE = new Action("setscore");
        public static readonly Action COMPLETE = new Action("complete");
        public static readonly Action ANIMATE = new Action("animate");
        public static readonly Action STOPANIMATE = new Action("stopanimate");
        public static readonly Action MODIFYVARIABLE = new Action("modifyvariable");
        public static readonly Action RESET = new Action("reset");
        public static readonly Action EXIT = new Action("exit");
        public static readonly Action ENABLE = new Action("enable");
        public static readonly Action DISABLE = new Action("disable");
        public static readonly Action RESETOBJ = new Action("resetobj");
    }

    /// <summary>
    /// Values for ActionData.modVariable, chosen by the modtype key of an action node.
    /// </summary>
    public sealed class ModVariable : TypeSafeEnum
    {
        private ModVariable(string name) :  base(name) {} 
        
        public static ModVariable FromString(string name) => TypeSafeEnum.FromString<ModVariable>(name);
        public static readonly ModVariable ADD = new ModVariable("add");
        public static readonly ModVariable SET = new ModVariable("set");
        public static readonly ModVariable SUBTRACT = new ModVariable("subtract");
        public static readonly ModVariable MULTIPLY = new ModVariable("multiply");
        public static readonly ModVariable DIVIDE = new ModVariable("divide");
        public static readonly ModVariable ROUND = new ModVariable("round");
        public static readonly ModVariable SCENE = new ModVariable("scene");
        public static readonly ModVariable ALL = new ModVariable("all");
    }
}
