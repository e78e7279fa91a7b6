/*
 * Lower-cases and capitalizes only the first space-delimited word in the current culture, leaving
 * the rest of the string unchanged.
 */
using System.Globalization;

namespace PriraRa.Installer.ViewModels.Base.Extensions
{
    public static class StringExtensions
    {
        public static string ToTitleCase(this string str)
        {
            var firstWord = str.Split(' ')[0].ToLower();
            var newFirstWord = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(firstWord);

            var firstWordLength = str.Split(' ')[0].Length;
            // For "hELLO world" the first word becomes "Hello", and " world", with its leading
            // space, is appended.
            return newFirstWord + str.Substring(firstWordLength);
        }
    }
}
