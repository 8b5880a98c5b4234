using Newtonsoft.Json;

namespace Frame.Utilities.Helper
{
    public static class JsonUtils
    {
        /// <summary>
        /// The object a JSON text describes; default(T) for empty text.
        /// </summary>
        public static T ToObject<T>(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
