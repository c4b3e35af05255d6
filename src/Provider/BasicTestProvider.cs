/*
 * Saves byte buffers as .xlsx files in the LibCommon.BASICTESTS_TEMP folder and can empty that
 * folder again. Both methods work only through that folder path. Write and delete failures are
 * logged to the Brightness log instead of being thrown.
 */
using Common.Log;
using System;
using System.IO;
using System.Linq;

namespace PDLayer.LibManage.Provider
{
    public static class BasicTestProvider
    {
        /// <summary>
        /// 导出文件存储地址
        /// </summary>
        public const string ExportFolderName = @"CabinetAdjustData/DisplayMarkInfo/BasicTest";

        static BasicTestProvider()
        {
        }

        /// <summary>
        /// 暂存文件至本地，返回文件路径
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static string SaveTempFile(byte[] buffer, string tempName)
        {
            if (!Directory.Exists(LibCommon.BASICTESTS_TEMP))
                Directory.CreateDirectory(LibCommon.BASICTESTS_TEMP);
            try
            {
                // Only the base name of tempName is kept and the extension is forced to .xlsx, so
                // "report.csv" becomes "report.xlsx". File.WriteAllBytes replaces any file already
                // at that path.
                var path = Path.Combine(LibCommon.BASICTESTS_TEMP, Path.GetFileNameWithoutExtension(tempName) + ".xlsx");
                File.WriteAllBytes(path, buffer);
                return path;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("BasicTestProvider.SaveTempFile", ex, ErrLevel.Error,PathEnum.Brightness);
                // Callers get null when the write fails, so they must check for it before using
                // the path.
                return null;
            }
        }

        /// <summary>
        /// 清除暂定文件夹文件
        /// </summary>
        public static void ClearTempFiles()
        {
            if (!Directory.Exists(LibCommon.BASICTESTS_TEMP))
                return;
            var files = Directory.GetFiles(LibCommon.BASICTESTS_TEMP);
            if (files == null || !files.Any())
                return;
            // Each file is deleted on its own, so one failed delete is logged and the loop goes on
            // to the rest. Subdirectories are not touched.
            foreach (var item in files)
            {
                try
                {
                    File.Delete(item);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("ClearTempFiles", ex, ErrLevel.Error,PathEnum.Brightness);
                }
            }
        }

    }
}
