/*
 * Holds one scenario variable as a string and applies arithmetic or text edits to it. Each
 * operation first checks whether both sides parse as numbers; integer text takes an exact integer
 * path widened to long, any other number takes the float path, and non-numeric values fall back to
 * text behaviour or stay unchanged. AddValue, SubtractValue and SetValue pass their argument
 * through Iris.GetVariableValue first.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalnoFen
{
    public class VariableData
    {
        public string id;
        public string name;
        public string value;
        public string substitutionName;

        public VariableData()
        {

        }

        public VariableData(VariableData orig)
        {
            this.id = orig.id;
            this.name = orig.name;
            this.value = orig.value;
            this.substitutionName = orig.substitutionName;

        }

        public VariableData(string id, string name, string value, string substitutionName)
        {
            this.id = id;
            this.name = name;
            this.value = value;
            this.substitutionName = substitutionName;
        }

        public VariableData(JSONNode node)
        {
            this.id = node["id"];
            Iris.resetRuntimeFlag(this.id);
            this.name = node["name"];
            this.value = node["value"];
            // The name wrapped in percent signs, e.g. "score" becomes "%score%".
            this.substitutionName = "%" + this.name + "%";
        }

        public void AddValue(string valueToAdd)
        {
            valueToAdd = Iris.GetVariableValue(valueToAdd);
            if (IsNumericValue(this.value) && IsNumericValue(valueToAdd))
            {
                // Integers are summed in long, so "2147483647" plus "1" yields "2147483648" rather
                // than wrapping; "1.5" plus "2" goes through float and gives "3.5".
                if (IsFloatValue(this.value) || IsFloatValue(valueToAdd))
                    this.value = "" + (float.Parse(this.value) + float.Parse(valueToAdd));
                else
                    this.value = "" + ((long)int.Parse(this.value) + int.Parse(valueToAdd));
            }
            else
            {
                // Non-numeric input appends text, e.g. "abc" plus "1" gives "abc1".
                this.value += valueToAdd;
            }

        }


        public void SubtractValue(string valueToSub)
        {
            valueToSub = Iris.GetVariableValue(valueToSub);
            if (IsNumericValue(this.value) && IsNumericValue(valueToSub))
            {
                if (IsFloatValue(this.value) || IsFloatValue(valueToSub))
                    this.value = "" + (float.Parse(this.value) - float.Parse(valueToSub));
                else
                    this.value = "" + ((long)int.Parse(this.value) - int.Parse(valueToSub));
            }


            else
            {
                // Text subtraction removes only a trailing match, e.g. "hello world" minus "world"
                // gives "hello "; any other text leaves the value unchanged.
                if (this.value.EndsWith(valueToSub))
                {
                    int index = this.value.LastIndexOf(valueToSub);
                    if (index >= 0)
                    {
                        String newString = this.value.Remove(index, valueToSub.Length);
                        this.value = newString;
                    }
                }
            }
        }


        public void MultiplyValue(string valueToMult)
        {
            // Unlike AddValue, the argument is used as given without Iris.GetVariableValue, and
            // non-numeric input leaves the value unchanged.
            if (IsNumericValue(this.value) && IsNumericValue(valueToMult))
            {
                if (IsFloatValue(this.value) || IsFloatValue(valueToMult))
                    this.value = "" + (float.Parse(this.value) * float.Parse(valueToMult));
                else
                    this.value = "" + ((long)int.Parse(this.value) * int.Parse(valueToMult));
            }
        }


        public void DivideValue(string valueToDiv)
        {
            if (IsNumericValue(this.value) && IsNumericValue(valueToDiv))
            {
                // Always divides in float and keeps two decimals: "10" divided by "3" gives 333.33
                // after scaling by 100, which rounds to 333 and then becomes 3.33; a zero divisor
                // leaves the value unchanged.
                if (float.Parse(valueToDiv) != 0)
                    this.value = "" + (Math.Round((double)((float.Parse(this.value) / float.Parse(valueToDiv)) * 100f)) / 100.0);
            }
        }


        public void RoundValue()
        {
            if (IsNumericValue(this.value))
            {
                // Math.Round rounds midpoints to even, so "2.5" becomes "2"; integer text is only
                // reparsed, so "007" becomes "7".
                if (IsFloatValue(this.value))
                    this.value = "" + (Math.Round(float.Parse(this.value)));
                else
                    this.value = "" + int.Parse(this.value);
            }
        }


        public void SetValue(string valueToSet)
        {
            this.value = Iris.GetVariableValue(valueToSet);
        }

        static bool IsIntegerValue(string valueToCheck)
        {
            // Text outside the int range, such as "3000000000", fails here but passes
            // float.TryParse, so it is handled as a float.
            return valueToCheck == null ? false : int.TryParse(valueToCheck, out _);
        }

        static bool IsFloatValue(string valueToCheck)
        {
            // float.TryParse also accepts integer text such as "3", so plain integers are excluded
            // here and take the exact integer path.
            return valueToCheck == null ? false : float.TryParse(valueToCheck, out _) && !IsIntegerValue(valueToCheck);
        }

        public static bool IsNumericValue(string valueToCheck)
        {
            return IsFloatValue(valueToCheck) || IsIntegerValue(valueToCheck);
        }

        public bool IsNumericValue()
        {
            return IsNumericValue(value);
        }
    }
}
