using System;

namespace Common.SuiteTools
{
    public static class ParseEnum
    {
        /// <summary>
        /// Parses a name, ignoring case; the default value when the text is empty or unknown.
        /// </summary>
        public static T Parse<T>(string text) where T : struct
        {
            return Enum.TryParse(text, true, out T value) ? value : default;
        }
    }
}
