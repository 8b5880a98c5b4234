using System;
using System.IO;
using System.Xml.Serialization;

namespace Commom.Helper
{
    public static class XmlHelper
    {
        /// <summary>
        /// Reads the XML file into obj; false (obj unchanged) when it cannot.
        /// </summary>
        public static bool DeSerializeData<T>(string path, ref T obj)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    obj = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
