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
    }
}
