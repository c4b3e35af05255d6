/*
 * Saves a byte buffer as an .xlsx file under the folder named by LibCommon.CALIBRATIONLINEAR_TEMP,
 * and empties that folder of files when asked. Both methods work only through that folder, so a
 * path from SaveTempFile stops pointing to a file once ClearTempFiles has run.
 */
using System;
using System.Linq;
using Common.Log;
using System.IO;
using Nova.LCT.GigabitSystem.Common;

namespace PDLayer.LibManage.Provider
{
    /// <summary>
    /// 校正操作提供公共方法给外部调用
    /// </summary>
    public static class CalibrationAccessLinearProvider
    {
        /// <summary>
        /// 文件名和通道行信息的文件夹路径
        /// </summary>
        public const string ExportFolderName = @"CabinetAdjustData/CorrectionInfo/LinearCorrectionInfo";
        /// <summary>
        /// 在temp文件下保存一个临时文件
        /// </summary>
        /// <param name="buffer">流</param>
        /// <param name="tempName">临时文件名</param>
        /// <returns>临时文件的存储路径</returns>
        public static string SaveTempFile(byte[] buffer, string tempName)
        {
            // This runs outside the try, so a failure to create the folder propagates to the
            // caller rather than producing a logged null.
            if (!Directory.Exists(LibCommon.CALIBRATIONLINEAR_TEMP))
            {
                Directory.CreateDirectory(LibCommon.CALIBRATIONLINEAR_TEMP);
            }
            var tempPath = string.Empty;
            try
            {
                // The extension of tempName is dropped and .xlsx appended, e.g. "row.bin" gives
                // "row.xlsx"; an existing file with that name is overwritten.
                tempPath = Path.Combine(LibCommon.CALIBRATIONLINEAR_TEMP,
                                        Path.GetFileNameWithoutExtension(tempName) + @".xlsx");
                File.WriteAllBytes(tempPath, buffer);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(@"CalibrationAccessLinearProvider.SaveTempFile", ex, ErrLevel.SeriousError, PathEnum.ExceptionPath);
                // Null is the only sign of a failed write; the exception itself is logged, not
                // rethrown.
                return null;
            }
            return tempPath;
        }
        /// <summary>
        /// 清除临时文件
        /// </summary>
        public static void ClearTempFiles()
        {
            if (!Directory.Exists(LibCommon.CALIBRATIONLINEAR_TEMP))
                return;
            // Only top-level files are returned; nested folders are not touched.
            var files = Directory.GetFiles(LibCommon.CALIBRATIONLINEAR_TEMP);
            if (files == null || !files.Any())
                return;
            foreach (var filePath in files)
            {
                // A per-file try means one failed delete is logged without stopping the remaining
                // deletes.
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("ClearTempFiles", ex, ErrLevel.SeriousError, PathEnum.ExceptionPath);
                }
            }
        }
    }
}
