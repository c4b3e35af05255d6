/*
 * Builds and maintains the list of receiver-card program files found under the scan folder and
 * keeps it in sync with a saved XML configuration. Load scans the folder and pairs each .zip with
 * its same-named .ini through SetInitInfo. It turns each pair into a ProgramFile via
 * InitScanFileInfo, which reads INI metadata and the MCU and FPGA versions from Config.xml inside
 * the zip, then merges the result with the saved configuration and writes it back. ImportFile
 * writes uploaded bytes into the scan folder and runs the same pairing and parsing for one
 * program. ScanFiles exposes the configuration's own list, so changes made through it are
 * persisted by the next SaveProgramFileConfig.
 */
namespace PDLayer.LibManage.ScanProvider
{
    using PDLayer.LibManage.Models;
    using ProgramInfo.Entity;
    using GalaSoft.MvvmLight.Ioc;
    using Nova.DMLayer.Common;
    using Nova.DMLayer.Object.ScanBoard;
    using Nova.LCT.GigabitSystem.HardwareUpdate;
    using Nova.SampleFrameWork.UI.Wpf;
    using Nova.SampleFrameWork.UI.Wpf.Controls;
    using Nova.SampleFrameWork.Utilities;
    using Common.Log;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Xml.Linq;
    using System.Windows;
    using Commom.Helper;
    using PDLayer.License;
   
    public class FileOperation
    {
        private ProgramFiles _programFilesConfig;
        /// <summary>
        /// Null until Load has created or loaded the configuration; ImportFile and SwitchLanguage
        /// dereference it without a check, so Load must run first.
        /// </summary>
        public List<ProgramFile> ScanFiles
        {
            get => this._programFilesConfig?.LibList;
        }
        /// <summary>
        /// Set during scanning when a cfg.xml is met: the text of the first select element in
        /// UpdateCfgXMLFile, or empty when there is none.
        /// </summary>
        public string MarkProgram { get; set; }


