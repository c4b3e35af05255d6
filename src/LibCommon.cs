/*
 * Central table of file extensions and folder paths for the cabinet tool, nearly all rooted in the
 * current user's roaming application-data folder under "NovaLCT 2022". It also has helpers that
 * make sure a temp folder exists and then delete its files, and one that splits paths into
 * FileInformation records. Static fields are initialized once, in declaration order. Derived
 * fields such as ScanFilePath, MCUFilePath and ScanFileConfigPath therefore capture
 * ProgramFilePath's value at type initialization, and reassigning a non-readonly path later does
 * not update them.
 */
namespace PDLayer.LibManage
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class LibCommon
    {
        /// <summary>
        /// 清空类似缓存
        /// </summary>
        public static void ClearTempFile()
        {
            // Creates the folder first so GetFiles below cannot fail for a missing directory on
            // first run.
            if (!Directory.Exists(LibCommon.TempFolder))
            {
                Directory.CreateDirectory(LibCommon.TempFolder);
            }
            // Searches subfolders too, so files under ScreenTempFolder, which lies inside
            // TempFolder, are reached as well. Only the matched files are deleted; the folder
            // structure stays. A locked file makes File.Delete throw, which stops the loop and
            // leaves the remaining files in place.
            var filesNames = Directory.GetFiles(LibCommon.TempFolder + @"\", ".", System.IO.SearchOption.AllDirectories);
            if (filesNames != null && filesNames.Length > 0)
            {
                foreach (var item in filesNames)
                {
                    System.IO.File.Delete(item);
                }
            }
        }

        public static void ClearScreenTempFile()
        {
            if (!Directory.Exists(LibCommon.ScreenTempFolder))
            {
                Directory.CreateDirectory(LibCommon.ScreenTempFolder);
            }
            var filesNames = Directory.GetFiles(LibCommon.ScreenTempFolder + @"\", ".", System.IO.SearchOption.AllDirectories);
            if (filesNames != null && filesNames.Length > 0)
            {
                foreach (var item in filesNames)
                {
                    System.IO.File.Delete(item);
                }
            }
        }

        /// <summary>
        /// Unlike the two methods above, GetFiles is called without a search option, so only files
        /// directly in NcpTempFolder are removed and subfolders are untouched.
        /// </summary>
        public static void ClearNCPTempFile()
        {
            if (!Directory.Exists(LibCommon.NcpTempFolder))
            {
                Directory.CreateDirectory(LibCommon.NcpTempFolder);
            }
            var filesNames = Directory.GetFiles(LibCommon.NcpTempFolder);
            if (filesNames != null && filesNames.Length > 0)
            {
                foreach (var item in filesNames)
                {
                    System.IO.File.Delete(item);
                }
            }
        }

        /// <summary>
        /// 根据文件名获取文件信息
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static List<FileInformation> GetFileInfo(string[] files)
        {
            if (files != null && files.Length > 0)
            {
                List<FileInformation> fileInformations = new List<FileInformation>();
                for (int i = 0; i < files.Length; i++)
                {
                    FileInformation fileInformation = new FileInformation();
                    fileInformation.FileSuffix = Path.GetExtension(files[i]);
                    // A backslash is appended so that FolderStr + FileName + FileSuffix rebuilds
                    // FullPath for an absolute path.
                    fileInformation.FolderStr = Path.GetDirectoryName(files[i]) + @"\";
                    fileInformation.FileName = Path.GetFileNameWithoutExtension(files[i]);
                    fileInformation.FullPath = files[i];
                    fileInformations.Add(fileInformation);
                }
                return fileInformations;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parents, so ProgramFilePath itself is
        /// created along with the Scan or MCU subfolder.
        /// </summary>
        public static void InitProgaramFilePath()
        {
            // 默认路径处理
            if (!Directory.Exists(ScanFilePath))
            {
                Directory.CreateDirectory(ScanFilePath);
            }
            if (!Directory.Exists(MCUFilePath))
            {
                Directory.CreateDirectory(MCUFilePath);
            }
        }

        /// <summary>
        /// 清空临时路径的文件
        /// </summary>
        public static void ClearNCPCabInfoTempFile()
        {
            if (!Directory.Exists(LibCommon.NcpCabInfoTempFolder))
            {
                Directory.CreateDirectory(LibCommon.NcpCabInfoTempFolder);
            }
            var filesNames = Directory.GetFiles(LibCommon.NcpCabInfoTempFolder);
            if (filesNames != null && filesNames.Length > 0)
            {
                foreach (var item in filesNames)
                {
                    System.IO.File.Delete(item);
                }
            }
        }

        /// <summary>
        /// Library file extensions include the leading dot, so they can be appended to "*" for
        /// search patterns or to a bare file name.
        /// </summary>
        public static readonly string CabinetExtension = ".rcfgx2";
        public static readonly string ModuleExtension = ".module2";
        public static readonly string LCTModuleExtension = ".module";
        public static readonly string ProgramExtension = ".image";

        public static readonly string IniExtension = ".ini";
        public static readonly string ZipExtension = ".zip";
        public static readonly string XMLExtension = ".xml";
        public static readonly string TxtExtension = ".txt";
        public static readonly string PixExtension = ".pix";
        public static readonly string BinExtension = ".bin";
        /// <summary>
        /// ApplicationData is the per-user roaming profile folder, so every path built on it is
        /// separate for each Windows user.
        /// </summary>
        public static readonly string SoftPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Has no trailing backslash, matching DemoFiles, which ImportDemoFiles relies on when it
        /// replaces one root with the other. Most folder paths below do end with a backslash, so a
        /// file name can be appended directly.
        /// </summary>
        public static readonly string Defaultpath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig";

        public static readonly string DefaultLibpath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\Lib\";
        public static readonly string DefaultLibFile = @"libConfig.xml";
        public static readonly string ScreenExtension = ".cdscr";
        /// <summary>
        /// This and several other library paths are plain static fields, not readonly, so they can
        /// be reassigned at run time; LibraryInfo reads them when it is constructed.
        /// </summary>
        public static string DefaultCabinetLibpath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\CabinetLib\";

        public static string CabinetLibByIdPath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\CabinetLibById\";
        public static string CabinetLibIrrPath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\CabinetLibIrr\";

        public static string DefaultCabinetLibHispath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\CabinetHisLib\";

        public static string DefaultCabinetLibHisFile = @"CabinetlibHisConfig.xml";

        public static string DefaultCabinetLibFile = @"CabinetlibConfig.xml";

        public static string CabinetXMLName = "CabinetlibConfig";
        public static string ModuleXMLName = "ModuleLibConfig";
        public static string DefaultModuleLibpath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\ModuleLib\";
        public static string DefaultModuleLibFile = @"ModuleLibConfig.xml";

        public static readonly string DefaultLicenseFilePath = SoftPath + @"\NovaLCT 2022\CabinetToolLisence\NovaCabinetLic\LicenseConfig.lic";

        // 校正系数授权路径
        public static readonly string DefaultCoexVMPVerFilePath = @"C:\Program Files (x86)\TalreRex\Coex VMP\Bin\Ver.ini";



        public static readonly string DefaultScreenLibpath = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\ScreenLib\";
        public static readonly string DefaultScreenLibFile = @"ScreenLibConfig.xml";
        public static readonly string ScreenXMLName = "ScreenLibConfig";
        public static string DefaultCorrFileLibDir = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\CorrFileLib\";
        public static string DefaultCorrFileLibFile = @"CorrFileLibConfig.xml";

        public static string DefaultPackageLibDir = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\PackageLib\";
        public static string DefaultPackagebFile = @"PackageConfig.xml";

        /// <summary>
        /// ScreenTempFolder below sits inside this folder and, unlike its neighbours, has no
        /// trailing backslash.
        /// </summary>
        public static readonly string TempFolder = SoftPath + @"\NovaLCT 2022\CabToolTemp\";

        public static readonly string ScreenTempFolder = SoftPath + @"\NovaLCT 2022\CabToolTemp\ScreenTemp";

        public static readonly string NcpTempFolder = SoftPath + @"\NovaLCT 2022\NcpTemp\";

        public static readonly string NcpCabInfoTempFolder = SoftPath + @"\NovaLCT 2022\NcpCabInfoTemp\";

        /// <summary>
        /// Later fields build on this one. Path.Combine adds no separator because it already ends
        /// with a backslash, so ScanFileConfigPath ends in ProgramFile\ProgramFileConfig.xml.
        /// </summary>
        public static string ProgramFilePath = LibCommon.SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\ProgramFile\";

        public static string ScanFilePath = ProgramFilePath + @"Scan\";

        public static string MCUFilePath = ProgramFilePath + @"MCU\";

        public static string ScanFileConfigFile = "ProgramFileConfig.xml";

        public static string ScanFileConfigName = "ProgramFileConfig";

        public static string ScanFileConfigPathTemp = LibCommon.SoftPath + @"\NovaLCT 2022\Temp\";

        public static string ScanFileConfigPath = Path.Combine(ProgramFilePath, ScanFileConfigFile);

        public static string ScanFileFolderConfigFile = "ProgramFileFolderConfig.txt";

        public static string ScanFileFolderConfigName = "ProgramFileFolderConfig";

        public static string ScanFileFolderConfigPath = Path.Combine(ProgramFilePath, ScanFileFolderConfigFile);

        /// <summary>
        /// Resolves to &lt;ProgramFilePath&gt;Scan\cfg.xml.
        /// </summary>
        public static readonly string UpdateCfgXMLFile = ScanFilePath + "cfg.xml";


        /// <summary>
        /// 程序运行路径
        /// </summary>
        public static readonly string AppProgram = AppDomain.CurrentDomain.BaseDirectory;


        /// <summary>
        /// demo 文件
        /// </summary>
        public static readonly string DemoFiles = AppProgram + @"Resource\CabinetToolLibConfig";


        /// <summary>
        /// 临时加密路径
        /// </summary>
        public static readonly string EncryTempFolder =
            SoftPath + @"\NovaLCT 2022\EncryTemp\";
        public static readonly string TemConfigpath = SoftPath + @"\NovaLCT 2022\TemConfig\NCPDescription\description.xml";


        /// <summary>
        /// 是否启用文件加密
        /// </summary>
        public static readonly bool EnableEncry = true;

        /// <summary>
        /// Resolved against the process working directory rather than the install folder used by
        /// the next two paths, so it can point elsewhere if the working directory differs.
        /// </summary>
        public static readonly string ManufacturerPath = Path.Combine(Environment.CurrentDirectory, "manufacturer.json");
        public static readonly string DebugDocConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resource\Config\DebugDocConfig.xml");
        /// <summary>
        /// Contains the literal tokens {lang} and {DebugDoc_DebugDocFile}; it names no real file
        /// until both are replaced.
        /// </summary>
        public static readonly string DebugDoc_BoxPdfFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resource\Help\{lang}\Cabinet\{DebugDoc_DebugDocFile}.pdf");

        /// <summary>
        /// 箱体命名规范路径
        /// </summary>
        public static readonly string NCP_NAMERULE_PATH = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\NCPNameRule\";
        public static readonly string NCP_NAMERULE_SETTINGFILE = NCP_NAMERULE_PATH + "NCPNameRuleSetting.json";

        /// <summary>
        /// 屏体基本测试路径
        /// </summary>
        public static readonly string BASIC_TESTS_PATH = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\BasicTestConfig\";
        /// <summary>
        /// The *_TEMP folders sit directly under NovaLCT 2022, outside Defaultpath.
        /// ClerAllLibFile's deletion of the library tree therefore leaves them in place, while it
        /// removes the matching config folders inside CabinetToolLibConfig.
        /// </summary>
        public static readonly string BASICTESTS_TEMP = SoftPath + @"\NovaLCT 2022\BasicTestTemp\";

        /// <summary>
        /// 线性校正路径
        /// </summary>
        public static readonly string CALIBRATIONACCESS_LINEAR_PATH = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\CalibrationLinearConfig\";
        public static readonly string CALIBRATIONLINEAR_TEMP = SoftPath + @"\NovaLCT 2022\CalibrationLinearTemp\";

        /// <summary>
        /// 显色一致性校正路径
        /// </summary>
        public static readonly string CALIBRATIONACCESS_COLORCOUPLING_PATH = SoftPath + @"\NovaLCT 2022\CabinetToolLibConfig\CalibrationColorCouplingConfig\";
        public static readonly string CALIBRATIONCOLORCOUPLING_TEMP = SoftPath + @"\NovaLCT 2022\CalibrationColorCouplingTemp\";
    }
}
