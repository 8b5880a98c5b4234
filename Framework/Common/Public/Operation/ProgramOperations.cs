using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Public.Models;
using Nova.SampleFrameWork.Utilities;
using PDLayer.LibManage;
using PDLayer.LibManage.ScanProvider;
using ProgramInfo.Entity;

namespace Common.Public.Operation
{
    /// <summary>
    /// The programs of the program library (ProgramFile/Scan: each program a .zip with its .ini).
    /// </summary>
    public class FileOperation
    {
        /// <summary>
        /// The programs; the list object stays the same across loads.
        /// </summary>
        public List<ProgramFile> ScanFiles { get; } = new List<ProgramFile>();

        /// <summary>
        /// The program marked as the one in use; none unless one is marked.
        /// </summary>
        public string MarkProgram { get; set; }

        /// <summary>
        /// Reads the library again; the programs go into the given folder.
        /// </summary>
        public void Load(string folderId)
        {
            ScanFiles.Clear();
            if (!Directory.Exists(LibCommon.ScanFilePath))
            {
                return;
            }
            var import = new ImportOperation(ScanFiles);
            foreach (var zip in Directory.GetFiles(LibCommon.ScanFilePath, "*.zip").OrderBy(f => f))
            {
                var ini = Path.ChangeExtension(zip, LibCommon.IniExtension);
                if (File.Exists(ini))
                {
                    import.AddProgramFile(zip, JsonUtils.ToObject<ScanCardIni>(File.ReadAllText(ini)) ?? new ScanCardIni(), folderId);
                }
            }
        }
    }

    /// <summary>
    /// The folders programs are sorted into (ProgramFileFolderConfig.txt, JSON); there is always
    /// at least the default folder.
    /// </summary>
    public class FolderOperation
    {
        public ProgramFolder Folders { get; private set; } = new ProgramFolder();

        public void Load()
        {
            ProgramFolder folders = null;
            if (File.Exists(LibCommon.ScanFileFolderConfigPath))
            {
                folders = JsonUtils.ToObject<ProgramFolder>(File.ReadAllText(LibCommon.ScanFileFolderConfigPath));
            }
            if (folders == null || folders.Children.Count == 0)
            {
                folders = new ProgramFolder { Children = { new ProgramFolder { Id = "Default", Name = "Default" } } };
            }
            Folders = folders;
        }
    }
}

namespace Common.Public.Models
{
    public class ProgramFolder
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<ProgramFolder> Children { get; set; } = new List<ProgramFolder>();
    }
}
