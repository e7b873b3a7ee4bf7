/*
 * Splits a string wherever any character of the separator string occurs and drops empty pieces. It
 * returns null rather than an empty list when either input is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class StringSeparatorParser
    {
        public List<string> Parse(string originalString, string separator)
        {
            List<string> parsedList = null;

            if (!string.IsNullOrEmpty(originalString) && !string.IsNullOrEmpty(separator))
            {
                // Each separator character is its own delimiter. For example, "a, b;c" with
                // separator ", ;" gives "a", "b", "c", because the empty pieces between ',' and '
                // ' are removed.
                parsedList = originalString.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            return parsedList;
        }

        public List<string> RemoveandParse(string originalString, string separator, string stringToRemove)
        {
            // Strips every occurrence of stringToRemove before splitting. String.Replace throws if
            // originalString is null or stringToRemove is null or empty, so the null guard in
            // Parse does not cover this path.
            return Parse(originalString.Replace(stringToRemove, ""), separator);
        }

    }
}
