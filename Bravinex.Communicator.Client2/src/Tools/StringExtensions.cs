using System;

namespace Bravinex.Communicator.Client2
{
    public static class StringExtensions
    {
        /// <summary>
        /// Whether value occurs in text, compared as comparison says (e.g. ignoring case); a null
        /// text contains nothing.
        /// </summary>
        public static bool Contains(this string text, string value, StringComparison comparison)
        {
            return text != null && text.IndexOf(value, comparison) >= 0;
        }
    }
}
