using Commom.Helper;

namespace Frame.Utilities.Helper
{
    /// <summary>
    /// The JSON helpers under the name 020 uses; they are JsonHelper's.
    /// </summary>
    public static class JsonUtils
    {
        /// <summary>
        /// The object a JSON text describes; default(T) for empty text.
        /// </summary>
        public static T ToObject<T>(string json)
        {
            return JsonHelper.FromJson<T>(json);
        }

        public static string ToJson(object obj)
        {
            return JsonHelper.ToJson(obj);
        }
    }
}
