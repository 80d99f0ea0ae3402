/*
 * Two validators for TextMeshPro input fields. Validate receives the whole text, the caret
 * position and the typed character. It returns the character to accept it, or char 0 to reject it,
 * and may edit text and pos itself. The digit validator appends any 0-9 and advances the caret by
 * one. The phone validator rejects non-digits and builds a (XXX) XXX-XXXX pattern chosen by the
 * current text length.
 */
using UnityEngine;


namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {

        // Custom text input validation function for digits (0-9)
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch.ToString();
                pos += 1;
                return ch;
            }

            // Returning char 0 rejects the key, and text and pos stay unchanged.
            return (char)0;
        }
    }


    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function for formatted phone numbers.
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Logs on every keystroke, including rejected ones.
            Debug.Log("Trying to validate...");
            // Check for valid characters.
            if (ch < '0' || ch > '9')
                return (char)0;

            int length = text.Length; // get the current text length.

            // i runs 0..length, but only the case where i equals length appends text. Earlier
            // cases only reassign pos, so the last case run sets the final caret. For example,
            // "(12" (length 3) becomes "(123) " with pos 6.
            for (int i = 0; i < length + 1; i++)
            {
                // Process validation based on input and current string length.
                switch (i)
                {
                    // Empty text gets the opening parenthesis first, so typing 5 gives "(5".
                    case 0:
                        if (i == length)
                            text = "(" + ch.ToString();

                        pos = 2;
                        break;
                    case 1:
                        if (i == length)
                            text += ch.ToString();

                        pos = 2;
                        break;
                    case 2:
                        if (i == length)
                            text += ch.ToString();

                        pos = 3;
                        break;
                    // Length 3 means "(XY", so the third digit also closes the area code with ")
                    // ".
                    case 3:
                        if (i == length)
                            text += ch.ToString() + ") ";

                        pos = 6;
                        break;
                    // Lengths 4 and 5 insert whichever of ") " or the space is missing before the
                    // digit.
                    case 4:
                        if (i == length)
                            text += ") " + ch.ToString();

                        pos = 7;
                        break;
                    case 5:
                        if (i == length)
                            text += " " + ch.ToString();

                        pos = 7;
                        break;
                    case 6:
                        if (i == length)
                            text += ch.ToString();

                        pos = 7;
                        break;
                    case 7:
                        if (i == length)
                            text += ch.ToString();

                        pos = 8;
                        break;
                    // At length 8, as in "(123) 45", the digit completes the exchange and a hyphen
                    // follows, giving length 10.
                    case 8:
                        if (i == length)
                            text += ch.ToString() + "-";

                        pos = 10;
                        break;
                    // Length 9 lacks the hyphen, so it is added before the digit.
                    case 9:
                        if (i == length)
                            text += "-" + ch.ToString();

                        pos = 11;
                        break;
                    case 10:
                        if (i == length)
                            text += ch.ToString();

                        pos = 11;
                        break;
                    case 11:
                        if (i == length)
                            text += ch.ToString();

                        pos = 12;
                        break;
                    case 12:
                        if (i == length)
                            text += ch.ToString();

                        pos = 13;
                        break;
                    // This appends the last digit, giving 14 characters such as "(123) 456-7890".
                    // From length 14 on, no case appends, pos ends at 14, and ch is still
                    // returned.
                    case 13:
                        if (i == length)
                            text += ch.ToString();

                        pos = 14;
                        break;
                }
            }

            return ch; // Return the character
        }
    }
}
