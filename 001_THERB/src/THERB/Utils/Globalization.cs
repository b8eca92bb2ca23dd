using System.Globalization;
using System.Text.RegularExpressions;

namespace THERB.Utils
{
    public class Globalization
    {
        /// <summary>
        /// Checks if the string is a valid two-letter ISO language code.
        /// </summary>
        /// <param name="code">The string to check, e.g., "en", "fa", "ru".</param>
        /// <returns>True if it's a valid ISO 639-1 language code</returns>
        /// <remarks>
        /// These codes follow the ISO 639-1 standard.
        /// </remarks>
        public static bool IsValidISOLanguageCode(string code)
        {
            // Null or empty input returns false rather than throwing.
            if (string.IsNullOrEmpty(code))
                return false;

            // Get all cultures supported by the current environment
            var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

            // Collect all valid language codes, No need to check for duplicates as a HashSet is used
            var validCodes = new HashSet<string>();

            // The set is rebuilt on every call from the cultures of the running environment, so
            // the answer depends on the platform's culture data.
            foreach (var culture in cultures)
            {
                var twoLetter = culture.TwoLetterISOLanguageName;
                // The invariant culture reports "iv", which is excluded, so "iv" itself is
                // reported as invalid.
                if (!string.IsNullOrEmpty(twoLetter) && twoLetter != "iv"/* Invariant Culture */)
                {
                    // HashSet<string> uses ordinal comparison by default, so "EN" does not match
                    // "en".
                    validCodes.Add(twoLetter);
                }
            }

            // Case-sensitive match
            return validCodes.Contains(code);
        }

        /// <summary>
        /// Gets the language of the installed UI culture
        /// </summary>
        /// <returns>two-letter code of language, e.g., "en"</returns>
        /// <exception cref="Exception">Failed to get the ISO two language code.</exception>
        public static string GetISOLanguageCode()
        {
            // InstalledUICulture is the language of the OS installation, not the thread's current
            // UI culture, so setting CurrentUICulture does not change this result.
            var isoLanguageCode = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            if (string.IsNullOrEmpty(isoLanguageCode))
                throw new Exception("Failed to get the ISO two language code.");
            return isoLanguageCode;
        }

        public static string GetISOLanguageName()
        {
            var languageName = CultureInfo.InstalledUICulture.EnglishName;
            // This removes each parenthesised part together with its surrounding whitespace. For
            // example, "English (United States)" becomes "English".
            return Regex.Replace(languageName, @"\s*\(.*?\)\s*", "");
        }
    }
}
