using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrovo.UniConnect.SearchEngine
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Every space-separated word of the search string must occur in the source, ignoring case;
        /// an empty search string matches anything, and a non-empty one never matches an empty
        /// source.
        /// </summary>
        public static bool FindParts(this string Source, string SearchString)
        {
            // If no search string: return true
            if (string.IsNullOrEmpty(SearchString))
            {
                return true;
            }

            // If string to search is empty: return false
            if (string.IsNullOrEmpty(Source))
            {
                return false;
            }

            // Get the parts of the search string, longest first
            List<string> searchWords = SearchString.ToLower().Split(' ').OrderByDescending(x => x.Length).ToList();

            Source = Source.ToLower();

            foreach (string item in searchWords)
            {
                // Check if the search string(~description) is contained in the string to search
                if (Source.Contains(item))
                {
                    // It´s contained, when the first occurrence ist also the last: delete it.
                    if (Source.IndexOf(item) == Source.LastIndexOf(item))
                    {
                        // A word found once is blanked out so that a later, shorter word cannot
                        // match the same text; a word found twice is left, so both words may match
                        // it.
                        Source = Source.Replace(item, " ");
                    }
                }

                // Ohterwise: return false
                else
                {
                    return false;
                }
            }

            return true;
        }
    }
}