        public ProgramFiles ProgramFileConfig
        {
            get => _programFilesConfig;
        }
        /// <summary>
        /// Any exception during scanning or merging is logged at debug level and swallowed. The
        /// configuration is left as it was when the error occurred, possibly null.
        /// </summary>
        public void Load(string defaultFolderId)
        {
            try
            {
                //加载扫描数据
                this.InitFilesOrGetConfigFile(defaultFolderId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PDLayer.LibManage.ScanProvider.FileOperation.Load", ex.Message + Environment.NewLine + ex.StackTrace, ErrLevel.Debug);
            }
        }
        /// <summary>
        ///初始化 扫描文件 或者 获取配置文件
        /// </summary>
        private void InitFilesOrGetConfigFile(string defaultFolderId)
        {
            //获取所有扫描文件
            List<ProgramFile> tmpProgramFiles = new List<ProgramFile>();
            // Searches all subfolders, so files in nested folders are paired by base name with
            // those at the top level.
            string[] scanFiles = Directory.GetFiles(LibCommon.ScanFilePath, "*", SearchOption.AllDirectories);

            tmpProgramFiles.AddRange(this.InitScanFiles(scanFiles, defaultFolderId));
            bool inited = false;
            // Allows two load attempts. A parse that throws deletes the file inside XmlOperation,
            // so the second pass finds no file and builds a new configuration from the scan. A
            // file that only fails CanDeserialize is kept, and after two failures the fallback
            // below is used.
            int initCount = 2;
            //加载用户保存的配置文件
            while (initCount > 0 && !inited)
            {
                if (File.Exists(LibCommon.ScanFileConfigPath))
                {
                    inited = XmlOperation.LoadConfigFile<ProgramFiles>(LibCommon.ScanFileConfigPath, ref this._programFilesConfig);
                    if (!inited)
                    {
                        initCount--;
                        continue;
                    }
                    //删除不存在的配置
                    this._programFilesConfig.LibList.RemoveAll(w => !tmpProgramFiles.Exists(e => e.FileName == w.FileName));
                  
                    //添加刚扫描到的文件
                    var newLibList = tmpProgramFiles.Where(w => !this._programFilesConfig.LibList.Exists(e => e.FileName == w.FileName));
                    if (newLibList != null && newLibList.Any())
                    {
                        this._programFilesConfig.LibList.AddRange(newLibList);
                    }

                    //根据扫描到的信息，更新所有信息
                    foreach (var lib in this._programFilesConfig.LibList)
                    {
                        var scanned = tmpProgramFiles.FirstOrDefault(f => f.FileName == lib.FileName);

                        if (scanned == null) 
                            continue;
                        lib.IniInfo = scanned.IniInfo;
                        lib.ChipSupports = scanned.ChipSupports;
                        lib.MCUVersion = scanned.MCUVersion;
                        lib.MCUNote = scanned.MCUNote;
                        lib.FPGAVersion = scanned.FPGAVersion;
                        lib.FPGANote = scanned.FPGANote;
                        lib.FileTypeStr = scanned.FileTypeStr;
                    }
                }
                else//没有配置文件则创建一个
                {
                    this._programFilesConfig = new ProgramFiles { LibList = tmpProgramFiles };
                    inited = true;
                }
            }
            if (!inited)//配置文件读取失败则按扫描到的文件创建
            {
                this._programFilesConfig = new ProgramFiles { LibList = tmpProgramFiles };
            }
            //保存修改后的配置信息
            this.SaveProgramFileConfig();
        }
        /// <summary>
        /// 初始化扫描文件
        /// </summary>
        /// <param name="scanFiles">扫描文件路径</param>
        /// <param name="defaultFolderId">默认文件夹Id</param>
        /// <returns></returns>
        private List<ProgramFile> InitScanFiles(string[] scanFiles,string defaultFolderId)
        {
            List<ProgramFile> libFiles = new List<ProgramFile>();
            List<ScanProgramFileInfo> targetFiles = this.SetInitInfo(scanFiles);
            for (int i = 0; i < targetFiles?.Count; i++)
            {
                ProgramFile lib;
                if ((lib = this.InitScanFileInfo(targetFiles[i], i, defaultFolderId)) != null)
                {
                    libFiles.Add(lib);
                }
            }
            return libFiles;
        }
        /// <summary>
        /// 初始化扫描去文件的信息
        /// </summary>
        /// <param name="info">扫描文件</param>
        /// <param name="index">索引 在文件扫描列表中的位置</param>
        /// <param name="defaultFolderId">默认文件夹Id</param>
        /// <returns></returns>
        private ProgramFile InitScanFileInfo(ScanProgramFileInfo info, int index,string defaultFolderId)
        {
            try
            {
                ProgramFile lib = new ProgramFile();
                lib.Number = index + 1;
                lib.FileName = info.Name;
                if (info.IsScanPro)
                {
                    lib.FileTypeStr = LangStrResource.ModeBase.GetLangStrEx("接收卡程序", "CabinetStr_ReceiveCarePro");
                    lib.FileType = ProgramFileType.ReceiveCare;
                }
                lib.FilePath = info.PathStr;
                lib.FileIniPath = info.IniPathStr;
                lib.IniInfo = IniOperation.GetIniInfo(lib.FileIniPath);
                if (lib.IniInfo == null)
                {
                    return null;
                }
                lib.ModifyTime = string.IsNullOrWhiteSpace(lib.IniInfo.time) ? Directory.GetLastWriteTime(lib.FilePath).ToString("yyyy-MM-dd HH:mm:ss") : lib.IniInfo.time;
                lib.FileModel = lib.IniInfo?.basicInfo?.type;
                lib.ChipSupports = new List<IniChipInfo>();
                for (int i = 0; i < lib.IniInfo?.ChipSupports?.Count; i++)
                {
                    IniChipInfo chipItem = new IniChipInfo();
                    chipItem.ChipCode = lib.IniInfo.ChipSupports[i].ChipCode;
                    chipItem.ChipName = lib.IniInfo.ChipSupports[i].ChipName;
                    chipItem.ChipType = lib.IniInfo.ChipSupports[i].ChipType;
                    chipItem.FieldFreqAdaps = new Dictionary<string, bool>();
                    foreach (var d in lib.IniInfo.ChipSupports[i].FieldFreqAdaps)
                    {
                        chipItem.FieldFreqAdaps.Add(d.Key, d.Value);
                    }
                    lib.ChipSupports.Add(chipItem);
                }
                lib.Version = lib.IniInfo?.data?.dataVersion;
                lib.FolderId = defaultFolderId;
               
                //解压zip获取Config.xml文件
                if (Directory.Exists(ApplicationConstants.TEMP_CONFIG_FILE))
                {
                    Directory.Delete(ApplicationConstants.TEMP_CONFIG_FILE, true);
                }
                if (ZipUtils.UnZip(lib.FilePath, ApplicationConstants.TEMP_CONFIG_FILE))
                {
                    string configXmlFile = ApplicationConstants.TEMP_CONFIG_FILE + "\\Config.xml";
                    // If the archive unpacks into subfolders, Config.xml is taken from the first
                    // subfolder listed; otherwise it is taken from the extraction root.
                    string[] directoryArray = Directory.GetDirectories(ApplicationConstants.TEMP_CONFIG_FILE);
                    if (directoryArray != null && directoryArray.Any())
                    {
                        configXmlFile = directoryArray[0] + "\\Config.xml";
                    }
                    DataPackage dataPackage = new DataPackage();
                    XmlHelper.DeSerializeData(configXmlFile, ref dataPackage);
                    // Labels are matched case-sensitively, and if several entries carry the same
                    // label the last one wins. A failed unzip leaves the MCU and FPGA fields unset
                    // but still returns the program.
                    foreach (var configInfo in dataPackage.FileConfigInfoList)
                    {
                        if (configInfo.FileLabel.Equals("MCU"))
                        {
                              lib.MCUVersion = configInfo.Version;
                              lib.MCUNote = configInfo.Remark;
                        }
                        if (configInfo.FileLabel.Equals("FPGA"))
                        {
                             lib.FPGAVersion = configInfo.Version;
                             lib.FPGANote = configInfo.Remark;
                        }
                    }
                }
                return lib;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PDLayer.LibManage.ScanProvider.FileOperation.InitScanFileInfo", ex.Message + Environment.NewLine + ex.StackTrace, ErrLevel.Debug);
                return null;
            }
        }

        /// <summary>
        /// Re-reads the localized type text for receiver-card programs after a language change;
        /// other entries keep their text.
        /// </summary>
        public void SwitchLanguage()
        {
            this.ScanFiles.ForEach(x=>
            {
                if (x.FileType==ProgramFileType.ReceiveCare)
                {
                    x.FileTypeStr = LangStrResource.ModeBase.GetLangStrEx("接收卡程序", "CabinetStr_ReceiveCarePro");
                }
            });
        }
        /// <summary>
        /// 初始化目标文件信息
        /// </summary>
        /// <param name="scanFiles">扫描文件</param>
        /// <returns></returns>
        private List<ScanProgramFileInfo> SetInitInfo(string[] scanFiles)
        {
            List<ScanProgramFileInfo> targetFiles = new List<ScanProgramFileInfo>();
            for (int i = 0; i < scanFiles?.Length; i++)
            {
                string extension = Path.GetExtension(scanFiles[i]);
                
                string fileNameStr = Path.GetFileNameWithoutExtension(scanFiles[i]);
                var target = targetFiles.Find(c => c.Name == fileNameStr);
                if (extension == LibCommon.ZipExtension)
                {
                    bool haveLib = true;
                    if (target == null)
                    {
                        target = new ScanProgramFileInfo();
                        haveLib = false;
                    }
                    target.HaveScan = true;
                    target.Name = fileNameStr;
                    target.PathStr = scanFiles[i];
                    target.IsScanPro = true;
                    if (!haveLib)
                    {
                        targetFiles.Add(target);
                    }             
                }
                else if (extension == LibCommon.IniExtension)
                {
                    bool haveIni = true;
                    if (target == null)
                    {
                        target = new ScanProgramFileInfo();
                        haveIni = false;
                    }
                    target.HaveIni = true;
                    target.Name = fileNameStr;
                    target.IniPathStr = scanFiles[i];
                    target.IsScanPro = true;
                    if (!haveIni)
                    {
                        targetFiles.Add(target);
                    }
                }
                else if (extension == LibCommon.XMLExtension&& fileNameStr== "cfg")
                {
                    {
                        //读取标记节目内容
                        var xdoc = XDocument.Load(LibCommon.UpdateCfgXMLFile);
                        var xelem = xdoc.Descendants("select").FirstOrDefault();
                        if (xelem != null)
                        {
                            this.MarkProgram = xelem.Value;
                        }
                        else
                        {
                            this.MarkProgram = "";
                        }
                    }

                }
                 else if (!(extension == LibCommon.XMLExtension && fileNameStr == LibCommon.ScanFileConfigName)&&!(extension == LibCommon.TxtExtension && fileNameStr == LibCommon.ScanFileFolderConfigName))
                {
                    File.Delete(scanFiles[i]);
                }
            }
            var removeTargetLibs= targetFiles.FindAll(c => (!c.HaveIni)||(!c.HaveScan));
            for (int i = 0; i < removeTargetLibs?.Count; i++)
            {
                targetFiles.Remove(removeTargetLibs[i]);
            }
            return targetFiles;
        }
        /// <summary>
        /// 保存扫描程序配置
        /// </summary>
        public void SaveProgramFileConfig()
        {
            XmlOperation.SaveConfigFile<ProgramFiles>(LibCommon.ScanFileConfigPath, this._programFilesConfig);
        }
        /// <summary>
        /// 导入扫描程序
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="buff">文件数据</param>
        /// <param name="fileEnum">文件类型 </param>
        /// <returns></returns>
        public ProgramFile ImportFile(string fileName, string targetFolderId, Dictionary<string, byte[]> buff, ProgramFileEnum fileEnum)
        {
            ProgramFile info = null;

            if (fileEnum == ProgramFileEnum.Image)
                info = ImportProgramFileByImage(fileName,targetFolderId, buff);

            if (info == null)
                return null;

            // Matching uses the fileName argument, not the name parsed into info.
            var lib = this.ScanFiles.FirstOrDefault(f => f.FileName == fileName);


            //有文件，是覆盖
            if (lib != null)
            {
                this.ScanFiles.Remove(lib);
            }
            this.ScanFiles.Add(info);

            return info;
        }
        /// <summary>
        /// 导入扫描程序
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="buffDict">文件数据</param>
        /// <returns></returns>
        public ProgramFile ImportProgramFileByImage(string fileName,string targetFolderId, Dictionary<string, byte[]> buffDict)
        {
            List<string> scanFiles = new List<string>();
            //遍历字典
            foreach (var item in buffDict)
            {
                string sourceFilePath = Path.Combine(LibCommon.ScanFilePath, item.Key);
                if (!IsInsideFolder(LibCommon.ScanFilePath, sourceFilePath))
                {
                    continue;
                }
                File.WriteAllBytes(sourceFilePath, item.Value);
                scanFiles.Add(sourceFilePath);
            }
            //设置初始信息          
            List<ScanProgramFileInfo> targetFiles = this.SetInitInfo(scanFiles.ToArray());
            ScanProgramFileInfo target = targetFiles?.FirstOrDefault();
            return this.InitScanFileInfo(target, 0, targetFolderId);
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the target to start with the base plus
        /// a trailing separator, ignoring case. Example: base C:\Lib\ScanFiles with key ..\x.zip
        /// resolves to C:\Lib\x.zip and is rejected. The added separator also rejects a sibling
        /// such as C:\Lib\ScanFiles2\x.zip, and an empty base means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Working record for one base name while pairing: HaveIni and HaveScan track which halves have
    /// been found.
    /// </summary>
    public class ScanProgramFileInfo
    {
        public string Name { get; set; }
        public bool HaveIni { get; set; }
        public bool HaveScan { get; set; }
        public string IniPathStr { get; set; }
        public string PathStr { get; set; }

        public bool IsScanPro { get; set; }

    }
}
