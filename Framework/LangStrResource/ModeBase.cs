using System.Collections.Generic;

namespace LangStrResource
{
    /// <summary>
    /// The texts of the user interface by key, in the chosen language. Each call carries the
    /// Chinese text, which is what is shown when no language table holds the key.
    /// </summary>
    public static class ModeBase
    {
        /// <summary>
        /// The loaded language table (key to text); empty until one is loaded.
        /// </summary>
        public static Dictionary<string, string> LanguageTable { get; } = new Dictionary<string, string>();

        public static string GetLangStrEx(string defaultText, string key)
        {
            return key != null && LanguageTable.TryGetValue(key, out var text) ? text : defaultText;
        }

        public static string GetResource(string key, string defaultText)
        {
            return GetLangStrEx(defaultText, key);
        }
    }
}
