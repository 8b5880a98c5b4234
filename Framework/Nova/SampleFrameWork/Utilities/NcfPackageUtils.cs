using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Nova.SampleFrameWork.Utilities
{
    /// <summary>
    /// Cabinet packages (.ncf, and .ncp for SDK packages): a zip holding manifest.json, the
    /// receiver-card programs (.ini and .zip) and one inner zip per cabinet ("cabinetConfig").
    /// </summary>
    public static class NcfPackageUtils
    {
        /// <summary>
        /// The state of a cabinet file: new, or new with its values calculated.
        /// </summary>
        public enum CabinetFileStatusNew
        {
            New = 0,
            NewCalculated = 1,
        }

        /// <summary>
        /// Who published a package: the SDK (.ncp) or an engineer (.ncf).
        /// </summary>
        public enum PackageType
        {
            SdkPackage = 0,
            EngineerPackage = 1,
        }

        /// <summary>
        /// manifest.json. formatVersion 2 names the inner zips' entries in UTF-8, older ones in GBK.
        /// </summary>
        public class NcfPackageRoot
        {
            public int formatVersion { get; set; }

            public CabinetPackage cabinetPackage { get; set; }
        }

        public class CabinetPackage
        {
            public List<PackageFile> files { get; set; } = new List<PackageFile>();

            public PackageDescription description { get; set; } = new PackageDescription();
        }

        public class PackageFile
        {
            /// <summary>
            /// "cabinetConfig" for a cabinet's inner zip.
            /// </summary>
            public string type { get; set; }

            public string file { get; set; }
        }

        public class PackageDescription
        {
            public string version { get; set; }

            public string date { get; set; }

            public string issue { get; set; }

            public string organization { get; set; }

            public string packName { get; set; }
        }

        /// <summary>
        /// The cabinet's config file in its inner zip.
        /// </summary>
        public class CfgRoot
        {
            public CfgBaseInfo baseInfo { get; set; }
        }

        public class CfgBaseInfo
        {
            public string name { get; set; }

            public byte[] CabinetConfigGuid { get; set; }
        }

        /// <summary>
        /// The files of a package by name; empty when it is not a readable package.
        /// </summary>
        public static Dictionary<string, byte[]> DecompressionData(byte[] data, bool isNcp)
        {
            return ZipUtils.DecompressionData(data);
        }
    }

    /// <summary>
    /// Writes cabinet packages (.ncf).
    /// </summary>
    public static class NcfFileUtils
    {
        public class FileListItem
        {
            public string filename { get; set; }

            public string fileFullName { get; set; }

            public string source { get; set; }

            public string version { get; set; }
        }

        /// <summary>
        /// Writes a package of the files: each cabinet file (.rcfgx2) goes into its own inner zip
        /// with the other files of its name (its report image, its bin), listed in the manifest.
        /// </summary>
        public static bool WriteToNcf(List<FileListItem> files, string outFilePath)
        {
            var package = new Dictionary<string, byte[]>();
            var root = new NcfPackageUtils.NcfPackageRoot { formatVersion = 2, cabinetPackage = new NcfPackageUtils.CabinetPackage() };
            foreach (var cabinet in files.Where(f => Path.GetExtension(f.filename) == ".rcfgx2"))
            {
                var name = Path.GetFileNameWithoutExtension(cabinet.filename);
                var inner = files.Where(f => Path.GetFileNameWithoutExtension(f.filename).StartsWith(name))
                    .ToDictionary(f => f.filename, f => File.ReadAllBytes(f.fileFullName));
                var zipName = name + ".zip";
                package[zipName] = ZipUtils.CompressionData(inner, null, 6, Encoding.UTF8);
                root.cabinetPackage.files.Add(new NcfPackageUtils.PackageFile { type = "cabinetConfig", file = zipName });
            }
            package["manifest.json"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(root));
            File.WriteAllBytes(outFilePath, ZipUtils.CompressionData(package));
            return true;
        }
    }
}
