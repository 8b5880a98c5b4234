using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Nova.SampleFrameWork.Utilities
{
    /// <summary>
    /// Zip packages in memory and on disk (SharpZipLib).
    /// </summary>
    public static class ZipUtils
    {
        /// <summary>
        /// The files of a zip package by entry path (folders left out); empty when the data is
        /// not a readable package. The encoding names the entries (UTF-8 unless given).
        /// </summary>
        public static Dictionary<string, byte[]> DecompressionData(byte[] data, string password = null, Encoding encoding = null)
        {
            var files = new Dictionary<string, byte[]>();
            try
            {
                using (var zip = new ZipFile(new MemoryStream(data), false, StringCodec.FromEncoding(encoding ?? Encoding.UTF8)))
                {
                    zip.Password = password;
                    foreach (ZipEntry entry in zip)
                    {
                        if (!entry.IsFile)
                        {
                            continue;
                        }
                        using (var input = zip.GetInputStream(entry))
                        using (var output = new MemoryStream())
                        {
                            input.CopyTo(output);
                            files[entry.Name] = output.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                files.Clear();
            }
            return files;
        }

        /// <summary>
        /// A zip package of the files (entry path to content).
        /// </summary>
        public static byte[] CompressionData(Dictionary<string, byte[]> files, string password = null, int level = 6, Encoding encoding = null)
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new ZipOutputStream(output, StringCodec.FromEncoding(encoding ?? Encoding.UTF8)))
                {
                    zip.IsStreamOwner = false;
                    zip.SetLevel(level);
                    zip.Password = password;
                    foreach (var file in files)
                    {
                        zip.PutNextEntry(new ZipEntry(file.Key) { DateTime = DateTime.Now, Size = file.Value.Length });
                        zip.Write(file.Value, 0, file.Value.Length);
                        zip.CloseEntry();
                    }
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Extracts a zip file into a folder, keeping its folders; false when it cannot.
        /// </summary>
        public static bool UnZip(string zipPath, string destDir)
        {
            try
            {
                new FastZip().ExtractZip(zipPath, destDir, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Rar packages (SharpCompress).
    /// </summary>
    public static class RarUtils
    {
        /// <summary>
        /// Extracts a rar file into a folder, keeping its folders; false when it cannot.
        /// </summary>
        public static bool UnRar(string rarPath, string destDir)
        {
            try
            {
                using (var archive = SharpCompress.Archives.Rar.RarArchive.Open(rarPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (!entry.IsDirectory)
                        {
                            SharpCompress.Archives.IArchiveEntryExtensions.WriteToDirectory(entry, destDir, new SharpCompress.Common.ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class StringUtils
    {
        public static bool IsNullOrWhiteSpace(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        public static string[] Split(string text, string separator)
        {
            return text == null ? new string[0] : text.Split(new[] { separator }, StringSplitOptions.None);
        }
    }

    public static class JsonUtils
    {
        /// <summary>
        /// The object a JSON text describes; default(T) for empty text.
        /// </summary>
        public static T ToObject<T>(string json)
        {
            return Commom.Helper.JsonHelper.FromJson<T>(json);
        }

        public static string ToJsonAndFormat(object obj)
        {
            return Commom.Helper.JsonHelper.ToJson(obj, true);
        }
    }
}
