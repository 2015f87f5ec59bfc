namespace Bravinex.Communicator.Common.Tools
{
    public static class StringTools
    {
        /// <summary>
        /// Cuts the text to at most maxLength characters and marks a cut with "...", so
        /// "Hello world".Shorten(5) gives "Hello...". A shorter text or null comes back as it is.
        /// </summary>
        public static string Shorten(this string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
            {
                return text;
            }
            return text.Substring(0, maxLength) + "...";
        }
    }
}
