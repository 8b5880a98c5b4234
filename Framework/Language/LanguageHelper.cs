using System;
using System.IO;
using LangStrResource;

namespace Language
{
    /// <summary>
    /// Switches the texts of the user interface: loads the language file of the language chosen
    /// (Resource/Language/&lt;language&gt;.txt beside the program, one "key=text" a line) into the
    /// language table and tells the panels. Chinese is the texts written in the code: switching to
    /// it empties the table.
    /// </summary>
    public static class LanguageHelper
    {
        public const string InlineLanguage = "zh-CN";

        public static string LanguageFolder { get; } = Path.Combine(AppContext.BaseDirectory, "Resource", "Language");

        /// <summary>
        /// Switches from one language to another; false (the texts unchanged) when the new
        /// language has no file.
        /// </summary>
        public static bool UpdateLanguage(string fromLanguage, string toLanguage)
        {
            if (string.Equals(fromLanguage, toLanguage, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            var file = Path.Combine(LanguageFolder, toLanguage + ".txt");
            if (!string.Equals(toLanguage, InlineLanguage, StringComparison.OrdinalIgnoreCase) && !File.Exists(file))
            {
                return false;
            }
            ModeBase.LanguageTable.Clear();
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var split = line.IndexOf('=');
                    if (split > 0 && !line.StartsWith("#"))
                    {
                        ModeBase.LanguageTable[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
                    }
                }
            }
            Common.Params.ConstValue.OnSwitchLanguage();
            return true;
        }
    }
}
