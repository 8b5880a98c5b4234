/*
 * Deletes scan-card program files from disk and removes matching entries from a ProgramFile list
 * shared with the caller. After a removal, the later entries are renumbered to close the gap.
 */
using Nova.SampleFrameWork.Utilities;
using ProgramInfo.Entity;
using System.Collections.Generic;
using System.IO;

namespace PDLayer.LibManage.ScanProvider
{
    public class DeleteOperation
    {

        /// <summary>
        /// This is the caller's own list instance, so removals and renumbering here show up in the
        /// caller's list.
        /// </summary>
        List<ProgramFile> ScanFiles;

        public DeleteOperation(System.Collections.Generic.List<ProgramFile> scanFiles)
        {
            ScanFiles = scanFiles;

        }
        /// <summary>
        /// Delete Scan Card Program File 
        /// </summary>
        /// <param name="filesPath"> ProgramInfo.FileName </param>
        public bool DeleteFile(List<string> filesPath)
        {
            // When the list is null or empty, nothing is deleted and false is returned, even if
            // the given paths exist on disk.
            if (ScanFiles?.Count > 0)
            {
                foreach (var pathStr in filesPath)
                {
                    if (File.Exists(pathStr))
                    {
                        File.Delete(pathStr);
                    }
                    // Only ".zip" paths are matched to list entries; other paths are deleted from
                    // disk and nothing more.
                    if (Path.GetExtension(pathStr) == LibCommon.ZipExtension)
                    {
                        DelMemoryByFilePath(pathStr);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Delete singly file
        /// </summary>
        /// <param name="filePath"> ProgramInfo.FileName </param>
        void DelMemoryByFilePath(string filePath)
        {
            string fileNmae = Path.GetFileNameWithoutExtension(filePath);
            // Entries are matched by name without extension, and Find returns the first match, so
            // of duplicate names only one entry is removed.
            var file = ScanFiles.Find(c => c.FileName == fileNmae);

            if (file != null && ScanFiles.Remove(file) == true)
            {
                #region resetindex
                // Example: with Numbers 1, 2, 3, 4, removing 2 turns 3 and 4 into 2 and 3.
                for (int i = 0; i < ScanFiles?.Count; i++)
                {
                    if (file != null && ScanFiles[i].Number > file.Number)
                    {
                        ScanFiles[i].Number -= 1;
                    }
                }
                #endregion
            }
        }

    }
}
