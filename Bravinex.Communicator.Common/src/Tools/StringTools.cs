using System.Text;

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

        /// <summary>
        /// The text as it reads after a round trip through UTF-8: characters UTF-8 cannot carry
        /// (lone surrogates) become the replacement character.
        /// </summary>
        public static string ToUtf8(this string text)
        {
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(text));
        }
    }
}
