using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Module;
using PDLayer.LibManage.Provider;

namespace PDLayer.LibManage.Tests
{
    /// <summary>Puts the library folders in a known state and makes the input that callers would have.</summary>
    internal static class TestLib
    {
        public static string ModuleFolder => LibFileConfig.GetInstance().GetFileConfig().ModuleFilePath;

        /// <summary>
        /// Runs code in a new application domain, where the library's singletons are met for the first time
        /// and the program folder ends with a separator, as it does for a program.
        /// </summary>
        public static void InFreshDomain(CrossAppDomainDelegate code)
        {
            var setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ApplicationBase = setup.ApplicationBase.TrimEnd('/') + "/";
            var domain = AppDomain.CreateDomain("fresh", null, setup);
            try
            {
                domain.DoCallBack(code);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>The library folders exist (another test may have cleared them all).</summary>
        public static void EnsureFolders()
        {
            LibFileConfig.GetInstance();
            foreach (var dir in new[] { LibCommon.DefaultModuleLibpath, LibCommon.DefaultCabinetLibpath, LibCommon.CabinetLibByIdPath, LibCommon.TempFolder })
            {
                Directory.CreateDirectory(dir);
            }
            LibCommon.InitProgaramFilePath();
        }

        /// <summary>An empty module library, loaded as at a program's start (the empty index holds no list).</summary>
        public static void EmptyModules()
        {
            EnsureFolders();
            ModuleLibProvider.MFileInfo = new ModuleLibInfos();
            foreach (var file in Directory.GetFiles(LibCommon.DefaultModuleLibpath, "*.module2"))
            {
                File.Delete(file);
            }
            ModuleLibProvider.LoadFileConfig();
        }

        public static LEDModuleObject Module(string name, int chipCode = 20, ModuleStatusType status = ModuleStatusType.Completed, DateTime? modified = null)
        {
            return new LEDModuleObject
            {
                Name = name,
                PixelCols = 64,
                PixelRows = 32,
                ScanType = ModuleScanType.Scan_16,
                DataGroup = 2,
                DriverChipType = new ModuleChipType { ChipCode = chipCode },
                Status = status,
                ModifyTime = modified ?? DateTime.Now,
            };
        }

        public static string[] ModuleNames() => ModuleLibProvider.MFileInfo.LibList?.Select(m => m.ModuleName).OrderBy(n => n).ToArray() ?? new string[0];

        public static string TempFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "libtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>An LCT .module file: the module's XML.</summary>
        public static string LctModuleFile(LEDModuleObject module)
        {
            string path = TempFile(module.Name + ".module");
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(LEDModuleObject)).Serialize(stream, module);
            }
            return path;
        }
    }
}
