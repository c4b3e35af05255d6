/*
 * Packages one program's INI and zip into a single archive. Both files are copied into the shared
 * temp folder under the program's file name and compressed together to the output path, and the
 * temp folder is emptied before and after.
 */
namespace PDLayer.LibManage.ScanProvider
{
    using PDLayer.License;
    using ProgramInfo.Entity;
    using System.Collections.Generic;
    using System.IO;

    public class ExportOperation
    {
        private List<ProgramFile> ScanFiles;
        public ExportOperation(List<ProgramFile> scanFiles)
        {
            this.ScanFiles = scanFiles;
        }

        /// <summary>
        /// 导出文件
        /// </summary>
        /// <param name="programFile">文件信息</param>
        /// <param name="outFilePath">导出文件路径</param>
        /// <returns>成功失败</returns>
        public bool ExportFile(ProgramFile programFile, string outFilePath)
        {
            LibCommon.ClearTempFile();

            if (File.Exists(programFile.FileIniPath) && File.Exists(programFile.FilePath))
            {
                if (!Directory.Exists(LibCommon.TempFolder + programFile.FileName + "\\"))
                {
                    Directory.CreateDirectory(LibCommon.TempFolder + programFile.FileName+"\\");
                }

                File.Copy(programFile.FileIniPath, LibCommon.TempFolder + programFile.FileName + LibCommon.IniExtension, true);
                File.Copy(programFile.FilePath, LibCommon.TempFolder + programFile.FileName + LibCommon.ZipExtension, true);
                string[] list = new string[]
                {
                     LibCommon.TempFolder + programFile.FileName + LibCommon.IniExtension,
                     LibCommon.TempFolder + programFile.FileName + LibCommon.ZipExtension
                };
                ZipOpreration.CompressFile(list, LibCommon.TempFolder , outFilePath, 0);
                LibCommon.ClearTempFile();
                return true;
            }
            return false;
        }
    }
}
