using System;
using System.Text;

namespace Lorvezo.Extensions
{
    /// <summary>
    /// Utility class with static methods for strings
    /// </summary>
    public static class StringExtensions
    {
        private static readonly char snakeDelim = '_';
        private static readonly char kebabDelim = '-';

        /// <summary>
        /// Converts the string to camel case.
        /// </summary>
        /// <param name="source">The string to convert.</param>
        /// <returns>Respective camel cased string.</returns>
        public static string ToCamel(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Going through ToPascal first means spaces, hyphens and underscores are already
            // removed, so only the first character needs lowering.
            var pascal = source.ToPascal();
            // Whitespace-only or delimiter-only input gives an empty Pascal string; Substring(0,
            // 1) would throw on it.
            if (pascal.Length == 0)
            {
                return pascal;
            }

            var head = pascal.Substring(0, 1).ToLower();
            var rest = pascal.Substring(1);

            return head + rest;
        }

        /// <summary>
        /// Converts the string to pascal case.
        /// </summary>
        /// <param name="source">The string to convert.</param>
        /// <returns>Respective pascal cased string.</returns>
        public static string ToPascal(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // ToSnake lowercases everything, so existing capitals are lost: "myValue" becomes
            // "Myvalue", not "MyValue". RemoveEmptyEntries drops gaps from doubled delimiters,
            // which keeps every word at least one character long for Substring(0, 1).
            string[] words = source.ToSnake().Split(new char[] { snakeDelim }, StringSplitOptions.RemoveEmptyEntries);
            int wordCount = words.Length;

            for (int i = 0; i < wordCount; i++)
            {
                string word = words[i];
                // Culture-sensitive ToUpper, unlike the invariant calls in ToSnake, so the result
                // can vary with the current culture.
                string head = word.Substring(0, 1).ToUpper();
                string rest = word.Substring(1);
                words[i] = head + rest;
            }

            // Empty input gives no words and so an empty string.
            return string.Concat(words);
        }

        /// <summary>
        /// Converts the string to snake case.
        /// </summary>
        /// <param name="source">The string to convert.</param>
        /// <returns>Respective snake cased string.</returns>
        public static string ToSnake(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // First whitespaces get replaced, then kebab connectors (in case source was kebab to start with)
            return source.Trim().ReplaceWhiteSpace(snakeDelim).Replace(kebabDelim, snakeDelim).ToLowerInvariant();
        }

        /// <summary>
        /// Converts the string to kebab case.
        /// </summary>
        /// <param name="source">The string to convert.</param>
        /// <returns>Respective kebab cased string.</returns>
        public static string ToKebab(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // First whitespaces get replaced, then snake connectors (in case source was snake to start with)
            return source.Trim().ReplaceWhiteSpace(kebabDelim).Replace(snakeDelim, kebabDelim).ToLowerInvariant();
        }

        /// <summary>
        /// Converts the string to screaming snake case.
        /// </summary>
        /// <param name="source">The string to convert.</param>
        /// <returns>Respective screaming snake cased string.</returns>
        public static string ToScreamingSnake(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // First whitespaces get replaced, then kebab connectors (in case source was kebab to start with)
            return source.Trim().ReplaceWhiteSpace(snakeDelim).Replace(kebabDelim, snakeDelim).ToUpperInvariant();
        }

        /// <summary>
        /// Converts the string to screaming kebab case.
        /// </summary>
        /// <param name="source">The string to convert.</param>
        /// <returns>Respective screaming kebab cased string.</returns>
        public static string ToScreamingKebab(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // First whitespaces get replaced, then snake connectors (in case source was snake to start with)
            return source.Trim().ReplaceWhiteSpace(kebabDelim).Replace(snakeDelim, kebabDelim).ToUpperInvariant();
        }

        /// <summary>
        ///  Returns the same string where all the whitespace characters are replaced by the
        ///  given char
        /// </summary>
        /// <param name="source">string to look for whitespaces</param>
        /// <param name="replacement">char to use for replacement</param>
        /// <returns>adjusted string</returns>
        public static string ReplaceWhiteSpace(this string source, char replacement)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            char[] characters = source.ToCharArray();
            int length = characters.Length;
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                char character = characters[i];
                // Each whitespace character is replaced one for one, so the length never changes.
                builder.Append(char.IsWhiteSpace(character) ? replacement : character);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Coerces a unicode string to ascii by removing unknown characters
        /// </summary>
        /// <param name="source">String to coerce to ansii.</param>
        /// <returns>Copy of the source string that is coerced to ansii.</returns>
        public static string CoerceToAscii(this string source)
        {
            return CoerceToEncoding(source, Encoding.ASCII);
        }

        /// <summary>
        /// Coerces a unicode string to a specified encoding by removing unknown characters
        /// </summary>
        /// <param name="source"> String to coerce to encoding. </param>
        /// <param name="enc"> The encoding to coerce to. </param>
        /// <returns> Copy of the source string that is coerced to the encoding. </returns>
        public static string CoerceToEncoding(this string source, Encoding enc)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // The target encoding is rebuilt by WebName with an empty replacement fallback, so
            // characters it cannot encode are dropped rather than turned into '?'. Example: "café"
            // to ASCII gives "caf". A null enc throws NullReferenceException here, not
            // ArgumentNullException.
            return enc.GetString(Encoding.Convert(
                        Encoding.UTF8,
                        Encoding.GetEncoding(
                            enc.WebName,
                            new EncoderReplacementFallback(string.Empty),
                            new DecoderExceptionFallback()),
                        Encoding.UTF8.GetBytes(source)));
        }

        /// <summary>
        /// Very naively decides if a string is a URL or not depending on wether it has a schema or not
        /// </summary>
        /// <param name="source">the source string to analyse</param>
        /// <returns> true if the string is a URL</returns>
        public static bool IsUrl(this string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.Contains("://");
        }
    }
}
