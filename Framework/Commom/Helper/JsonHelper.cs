using Newtonsoft.Json;

namespace Commom.Helper
{
    public static class JsonHelper
    {
        public static string ToJson(object obj, bool isIndented = false)
        {
            return JsonConvert.SerializeObject(obj, isIndented ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// The object a JSON text describes; default(T) for empty text.
        /// </summary>
        public static T FromJson<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
