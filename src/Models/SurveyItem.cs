/*
 * Holds one survey question and checks answers to it in two stages. Filter runs on each edit and
 * returns the text to keep, falling back to the old value when the new one breaks a rule. Validate
 * checks a final value and explains any failure in m. Type must be set, because both methods call
 * ToLower on it. MinVal and MaxVal are parsed as int, and a non-integer bound makes int.Parse
 * throw.
 */
using System;

namespace BrineRio.Models
{
    public class SurveyItem
    {
        public int Id { get; set; }
        public int Sequence { get; set; }
        public String Prompt { get; set; }
        public String Placeholder { get; set; }
        public bool Required { get; set; }
        private string response;
        public string Response
        {
            get => response; 
            set => response = value;
        }
        public String Type { get; set; } //"num" | "text"
        public int? MaxLen { get; set; }
        public String MinVal { get; set; }
        public String MaxVal { get; set; }
        public uint? Scale { get; set; }
        public string ClassName { get; set; }

        public virtual string Filter(string oldValue, string newValue)
        {
            if ("num".Equals(Type.ToLower()))
            {
                // Blank input clears the answer to null rather than being rejected.
                if (String.IsNullOrWhiteSpace(newValue)) return null;

                // With MinVal "0", "1,2.5" becomes "125". With MinVal "-10" or none, only commas
                // are removed, so "12.5" fails to parse and the old value is kept.
                if (!String.IsNullOrEmpty(MinVal) && ! (int.Parse(MinVal) < 0)) {
                    // only remove decimal and comma if number cannot be negative
                    newValue = newValue.Trim().Replace(".", "").Replace(",", "");
                }
                else
                {
                    newValue = newValue.Trim().Replace(",", "");
                }

                int number;
                if (!int.TryParse(newValue, out number))
                {
                    return oldValue;
                }

                // Only the upper bound applies while typing; -5 with MinVal "0" passes here and is
                // caught later by Validate.
                if (!String.IsNullOrEmpty(MaxVal))
                {
                    if (int.Parse(MaxVal) < number)
                    {
                        return oldValue;
                    }
                }
            }
            else if ("text".Equals(Type.ToLower()))
            {
                if (String.IsNullOrWhiteSpace(newValue)) return null;

                // With MaxLen 3, typing "abcd" keeps the old value.
                if (MaxLen != null && MaxLen.Value < newValue.Length)
                {
                    return oldValue;
                }
            }

            // Types other than num and text pass through unchanged, blanks included.
            return newValue;
        }

        public virtual bool Validate(string v, out string m)
        {
            m = null;

            // An empty or null answer fails only when Required, with the message "Required".
            if (String.IsNullOrEmpty(v))
            {
                if (Required)
                {
                    m = "Required";
                    return false;
                }
                return true;
            }
            else
            {
                            // A non-empty answer of any type other than num always passes; text
                            // length is left to Filter.
                            if ("num".Equals(Type.ToLower())) {
                int number;
                if (!int.TryParse (v, out number)) {
                    m = "Value " + v + " is not a number.";
                    return false;
                }
                
                if (!String.IsNullOrEmpty(MinVal)) {
                    // With MinVal "1" and MaxVal "10", "0" fails here with a message naming 1.
                    if (int.Parse (MinVal) > number) {
                        m = "Value " + v + " must be greater than or equal to " + MinVal;
                        return false;
                    }
                }
                if (!String.IsNullOrEmpty(MaxVal)) {
                    if (int.Parse (MaxVal) < number) {
                        m = "Value " + v + " must be less than or equal to " + MaxVal;
                        return false;
                    }
                }
            }
            return true;
            }
            
        }
    }
}
