/*
 * Exports one scan-card program. Its ini and zip are copied into the shared temp folder, both may
 * be regenerated from the ini information, and the pair is then compressed into the output
 * archive. The temp folder is emptied before and after the export.
 */
using Commom.Helper;
using Nova.SampleFrameWork.Utilities;
using PDLayer.License;
using ProgramInfo.Entity;
using System;
using System.Collections.Generic;
using System.IO;

namespace PDLayer.LibManage.ScanProvider
{
    public class ExportOperation
    {
        private List<ProgramFile> ScanFiles;

        public ExportOperation(List<ProgramFile> scanFiles)
        {
            ScanFiles = scanFiles;
        }

        /// <summary>
        /// Returns false without writing output when either source file is missing, though the temp
        /// folder has already been cleared by then.
        /// </summary>
        public bool ExportFile(ProgramFile programFile, string outFilePath )
        {
            LibCommon.ClearTempFile();

            if (File.Exists(programFile.FileIniPath) && File.Exists(programFile.FilePath))
            {
                //移动文件到临时目录
                if (!Directory.Exists(LibCommon.TempFolder + programFile.FileName + "/"))
                {
                    Directory.CreateDirectory(LibCommon.TempFolder + programFile.FileName + "/");
                }
                // The copies are named after the program, so "Foo" becomes Foo.ini and Foo.zip
                // directly in the temp folder.
                string iniFilePath = LibCommon.TempFolder + programFile.FileName + LibCommon.IniExtension;
                string zipFilePath = LibCommon.TempFolder + programFile.FileName + LibCommon.ZipExtension;
                File.Copy(programFile.FileIniPath, iniFilePath, true);
                File.Copy(programFile.FilePath, zipFilePath, true);
                //获取并更新INI中的运行库版本和是否包含XPT
                GetNewIniFile(programFile, iniFilePath, zipFilePath);
                //压缩临时目录下的zip和ini文件
                string[] files = new string[2] { iniFilePath, zipFilePath };

                // If compression throws, the temp files stay until the next ClearTempFile call.
                ZipOpreration.CompressFile(files, LibCommon.TempFolder, outFilePath, 0);
                //清除临时文件
                LibCommon.ClearTempFile();
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Reads from the original files, not the temp copies. Only when the ini is marked as scan
        /// CBB master, has a non-empty ScanCBBVersion and the helper finds matching info are both
        /// temp copies overwritten with regenerated data; otherwise the plain copies are exported.
        /// </summary>
        void GetNewIniFile(ProgramFile programFile, string iniFilePath, string zipFilepath)
        {
            ScanCardIni iniInfo = IniOperation.GetIniInfo(programFile.FileIniPath);
            if (iniInfo != null
                    && true == iniInfo.IsScanCBBMaster
                    && false == String.IsNullOrEmpty(iniInfo.ScanCBBVersion)
                    && ScanCardIniHelper.ExsitIniInfoByScanVersion(iniInfo, out string newScanCBBVersion) == true)
            {
                _ = ScanCardIniHelper.GetChipSupportsFromBasicIniFile(iniInfo);
                IniOperation.GetNewProgramData(iniInfo, programFile.FilePath, programFile.FileName, out byte[] prw, out byte[] exportNewIniData);
                File.WriteAllBytes(iniFilePath, exportNewIniData);
                File.WriteAllBytes(zipFilepath, prw);
            }
        }
    }

}
