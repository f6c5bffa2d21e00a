/*
 * Formats digits typed into a TextMeshPro input field as "(ddd) ddd-dddd", choosing what to append
 * from the current text length. Non-digits return char 0 and leave the text unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            if (!(ch >= '0' && ch <= '9'))
                return (char)0;

            // The loop runs every case from 0 up to the current length, but only the case equal to
            // the length appends. Each case it passes overwrites pos, so pos ends equal to the new
            // text length.
            for (int length = text.Length, i = 0; i < length + 1; i++)
                switch (i)
                {
                    // Typing 5 into empty text gives "(5" with pos 2; case 1 handles text that is
                    // only "(".
                    case 0:
                        if (i == length) 
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) 
                            text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) 
                            text += ch;
                        pos = 3;
                        break;
                    // "(12" becomes "(123) " and pos moves to 6.
                    case 3:
                        if (i == length) 
                            text += ch + ") ";
                        pos = 6;
                        break;
                    // Cases 4, 5 and 9 handle text cut off before a separator; they add the
                    // missing ") ", space or "-" ahead of the digit.
                    case 4:
                        if (i == length) 
                            text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) 
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) 
                            text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) 
                            text += ch;
                        pos = 8;
                        break;
                    // "(123) 45" becomes "(123) 456-" with pos 10.
                    case 8:
                        if (i == length) 
                            text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) 
                            text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) 
                            text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) 
                            text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) 
                            text += ch;
                        pos = 13;
                        break;
                    // The last digit gives "(123) 456-7890" at 14 characters. At that length or
                    // longer no case appends, pos stays at 14, and the digit is still returned.
                    case 13:
                        if (i == length) 
                            text += ch;
                        pos = 14;
                        break;
                }

            return ch;
        }
    }

}
