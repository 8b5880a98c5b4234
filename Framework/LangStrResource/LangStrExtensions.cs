namespace LangStrResource
{
    public static class LangStrExtensions
    {
        /// <summary>
        /// The text of the key in the chosen language; this text when no table holds it.
        /// </summary>
        public static string GetLangStrEx(this string defaultText, string key)
        {
            return ModeBase.GetLangStrEx(defaultText, key);
        }
    }
}
