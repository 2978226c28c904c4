using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DALLETRA.Common
{
    /// <summary>
    /// Provides a representation for comma-separable strings,
    /// giving you direct access to the elements of the list as well.
    /// 
    /// It hides the fact from you that if there is no value at a given
    /// index, it will return null instead of string.Empty.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(CommaSeparableStringConverter))]
    public sealed class CommaSeparableString
    {
        private static char s_doubleQuote = '"';
        private static char s_comma = ',';
        
        private string m_string;

        public static readonly CommaSeparableString Empty = new CommaSeparableString();
        
        public CommaSeparableString() : this((string)null) {}
        
        public CommaSeparableString(string s)
        {
            m_string = s;

            // Elements is parsed once here. m_string is only assigned in this constructor, so the
            // array always matches ToString().
            Elements = GetElements();
        }
        
        /// <summary>
        /// Returns a string array representing the elements
        /// of the string list
        /// </summary>
        public string[] Elements
        { get; private set; }
        
        private string[] GetElements()
        {
            // ToString() maps a null text to empty, so the check below also covers null input.
            string s = ToString();

            // Optimize for the 0 case, as this will be called
            // often with 0 length strings, which we should
            // handle in a much faster way.

            if (s == string.Empty)
            {
                // Empty or null text yields one null element, never a zero-length array.
                return new string[]{ null };
            }

            // The important bits here to understand are the following two rules:
            //
            // 1. Any list item without quotes will be what is between a comma
            // and a comma, or a comma and the end of the string.
            //
            // 2. Any list item with quotes will be what is between the quotes, where
            // the starting quote must immediately following a comma. Nested quotes are
            // not allowed. Use a different type for double-padded quotes.

            List<string> list = new List<string>();
            
            int length = s.Length;
            int lengthMinus1 = length - 1;

            for (int i = 0; i < length; i++)
            {
                // We encountered a starting "
                
                if (s[i] == s_doubleQuote)
                {
                    // If it's the last character, simply add a lone "
                    if (i == lengthMinus1)
                    {
                        list.Add(s_doubleQuote.ToString());
                        break;
                    }

                    // Search for the ending ", since I can know for sure that it must
                    // be of this form. A list item looks like:
                    //
                    //  "hello, this is a "list item"",
                    //
                    // Everything in between "/" here would be hello, this is a "list item".
                    
                    int nextDoubleQ = s.IndexOf("\",", i + 1);

                    // If we couldn't find one, then we simply
                    // need to find the end, which requires that
                    // the closing quote is a string-terminating quote.
                    if (nextDoubleQ == -1)
                    {
                        // If the last character is a closing ", strip both
                        // sets of quotes.
                        if (s[lengthMinus1] == s_doubleQuote)
                        {
                            // Both quotes are stripped: "\"ab\"" (length 4) gives Substring(1, 2)
                            // = "ab".
                            list.Add(s.Substring(i + 1, lengthMinus1 - i - 1));
                            break;
                        }
                        // Otherwise, keep the beginning quote and
                        // get everything else. In this way it will be a list
                        // of form: " hello world, yeah"
                        else
                        {
                            list.Add(s.Substring(i, lengthMinus1 - i + 1));
                            break;
                        }
                    }
                    else
                    {
                        // Otherwise, grab the string from the starting ", to the next
                        // ", and continue with this algorithm.
                        list.Add(s.Substring(i + 1, nextDoubleQ - i - 1));

                        // Advance the string by the new number of characters
                        i = nextDoubleQ + 1;

                        // Return null to note that there is nothing at one
                        // more char, in the case that this was at the very
                        // end of the list.
                        //
                        // A case to consider:
                        //   ..., ""
                        // where the last lone quote should represent an empty
                        // string and not the previous element.
                        if (i == lengthMinus1)
                        {
                            list.Add(null);
                        }
                    }
                                
                }
                else
                {
                    // If we didn't encounter a starting ", then this element
                    // is between a comma and a comma, or a comma and the
                    // next character.

                    int nextComma = s.IndexOf(s_comma, i);

                    if (nextComma == -1)
                    {
                        // Without a further comma the item runs to the end of the text.
                        nextComma = lengthMinus1 + 1;
                    }

                    string item = s.Substring(i, nextComma - i);

                    if (item.Length == 0)
                    {
                        // Unquoted empty items become null, as the class promises.
                        item = null;
                    }
                    
                    list.Add(item);
                        
                    // i points at the comma (or past the end), and the loop's i++ skips it.
                    i = nextComma;

                    // Return null for a case where the element at the next
                    // character is null (in this case, 6 is null):
                    //   0,1,2,3,4,5,6,
                    if (i == lengthMinus1)
                    {
                        // A trailing comma adds a final null element: "a," gives { "a", null }.
                        list.Add(null);
                    }
                }                               
            }

            return list.ToArray();
        }

        public override int GetHashCode()
        {
            // Hashing uses ToString() like Equals does, so null and "" instances hash and compare
            // equal.
            return this.ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            CommaSeparableString css = obj as CommaSeparableString;

            // Only the raw text is compared. "a,b" and "\"a\",b" parse to the same elements but
            // are not equal.
            return css != null && css.ToString() == this.ToString();
        }

        // Define == and != comparisons for better semantics

        public static bool operator ==(CommaSeparableString a, CommaSeparableString b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // The casts to object keep this check from calling this operator again.
            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(CommaSeparableString a, CommaSeparableString b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return m_string ?? String.Empty;
        }
    }
}
