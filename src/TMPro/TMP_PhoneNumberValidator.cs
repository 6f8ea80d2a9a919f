/*
 * Formats digit keystrokes into the (123) 456-7890 layout. Each digit is appended, together with
 * any bracket, space or dash that belongs before or after it, at the place given by the current
 * text length. Non-digits return (char)0 and leave text and pos unchanged.
 */
using System;
using UnityEngine;


namespace TMPro
{
    // Possibility to have custom Input Validator that are external to the Input Field component.


    /// <summary>
    /// Validator to test North American convention for formatting phone numbers.
    /// </summary>
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {

        // ( 1 2 3 ) space 4 5 6 dash 7 8 9 0
        //   0 1 2  3 4 5 6   7 8 9 10 11 12 13 
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            if (ch < '0' || ch > '9') return (char)0;

            int length = text.Length;
            // Every pass sets pos, but text changes only when i equals the length, so the final
            // pos comes from that case. From length 14 on, nothing is appended and pos ends at 14.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    // Handle area code - 3 digits
                    case 0: { if (i == length) text = "(" + ch; pos = 2; break; }
                    case 1: { if (i == length) text += ch; pos = 2; break; }
                    case 2: { if (i == length) text += ch; pos = 3; break; }
                    // Example: text "(12" plus '3' becomes "(123) " with pos 6, ready for the next
                    // group of digits.
                    case 3: { if (i == length) text += ch + ") "; pos = 6; break; }
                    case 4: { if (i == length) text += ") " + ch; pos = 7; break; }
                    case 5: { if (i == length) text += " " + ch; pos = 7; break; }
                    case 6: { if (i == length) text += ch; pos = 7; break; }
                    case 7: { if (i == length) text += ch; pos = 8; break; }
                    case 8: { if (i == length) text += ch + "-"; pos = 10; break; }
                    case 9: { if (i == length) text += "-" + ch; pos = 11; break; }
                    case 10: { if (i == length) text += ch; pos = 11; break; }
                    case 11: { if (i == length) text += ch; pos = 12; break; }
                    case 12: { if (i == length) text += ch; pos = 13; break; }
                    case 13: { if (i == length) text += ch; pos = 14; break; }
                }
            }

            return ch;
        }
    }
}
