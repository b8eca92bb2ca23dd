using System.Text.RegularExpressions;

namespace THERB.Utils
{
    public class Validation
    {
        /// <summary>
        /// Check if the entered string is alphanumeric
        /// </summary>
        /// <param name="input"></param>
        /// <returns>true if alphanumeric</returns>
        public static bool IsAlphanumeric(string input)
        {
            if (string.IsNullOrEmpty(input))
                return false;

            // Only ASCII letters and digits match, plus whitespace and . , + - ( ) _ %. \s also
            // admits tabs and newlines.
            var pattern = @"^[a-zA-Z0-9\s.,+\-()_%]*$";

            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// Check if the entered string is a valid English name
        /// </summary>
        /// <param name="input"></param>
        /// <returns>true if it is valid English name</returns>
        public static bool IsValidEnglishName(string input)
        {
            if (string.IsNullOrEmpty(input))
                return false;

            // This is the same pattern as IsAlphanumeric, so the two methods give identical
            // results for every input.
            var pattern = @"^[a-zA-Z0-9\s.,+\-()_%]*$";
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// Checks if the input string contains any Japanese characters
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool IsJapanese(string input)
        {
            // True if any single character is hiragana, katakana or a CJK unified ideograph. Null
            // input makes Regex.IsMatch throw ArgumentNullException.
            return Regex.IsMatch(input, @"[\p{IsHiragana}\p{IsKatakana}\p{IsCJKUnifiedIdeographs}]");
        }
    }
}
