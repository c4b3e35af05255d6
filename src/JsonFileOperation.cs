/*
 * Reads and writes library configuration objects as UTF-8 JSON, from a file path or from raw
 * bytes, through FileConvert's Newtonsoft helpers. ReceiverCard objects get extra steps: after
 * loading, each module's point info is rebuilt from its stored string. Before saving, those
 * strings are regenerated, and when the global IsIrRegularCabinet flag is set, duplicates are
 * collapsed by ModuleInfosDistinct. Screen files are zip archives whose entry with "screeninfo" in
 * its name holds the JSON. Loading extracts to the shared LibCommon.TempFolder after clearing it,
 * and saving rewrites that entry in place; failures come back as false, and save errors are
 * logged.
 */
using PDLayer.License;
using Common.Params;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Log;
using Nova.SampleFrameWork.Utilities;
using Newtonsoft.Json;
using System;
using System.IO;
using PDLayer.Security;
using System.Linq;
using System.Text;

namespace PDLayer.LibManage
{
    public class JsonFileOperation
    {
        #region JsonFileOperation

        /// <summary>
        /// Compared with == against FileSuffix, so the match is case-sensitive.
        /// </summary>
        private static string _screensuffix = ".json";
        /// <summary>加载配置文件
        /// 
        /// </summary>
        /// <typeparam name="T">文件类型</typeparam>
        /// <param name="openFilePath">供打开的文件路径</param>
        /// <param name="config">配置类型</param> 
        /// <returns>配置类型</returns>
        public static bool LoadConfigFile<T>(string openFilePath, ref T config)
        {
            KeySingleton keySingleton = KeySingleton.GetInstance();
            // These directory checks run outside the try block, so an exception while creating a
            // directory reaches the caller instead of becoming false; a missing file in an
            // existing directory throws inside the try and returns false.
            if (Directory.Exists(Path.GetDirectoryName(tempLFile)) == false)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(tempLFile));
            }
            if (Directory.Exists(Path.GetDirectoryName(openFilePath)) == false)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(openFilePath));
            }
            try
            {
                // If deserialization throws, config keeps its previous value; if the module loop
                // throws afterwards, config is already replaced but false is returned.
                config = FileConvert.ToObject<T>(GetJsonFile(openFilePath));
                if (config is ReceiverCard)
                {
                    // Each module receives the whole module array, whereas the byte-array overload
                    // calls the parameterless FromModulePointInfoStr; a ReceiverCard without
                    // ConstData throws here and yields false.
                    foreach (var moduleInfo in (config as ReceiverCard).ConstData.CabinetConstructionInfo.ModuleInfos)
                    {
                        moduleInfo.FromModulePointInfoStr((config as ReceiverCard).ConstData.CabinetConstructionInfo.ModuleInfos);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Creates no directories and, through GetJsonFile(byte[]), strips a leading UTF-8 byte
        /// order mark before parsing.
        /// </summary>
        public static bool LoadConfigFile<T>(byte[] openFileData, ref T config)
        {
            KeySingleton keySingleton = KeySingleton.GetInstance();
            try
            {
                config = FileConvert.ToObject<T>(GetJsonFile(openFileData));
                if (config is ReceiverCard)
                {
                    foreach (var moduleInfo in (config as ReceiverCard).ConstData.CabinetConstructionInfo.ModuleInfos)
                    {
                        moduleInfo.FromModulePointInfoStr();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>保存配置文件
        /// 
        /// </summary>
        /// <typeparam name="T">配置类型</typeparam>
        /// <param name="saveFilePath">待保存的文件路径</param>
        /// <param name="config">配置类型</param>
        public static bool SaveConfigFile<T>(string saveFilePath, T config)
        {
            try
            {
                if (Directory.Exists(Path.GetDirectoryName(tempSFile)) == false)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(tempSFile));
                }
                if (Directory.Exists(Path.GetDirectoryName(saveFilePath)) == false)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));
                }
                // Point info strings are regenerated before the de-duplication below, which groups
                // modules by ModulePointInfoStr.
                if (config is ReceiverCard)
                {
                    SaveReceiverCard(config);
                }

                // When config is not a ReceiverCard, the as cast gives null and
                // ModuleInfosDistinct returns at once.
                if (ConstValue.Instance.IsIrRegularCabinet)
                {
                    ReceiverCard card = config as ReceiverCard;
                    ModuleInfosDistinct(ref card);

                }

                // Serialization comes after the module changes above, so the written JSON carries
                // the regenerated and blanked strings; any exception is logged and false returned.
                WriteJsonFile(saveFilePath, FileConvert.ToJson(config));

                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(nameof(JsonFileOperation), "SaveConfigFile Exception=" + ex.ToString());
                return false;
            }
        }

        #endregion
        #region 大屏文件读取保存
        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="openFilePath"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool LoadScreenConfigFile<T>(string openFilePath, ref T config)
        {
            if (Directory.Exists(Path.GetDirectoryName(tempLFile)) == false)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(tempLFile));
            }
            if (Directory.Exists(Path.GetDirectoryName(openFilePath)) == false)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(openFilePath));
            }
            try
            {//解压
                // The temp folder is cleared first so files from an earlier extraction cannot be
                // picked up.
                LibCommon.ClearTempFile();
                if (ZipOpreration.DecompressFile(openFilePath, LibCommon.TempFolder, null))
                {
                    string[] filepath = Directory.GetFiles(LibCommon.TempFolder);
                    // An archive that extracts no files counts as success and leaves config
                    // untouched.
                    if (filepath.Length == 0)
                    {
                        return true;
                    }
                    var fileinfo = LibCommon.GetFileInfo(filepath);
                    for (int i = 0; i < fileinfo.Count; i++)
                    {
                        // Only the first top-level .json file whose name contains screeninfo is
                        // loaded, and its result is returned; if none matches, the loop ends and
                        // true is returned with config unchanged.
                        if (fileinfo[i].FileSuffix == _screensuffix && fileinfo[i].FileName.Contains("screeninfo"))
                        {
                            return LoadConfigFile(fileinfo[i].FullPath, ref config);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>保存大屏文件
        /// 
        /// </summary>
        /// <typeparam name="T">文件类型</typeparam>
        /// <param name="saveFilePath">待保存的文件路径</param>
        /// <param name="config">配置类型</param> 
        /// <returns>是否保存成功</returns>
        public static bool SaveScreenFile<T>(string saveFilePath, T config)
        {
            try
            {
                if (Directory.Exists(Path.GetDirectoryName(tempSFile)) == false)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(tempSFile));
                }
                if (Directory.Exists(Path.GetDirectoryName(saveFilePath)) == false)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));
                }
                SCRInfo scrInfo = config as SCRInfo;
                // The target file must already exist because UpdateScreen reads it first; a
                // missing file throws and is logged as a failure.
                UpdateScreen(saveFilePath, scrInfo);

                return true;
            }
            catch (Exception ex)
            {
                DefaultLogger.Instance.Log(nameof(JsonFileOperation), "SaveConfigFile Exception=" + ex.ToString());
                return false;
            }
        }
        public static void UpdateScreen(string saveFilePath, SCRInfo newInfo)
        {
            byte[] sourceData = File.ReadAllBytes(saveFilePath);
            var screenFiles = ZipUtils.DecompressionScreenData(sourceData, null, Encoding.GetEncoding("UTF-8"));
            // Every entry whose name contains screeninfo receives the new JSON, and the whole
            // archive is recompressed and written back once for each such entry; with no match,
            // the file is left unchanged.
            for (int i = 0; i < screenFiles.Count; i++)
            {
                if (screenFiles[i].FileName.Contains("screeninfo"))
                {
                    screenFiles[i].Data = Encoding.UTF8.GetBytes(FileConvert.ToJson(newInfo));
                    var bytes = ZipUtils.CompressionScreenData(screenFiles, null, 0, Encoding.UTF8);
                    File.WriteAllBytes(saveFilePath, bytes);
                }
            }
        }

        /// <summary>
        /// Gives each module a ModuleTypeId by point-info group, in order of first appearance, and
        /// keeps the string only on the first module of each group. For example, strings A, B, A
        /// give ids 0, 1, 0, and the third string becomes empty. Modules with an empty string are
        /// skipped, yet their group still takes an index, so the strings "" and A give A the id 1.
        /// </summary>
        public static void ModuleInfosDistinct(ref ReceiverCard card)
        {
            if (card == null) return;
            var pointInfoGroups = card.ConstData.CabinetConstructionInfo.ModuleInfos.GroupBy(p => p.ModulePointInfoStr).ToList();
            int sameCount = 0;
            for (int i = 0; i < pointInfoGroups.Count; i++)
            {
                for (int j = 0; j < card.ConstData.CabinetConstructionInfo.ModuleInfos.Length; j++)
                {
                    if (card.ConstData.CabinetConstructionInfo.ModuleInfos[j].ModulePointInfoStr != "" && card.ConstData.CabinetConstructionInfo.ModuleInfos[j].ModulePointInfoStr == pointInfoGroups[i].Key)
                    {
                        card.ConstData.CabinetConstructionInfo.ModuleInfos[j].ModuleTypeId = i;
                        if (sameCount > 0)
                        {
                            card.ConstData.CabinetConstructionInfo.ModuleInfos[j].ModulePointInfoStr = "";
                        }
                        sameCount++;
                    }
                }
                sameCount = 0;
            }
        }
        /// <summary>
        /// config must be a ReceiverCard, and SaveConfigFile calls this only after an is check;
        /// each module first reads its point info with the whole array, then writes it back to its
        /// string.
        /// </summary>
        public static void SaveReceiverCard<T>(T config)
        {
            {
                foreach (var moduleInfo in (config as ReceiverCard).ConstData.CabinetConstructionInfo.ModuleInfos)
                {
                    moduleInfo.FromModulePointInfoStr((config as ReceiverCard).ConstData.CabinetConstructionInfo.ModuleInfos);
                    moduleInfo.ToModulePointInfoStr();
                }
            }
        }

        /// <summary>
        /// Only the directories of these two paths are used here, and they are created before
        /// loading and saving.
        /// </summary>
        private static string tempSFile = LibCommon.EncryTempFolder + "~tempSJson";
        private static string tempLFile = LibCommon.EncryTempFolder + "~tempLJson";
        /// <summary>获取json文件中的字符串
        /// 
        /// </summary>
        /// <param name="filePath">json文件路径</param>
        /// <returns>json文件中的字符串</returns>
        public static string GetJsonFromFile(string filePath)
        {
            string jsonStr = string.Empty;
            // A missing file returns an empty string instead of throwing, unlike GetJsonFile.
            if (File.Exists(filePath))
            {
                jsonStr = File.ReadAllText(filePath, encoding: Encoding.UTF8);
            }
            return jsonStr;
        }
        /// <summary>获取json文件中的字符串
        /// 
        /// </summary>
        /// <param name="filePath">json文件路径</param>
        /// <returns>json文件中的字符串</returns>
        public static string GetJsonFile(string filePath)
        {
            string jsonStr = string.Empty;
            // FileShare.Read lets other readers keep the file open, and the StreamReader drops any
            // UTF-8 byte order mark it detects.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader reader = new StreamReader(fs, System.Text.Encoding.UTF8))
                {
                    jsonStr = reader.ReadToEnd();
                    reader.Dispose();
                }
                fs.Dispose();
            }

            return jsonStr;
        }
        /// <summary>
        /// 将字节流转为字符串
        /// </summary>
        /// <param name="data">字节流</param>
        /// <returns></returns>
        public static string GetJsonFile(byte[] data)
        {
            // GetString keeps a byte order mark as U+FEFF, so it is trimmed to match what the
            // stream reader returns.
            return Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        }
        /// <summary>将字符串写入到文件
        /// 
        /// </summary>
        /// <param name="filePath">json文件路径</param>
        /// <param name="jsonStr">字符串</param>
        private static void WriteJsonFile(string filePath, string jsonStr)
        {
            // FileMode.Create truncates an existing file; Encoding.UTF8 writes a byte order mark,
            // which both GetJsonFile overloads strip again, and WriteLine appends a newline after
            // the JSON.
            using (FileStream fileData = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (StreamWriter writer = new StreamWriter(fileData, System.Text.Encoding.UTF8))
                {

                    writer.WriteLine(jsonStr);
                }
            }
        }

        #endregion
    }
}
