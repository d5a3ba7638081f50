/*
 * Extension helpers for lists: an in-place bubble sort, joining a list into one string, parsing
 * such a string back into longs, and an item-by-item copy. ToStroableText sorts the list it is
 * given before joining it. Both text methods use GlobalUtilities.ListSeparator as the delimiter,
 * so text written by one can be read by the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BelraRix.StoreAssistant.Core.BLL
{
    public static class ListExtension
    {
        /// <summary>
        /// After each outer pass the largest item in positions 0..i ends up at i, so the next pass
        /// stops one place earlier; items are compared through IComparable.
        /// </summary>
        public static void BubbleSort<T>(this IList<T> o)
        {
            for (int i = o.Count - 1; i >= 0; --i)
            {
                for (int j = 1; j <= i; ++j)
                {
                    IComparable compareFrom = o[j - 1] as IComparable;
                    IComparable compareTo = o[j] as IComparable;

                    if (compareFrom.CompareTo(compareTo) > 0)
                    {
                        T o1 = o[j - 1];
                        o.Remove(o1);
                        o.Insert(j, o1);
                    }
                }
            }
        }

        public static string ToStroableText<T>(this IList<T> o)
        {
            string storableText = string.Empty;
            // This reorders the caller's list. For 3,1,2 the text is 1, separator, 2, separator, 3
            // with no trailing separator, and an empty list gives an empty string.
            BubbleSort(o);

            for (int index = 0; index < o.Count; ++index)
            {
                storableText += o[index].ToString();
                if ( index != o.Count - 1) 
                {
                    storableText += GlobalUtilities.ListSeparator;
                }
            }

            return storableText;
        }

        public static void FromStroableText(this IList<long> o, string storableText)
        {
            // The list is emptied first, so null input leaves it empty rather than unchanged.
            o.Clear();

            if (storableText == null)
                return;

            int pos = 0, index = 0, partLength = 0;
            string part = null;

            do
            {
                index = storableText.IndexOf(GlobalUtilities.ListSeparator, pos);

                if (index >= 0)
                {
                    partLength = index - pos;

                    // Empty parts between adjacent separators are skipped, and a part that does
                    // not convert to a long is dropped silently. So 5, separator, separator, x,
                    // separator, 7 gives 5 and 7.
                    if(partLength > 0)
                    {
                        part = storableText.Substring(pos, partLength);

                        try
                        {
                            long id = Convert.ToInt64(part);
                            o.Add(id);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    pos = pos + partLength + GlobalUtilities.ListSeparator.Length;
                }
                else
                {
                    // The text after the last separator is parsed here. Empty input reaches this
                    // branch with an empty part, which fails conversion and leaves the list empty.
                    part = storableText.Substring(pos, storableText.Count() - pos);
                    pos = storableText.Count();

                    try
                    {
                        long id = Convert.ToInt64(part);
                        o.Add(id);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            while (pos < storableText.Count());
        }

        public static List<T> ItemWiseCopy<T>(this IList<T> o)
        {
            // The new list holds the same items, so reference-type items are shared rather than
            // cloned.
            List<T> o1 = new List<T>();

            foreach (T id in o)
            {
                o1.Add(id);
            }

            return o1;
        }
    }
}
