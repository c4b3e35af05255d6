/*
 * Shared constants and startup helpers for library management: file extensions, INI section and
 * key names, and routines that prepare the library folders and empty temporary directories.
 * InitProgaramFilePath binds the registered BasicInfo to the LibFileConfig singleton's
 * LibraryInfo, readies the folders, and then switches the screen and cabinet libraries to the
 * current screen library type. ClearTempFile recursively empties a folder and creates it when it
 * is absent.
 */
namespace PDLayer.LibManage
{
    using Common.Log;
    using Newtonsoft.Json;
    using Nova.SampleFrameWork.UI.Wpf;
    using Nova.SampleFrameWork.UI.Wpf.Controls;
    using System;
    using System.IO;

    public static partial class LibCommon
    {
        public static bool IsTestEnviroment = false;
        public static string General11Template = string.Empty;
        public static string IniTemplate = string.Empty;
        public static string UpdateCfgXMLFile = string.Empty;
        public static string ZipExtension => ".zip";
        public static string IniExtension => ".ini";
        public static string XMLExtension => ".xml";

        public static string TxtExtension => ".txt";
        public static string IniSectionChipSupports => "ChipSupports";
        public static string IniKeyChipCode => "ChipCode";
        public static string IniKeyChipName => "ChipName";
        public static string IniKeyChipType => "ChipType";
        public static string IniSectionFieldFreqAdaps => "FieldFreqAdaps";
        public static string IniValueSupport => "支持";
        public static string IniValueUnSupport => "不支持";
        public static string IniKeyFFA1 => "FFA1";
        public static string IniKeyFFA2 => "FFA2";
        public static string IniKeyFFA3 => "FFA3";
        public static string IniKeyFFA4 => "FFA4";
        public static string IniKeyFFA5 => "FFA5";
        public static string IniKeyFFA6 => "FFA6";
        public static string IniKeyFFA7 => "FFA7";
        public static string IniKeyFFA8 => "FFA8";
        public static string IniKeyFFA9 => "FFA9";
        public static string IniKeyFFA10 => "FFA10";
        public static string IniKeyFFA11 => "FFA11";
        public static string IniKeyFFA12 => "FFA12";
        public static string IniKeyFFA13 => "FFA13";
        public static string IniKeyFFA14 => "FFA14";
        public static string IniKeyFFA15 => "FFA15";
        public static string IniKeyFFA16 => "FFA16";
        public static string IniKeyFFA17 => "FFA17";
        public static string IniKeyFFA18 => "FFA18";
        public static string IniKeyFFA19 => "FFA19";
        public static string IniKeyFFA20 => "FFA20";
        public static string IniKeyFFA21 => "FFA21";
        public static string IniKeyFFA22 => "FFA22";
        public static string IniKeyFFA23 => "FFA23";
        public static string IniKeyFFA24 => "FFA24";
        public static string IniKeyFFA25 => "FFA25";
        public static string IniKeyFFA26 => "FFA26";
        public static string IniKeyFFA27 => "FFA27";
        public static string IniKeyFFA28 => "FFA28";
        public static string IniKeyFFA29 => "FFA29";
        public static string IniKeyFFA30 => "FFA30";
        public static string IniSectionFunctionSupports => "FunctionSupports";
        public static string IniSectionDataInfo => "DataInfo";
        public static string IniSectionBasicInfo => "BasicInfo";

        /// <summary>
        /// Returns the text unchanged; no translation is applied.
        /// </summary>
        public static string LanguageTranlate(string text)
        {
            return text;
        }

        /// <summary>
        /// Acts as one-time setup: if the registered BasicInfo already has a non-blank
        /// ScreenXMLConfig, the method returns immediately and nothing below runs.
        /// </summary>
        public static void InitProgaramFilePath()
        {
            if (!string.IsNullOrWhiteSpace(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BasicInfo>().LibraryCfg.ScreenXMLConfig))
            {
                return;
            }

            // Points BasicInfo at the singleton's LibraryInfo object itself, so both hold one
            // shared instance.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BasicInfo>().LibraryCfg = LibFileConfig.GetInstance().GetFileConfig();

            if (!Directory.Exists(DefaultLibpath))
            {
                Directory.CreateDirectory(DefaultLibpath);

            }

            //清理左边数据TargetObject下的缓存
            string directory = DefaultLibpath + "DataBackUp\\TargetObject\\";
            // This clear runs outside the try below, so a delete failure here propagates to the
            // caller instead of being logged. A missing folder is simply created.
            ClearTempFile(directory);

            try
            {
                directory = DefaultLibpath + "ScanFiles\\";
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // All three Switch calls use the same CurrentScreenLibType. Any exception from
                // them, or from creating ScanFiles, is logged and swallowed.
                if (GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BasicInfo>().LibraryCfg != null)
                {
                    GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BasicInfo>().LibraryCfg.SwitchScreenLib(MainFileOperation.CurrentScreenLibType);
                    GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BasicInfo>().LibraryCfg.SwitchCabinetLib(MainFileOperation.CurrentScreenLibType);
                    GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BasicInfo>().LibraryCfg.SwitchCabinetByIdLib(MainFileOperation.CurrentScreenLibType);



                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PDLayer.LibManage.LibCommon.InitProgaramFilePath", $"{ex.Message}{Environment.NewLine}{ex.StackTrace}");
            }
        }
        #region 临时文件操作
        /// <summary>
        /// 清理临时文件
        /// </summary>
        public static void ClearTempFile()
        {
            string tempFolder = DefaultLibpath + "\\Temp\\";
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            ClearTempFile(tempFolder);
        }

        /// <summary>
        /// 清理临时文件
        /// </summary>
        /// <param name="path">路径</param>
        public static void ClearTempFile(string path)
        {
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path);
                for (int i = 0; i < files.Length; i++)
                {
                    File.Delete(files[i]);
                }
                string[] directories = Directory.GetDirectories(path);
                for (int i = 0; i < directories.Length; i++)
                {
                    ClearTempFile(directories[i]);
                    Directory.Delete(directories[i]);
                }
            }
            else
            {
                Directory.CreateDirectory(path);
            }
        }
        #endregion 临时文件操作

    }
}
