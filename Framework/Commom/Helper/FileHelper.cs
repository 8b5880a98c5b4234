using System.IO;

namespace Commom.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// Writes the text to the file, making its folder first.
        /// </summary>
        public static void WriteFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Writes the bytes to the file, making its folder first.
        /// </summary>
        public static void WriteFileFromBytes(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// Makes the folder (and its parents) unless it is there.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
