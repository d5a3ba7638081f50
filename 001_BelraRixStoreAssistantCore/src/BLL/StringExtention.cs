/*
 * Extension methods that classify a string by scanning its characters. They check for emptiness,
 * for letters, digits or symbols, and for numeric or phone-number shape, and they also count
 * characters and parse to an int. Most of them loop with foreach and stop at the first character
 * that decides the answer. ToInt relies on IsNumeric, and IsAlphabetic combines ContainsDigit and
 * ContainsSymbol. The scanning methods enumerate the string directly, so a null argument throws
 * NullReferenceException. IsEmpty is the check that tolerates null.
 */
using System;
using System.Collections.Generic;

namespace BelraRix.StoreAssistant.Core.BLL
{
    public static class StringExtention
    {
        public static bool IsEmpty(this String text)
        {
            // IsNullOrEmpty short-circuits, so Trim is never called on null. Whitespace-only text
            // such as "   " also counts as empty.
            return (string.IsNullOrEmpty(text) || text.Trim() == string.Empty);
        }

        /// <summary>
        /// If character is alphabet it returns true else false
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool ContainsAlphabet(this string text)
        {
            // Returns true as soon as any character is a letter. An empty string returns false.
            bool result = false;
            bool IsLetter;
            foreach (char c in text)
            {
                IsLetter = char.IsLetter(c);
                if (!IsLetter)
                {
                    result = false;
                }
                else
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public static bool IsNumeric(this string text, bool acceptDecimal = false, bool acceptNegative = false)
        {
            // result is set to true only by a digit, and '.' and '-' leave it unchanged. The
            // answer therefore depends on whether a digit was seen and nothing invalid followed.
            // For example, "-" or "." alone returns false, "-5" returns true and "5." returns true
            // when decimals are allowed. Empty text returns false.
            bool result = false;
            int numbeOfDecimals = 0;
            int position = 0;
            foreach (char c in text)
            {
                // char.IsNumber accepts any Unicode numeric character, not only the ASCII digits
                // 0-9.
                bool IsLetter = char.IsNumber(c);
                if (!IsLetter)
                {
                    if (object.Equals(c, '.'))
                    {
                        if (acceptDecimal)
                            numbeOfDecimals++;
                        else
                        {
                            result = false;
                            break;
                        }

                        // With decimals allowed, a second '.' fails the check. For example,
                        // "1.2.3" returns false at the second dot.
                        if (numbeOfDecimals <= 1)
                        {
                            position++;
                            continue;
                        }
                        else
                        {
                            result = false;
                            break;
                        }

                    }
                    if (object.Equals(c, '-'))
                    {
                        if (acceptNegative)
                        {
                            // position counts every character consumed so far, including dots. A
                            // minus sign is accepted only as the very first character, so "5-" and
                            // ".-5" are rejected.
                            if (position == 0)
                            {
                                position++;
                                continue;
                            }
                            else
                            {
                                result = false;
                                break;
                            }
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                    result = false;
                    break;
                }
                result = true;
                position++;
            }
            return result;

        }

        public static bool ContainsDigit(this string text)
        {
            // Returns true at the first char.IsDigit match and false for empty text.
            bool result = false;
            foreach (char c in text)
            {
                if (char.IsDigit(c))
                {
                    result = true;
                    break;
                }
                result = false;
            }
            return result;
        }

        public static bool ContainsCharacter(this string text)
        {
            bool result = false;
            foreach (char c in text)
            {
                if (char.IsLetter(c))
                {
                    result = true;
                    break;
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// A character counts as a symbol when it is neither a letter nor a digit and is not in
        /// charsToSkip. A null or empty skip list means every such character counts, including
        /// spaces.
        /// </summary>
        public static bool ContainsSymbol(this string text, List<char> charsToSkip)
        {
            bool result = false;
            foreach (char c in text)
            {
                if (char.IsLetterOrDigit(c))
                    result = false;
                else
                {
                    if (charsToSkip != null)
                    {
                        if (charsToSkip.Count > 0)
                        {
                            // List.Find returns '\0' when no element matches, so any other result
                            // means the character is in the skip list and is ignored.
                            char d = charsToSkip.Find(delegate(char c1) { return c1 == c; });
                            if (d != '\0')
                                continue;
                            else
                            {
                                result = true;
                                break;
                            }
                        }
                        else
                        {
                            result = true;
                            break;
                        }
                    }
                    else
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        public static int OccurencesOfChar(this string text, char c)
        {
            // Plain count of exact char matches. For example, "a-b-c" with '-' gives 2.
            int count = 0;
            foreach (char v in text)
            {
                if (c == v)
                    count++;
            }
            return count;
        }

        public static Nullable<int> ToInt(this String text)
        {
            // Only non-negative whole numbers without a dot are converted. Otherwise the result is
            // null, although Convert.ToInt32 can still throw for digit strings outside the Int32
            // range.
            if (text.IsNumeric(false, false))
                return Convert.ToInt32(text);
            else
                return null;
        }

        public static bool IsAlphabetic(this string text)
        {
            // Spaces and punctuation count as symbols here, so "ab c" is false. An empty string
            // has no digits or symbols and returns true.
            bool result = false;
            if (!text.ContainsDigit() && !text.ContainsSymbol(null))
                result = true;
            return result;
        }

        public static bool IsPhoneNumeric(this string text)
        {
            // Starts at true, so empty text passes. '+' and '-' are allowed anywhere and any
            // number of times, for example "+91-98".
            bool result = true;
            foreach (char c in text)
            {
                if (!char.IsDigit(c) && c != '+' && c != '-')
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        public static bool DoesContainsAsterik(this string text)
        {
            bool result = false;
            return result;
        }

        public static bool DoesContainsQuestionMark(this string text)
        {
            bool result = false;
            return result;
        }
    }
}
