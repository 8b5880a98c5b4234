using Newtonsoft.Json;

namespace Commom.Helper
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// A deep copy made through the object's JSON form.
        /// </summary>
        public static T DeepCopy<T>(this T obj)
        {
            if (obj == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }
    }
}
