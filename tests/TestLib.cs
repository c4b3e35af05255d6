/*
 * Test helpers for the module, cabinet and program libraries. They reset each library to empty,
 * both on disk and in its static provider. They also build the inputs the library reads: program
 * .ini JSON, program zips holding an XML Config, .image archives, cabinet objects, packaged
 * cabinet archives, and module objects or .module XML files. Each Empty* helper calls
 * EnsureFolders first, so the folders exist before files are deleted and the provider reloads.
 * Builders that produce files write them into a new directory from TempFile, so every input keeps
 * its requested name without clashing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.Helper;
using Nova.DMLayer.Object.Module;
using Nova.DMLayer.Object.ScanBoard;
using PDLayer.LibManage.Provider;

namespace PDLayer.LibManage.Tests
{
    /// <summary>Puts the library folders in a known state and makes the input that callers would have.</summary>
    internal static class TestLib
    {
        /// <summary>
        /// The module folder path, read from the library's file config singleton.
        /// </summary>
        public static string ModuleFolder => LibFileConfig.GetInstance().GetFileConfig().ModuleFilePath;

        /// <summary>
        /// Runs code in a new application domain, where the library's singletons are met for the first time
        /// and the program folder ends with a separator, as it does for a program.
        /// </summary>
        public static void InFreshDomain(CrossAppDomainDelegate code)
        {
            // Copies the current domain's setup so the new domain finds the same assemblies.
            // TrimEnd removes every trailing '/' and exactly one is added back.
            var setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ApplicationBase = setup.ApplicationBase.TrimEnd('/') + "/";
            var domain = AppDomain.CreateDomain("fresh", null, setup);
            try
            {
                // The delegate runs inside the new domain, where static fields are separate, so
                // singleton state set there does not reach the calling domain.
                domain.DoCallBack(code);
            }
            finally
            {
                // Unloaded in finally, so a failing callback does not leave the domain behind.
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
            // The static module list is replaced before the files are deleted and the config
            // reloaded, so entries left by an earlier test do not carry over.
            ModuleLibProvider.MFileInfo = new ModuleLibInfos();
            // Only .module2 files are deleted; any other files in the folder stay.
            foreach (var file in Directory.GetFiles(LibCommon.DefaultModuleLibpath, "*.module2"))
            {
                File.Delete(file);
            }
            ModuleLibProvider.LoadFileConfig();
        }

        /// <summary>An empty cabinet library, loaded.</summary>
        public static void EmptyCabinets()
        {
            EnsureFolders();
            foreach (var dir in new[] { LibCommon.DefaultCabinetLibpath, LibCommon.CabinetLibByIdPath })
            {
                // Every file not ending in .xml is removed from both cabinet folders; .xml files
                // are kept.
                foreach (var file in Directory.GetFiles(dir).Where(f => !f.EndsWith(".xml")))
                {
                    File.Delete(file);
                }
            }
            CabinetLibProvider.LoadFileConfig();
        }

        /// <summary>
        /// A cabinet of 2x2 modules of 64x32 pixels, 16 scan, two data groups each;
        /// the modules of a column share a connector.
        /// </summary>
        public static ReceiverCard Cabinet(string name, string card = "A8s")
        {
            // This id is what Id returns as hex and what CabinetPackage writes into each cabinet's
            // config.json.
            var cabinet = new ReceiverCard { CabinetConfigGuid = FileIdHelper.GenerateFileIDBytes() };
            cabinet.ConstData.FactoryInfo.Manufacture = "Nova";
            cabinet.ConstData.CapabilityParam.GrayDepth = 16;
            // 128x64 pixels is 2 columns by 2 rows of 64x32 modules, matching VarData and
            // PropertySet below. Module i takes data groups 2i and 2i+1 (0-1, 2-3, 4-5, 6-7) and
            // connector i % 2. Modules 0 and 2 use connector 0, and modules 1 and 3 use connector
            // 1.
            cabinet.ConstData.CabinetConstructionInfo = new CabinetConstructionInfo
            {
                Width = 128,
                Height = 64,
                VsFreMax = 120,
                Luminance = 800,
                ModuleInfos = Enumerable.Range(0, 4).Select(i => new Nova.DMLayer.Object.CabinetConstruction.ModuleInfo
                {
                    ScanType = ModuleScanType.Scan_16,
                    DataGroupCount = 2,
                    ModulePointInfoStr = "points",
                    ModuleGroupInfoArr = new[]
                    {
                        new ModuleGroupInfo { DataGroupInCabinet = 2 * i, ConnectIndex = i % 2 },
                        new ModuleGroupInfo { DataGroupInCabinet = 2 * i + 1, ConnectIndex = i % 2 },
                    },
                }).ToArray(),
            };
            // This name becomes the entry names CabinetPackage writes for the cabinet.
            var file = cabinet.ConstData.CabinetConstructionInfo.FilePropertySet;
            file.Name = name;
            file.Manufacturer = "Nova";
            file.ClientOrderNo = "PO-7";
            var set = cabinet.ConstData.CabinetConstructionInfo.PropertySet;
            set.Model = "CAB-500";
            set.ModifiedTime = new DateTime(2025, 5, 1);
            set.DriverChipType = new ModuleChipType { ChipCode = 20 };
            set.DecType = (ModuleDecodeType)1;
            set.WidthPixel = 128;
            set.HeightPixel = 64;
            set.WidthPhysicalSize = 500;
            set.HeightPhysicalSize = 250;
            set.PointSpacing = 3.9f;
            cabinet.VarData.Width = 128;
            cabinet.VarData.Height = 64;
            cabinet.VarData.ModuleCols = 2;
            cabinet.VarData.ModuleRows = 2;
            // The program points at card_V4 files in the Scan folder. For the default card these
            // match the A8s_V4 entries that CabinetPackage always writes.
            cabinet.Program = new Program
            {
                ProgramName = card + "_V4",
                FileModel = card,
                Version = "V4.6.0.0",
                ProgramFilePath = Path.Combine(LibCommon.ScanFilePath, card + "_V4.zip"),
                ProgramIniFilePath = Path.Combine(LibCommon.ScanFilePath, card + "_V4.ini"),
            };
            return cabinet;
        }

        /// <summary>
        /// Hex string form of the cabinet's id.
        /// </summary>
        public static string Id(ReceiverCard cabinet) => FileIdHelper.ToHexStrFromByte(cabinet.CabinetConfigGuid);

        /// <summary>Saves a new cabinet into the library, as the cabinet editor does.</summary>
        public static bool SaveCabinet(ReceiverCard cabinet, bool overWrite = false)
        {
            // The library info is derived from the same cabinet, so both arguments describe one
            // cabinet.
            return CabinetLibProvider.SaveLib(FileConvert.CabFileToCabinetLibInfo(cabinet), cabinet, overWrite);
        }

        /// <summary>An empty program library with its saved configuration gone, loaded again.</summary>
        public static ScanProvider.Operation EmptyPrograms()
        {
            EnsureFolders();
            // Only top-level files are deleted; subfolders of the Scan folder are kept.
            foreach (var file in Directory.GetFiles(LibCommon.ScanFilePath))
            {
                File.Delete(file);
            }
            // File.Delete does not throw when the file is absent, so this also works when no
            // config was ever saved.
            File.Delete(LibCommon.ScanFileConfigPath);
            // The operation is a singleton, so it is reloaded here to pick up the emptied folder.
            var operation = ScanProvider.Operation.GetInstance();
            operation.Reload();
            return operation;
        }

        /// <summary>A program in the Scan folder: its .ini and its .zip.</summary>
        public static void ScanProgram(string name, string mcu = "1.2")
        {
            // Every program gets the same default ini; only the MCU version in its zip varies.
            File.WriteAllBytes(Path.Combine(LibCommon.ScanFilePath, name + ".ini"), ProgramIni());
            File.WriteAllBytes(Path.Combine(LibCommon.ScanFilePath, name + ".zip"), ProgramZip(mcu));
        }

        /// <summary>An .image: a zip of a program's .ini and .zip.</summary>
        public static string Image(string name, bool withZip = true)
        {
            // Entries are named after the program. withZip false gives an image holding only the
            // ini, for testing incomplete imports.
            var entries = new Dictionary<string, byte[]> { { name + ".ini", ProgramIni() } };
            if (withZip)
            {
                entries.Add(name + ".zip", ProgramZip());
            }
            string path = TempFile(name + ".image");
            File.WriteAllBytes(path, Zip(entries));
            return path;
        }

        /// <summary>A receiver-card program's .ini (JSON).</summary>
        public static byte[] ProgramIni(string type = "A8s", string dataVersion = "V4.6.0.0", string version = "V1.0.0")
        {
            // Json.NET uses the member names as keys, so the JSON has version, time,
            // basicInfo.type and category, data.dataVersion, and ChipSupports.
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                version,
                time = "2025-01-02 03:04:05",
                basicInfo = new { type, category = "ReceiveCard" },
                data = new { dataVersion },
                ChipSupports = new[] { new { ChipCode = 20, ChipName = "MBI5153", ChipType = "Driver", FieldFreqAdaps = new Dictionary<string, bool> { { "FFA1", true } } } },
            }));
        }

        /// <summary>A receiver-card program's .zip, holding its Config.xml.</summary>
        public static byte[] ProgramZip(string mcu = "1.2", string fpga = "3.4")
        {
            // The tests expect a scanned program's MCU and FPGA versions to come from these two
            // labelled entries.
            var package = new DataPackage();
            package.FileConfigInfoList.Add(new FileConfigInfo { FileLabel = "MCU", Version = mcu, Remark = "mcu note" });
            package.FileConfigInfoList.Add(new FileConfigInfo { FileLabel = "FPGA", Version = fpga, Remark = "fpga note" });
            // ToArray copies the stream's whole contents whatever its position, so the stream need
            // not be rewound.
            var xml = new MemoryStream();
            new XmlSerializer(typeof(DataPackage)).Serialize(xml, package);
            return Zip(new Dictionary<string, byte[]> { { "Config.xml", xml.ToArray() } });
        }

        public static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            var buffer = new MemoryStream();
            // leaveOpen true keeps the buffer usable after the archive is disposed. The archive
            // writes its central directory only on dispose, so ToArray has to come after the using
            // block.
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
            {
                foreach (var entry in entries)
                {
                    // Each entry stream is closed before the next entry is created, because a
                    // ZipArchive in Create mode allows only one open entry at a time.
                    using (var stream = zip.CreateEntry(entry.Key).Open())
                    {
                        stream.Write(entry.Value, 0, entry.Value.Length);
                    }
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// An .ncp/.zlp package: a manifest naming one cabinetConfig zip per cabinet (its .rcfgx2 and a config.json
        /// with its baseInfo), and the program the cabinets run.
        /// </summary>
        public static string CabinetPackage(string fileName, params ReceiverCard[] cabinets) => CabinetPackage(fileName, "", cabinets);

        /// <summary>The same, with each cabinet's entries in a folder of its inner zip, beside a report.</summary>
        public static string CabinetPackage(string fileName, string innerFolder, ReceiverCard[] cabinets)
        {
            // Every package carries the same A8s_V4 program, whatever card the cabinets use.
            var entries = new Dictionary<string, byte[]>
            {
                { "A8s_V4.ini", ProgramIni() },
                { "A8s_V4.zip", ProgramZip() },
            };
            foreach (var cabinet in cabinets)
            {
                string name = cabinet.ConstData.CabinetConstructionInfo.FilePropertySet.Name;
                // config.json holds baseInfo with the .rcfgx2 file name and the cabinet's id.
                var config = new { baseInfo = new { name = name + ".rcfgx2", CabinetConfigGuid = cabinet.CabinetConfigGuid } };
                var inner = new Dictionary<string, byte[]>
                {
                    { innerFolder + name + ".rcfgx2", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(cabinet)) },
                    { "config.json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(config)) },
                };
                if (innerFolder != "")
                {
                    // A report file is added only when a folder is given.
                    inner.Add(innerFolder + name + "-report.xlsx", new byte[] { 7 });
                }
                // Each inner zip is named after its cabinet, so two cabinets with the same name
                // make Dictionary.Add throw.
                entries.Add(name + ".zip", Zip(inner));
            }
            // The manifest lists one cabinetConfig file per cabinet, in the given order. The files
            // sequence is lazy but is serialized on the next line while the cabinets are
            // unchanged.
            var manifest = new
            {
                formatVersion = 2,
                cabinetPackage = new
                {
                    description = new { version = "1.0", date = "2025-06-01", issue = "R2", organization = "Nova", packName = "Pack" },
                    files = cabinets.Select(c => new { type = "cabinetConfig", file = c.ConstData.CabinetConstructionInfo.FilePropertySet.Name + ".zip" }),
                },
            };
            entries.Add("manifest.json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(manifest)));
            string path = TempFile(fileName);
            File.WriteAllBytes(path, Zip(entries));
            return path;
        }

        /// <summary>
        /// A 64x32 module with 16 scan and two data groups, the same shape the Cabinet modules use.
        /// The modified time defaults to now.
        /// </summary>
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

        /// <summary>
        /// Sorted module names, or an empty array when the provider's list is null.
        /// </summary>
        public static string[] ModuleNames() => ModuleLibProvider.MFileInfo.LibList?.Select(m => m.ModuleName).OrderBy(n => n).ToArray() ?? new string[0];

        public static string TempFile(string name)
        {
            // A new folder per call lets the file keep exactly the requested name without clashing
            // with another test's file. These folders are not removed.
            string dir = Path.Combine(Path.GetTempPath(), "libtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>An LCT .module file: the module's XML.</summary>
        public static string LctModuleFile(LEDModuleObject module)
        {
            // Serialized as LEDModuleObject XML into a .module file named after the module.
            string path = TempFile(module.Name + ".module");
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(LEDModuleObject)).Serialize(stream, module);
            }
            return path;
        }
    }
}
