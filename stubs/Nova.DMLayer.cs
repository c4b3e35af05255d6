// Stand-in for the maker's Nova.DMLayer assemblies (data model of cabinets, modules and receiver cards),
// which no registry serves. Plain data classes with only the members PDLayer.LibManage uses,
// serialisable with Newtonsoft.Json and XmlSerializer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ChipCommon.Model;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.CabinetPropertySet;
using Nova.SampleFrameWork.Utilities;

namespace Nova.DMLayer.Common
{
    public enum ModuleStatusType { Incomplete = 0, Completed, Debug_Finished_TestPass }

    /// <summary>Default is invented (XmlSerializer needs a 0 member).</summary>
    public enum ModuleScreenDriverType { Default = 0, AdjacentSerial }

    /// <summary>Default is invented (XmlSerializer needs a 0 member).</summary>
    public enum ModuleDataDirectionType { Default = 0 }

    /// <summary>Default is invented; other decode types are carried by their number.</summary>
    public enum ModuleDecodeType { Default = 0 }

    public enum ModuleScanType { Default = 0, Scan_1 = 1, Scan_2 = 2, Scan_4 = 4, Scan_8 = 8, Scan_16 = 16, Scan_32 = 32 }

    public enum OldModuleChipType { Common = 0, MBI5024 = 1, MBI5030 = 2, MBI5042 = 3 }

    /// <summary>A driver chip, identified by its code in the chip table.</summary>
    public struct ModuleChipType
    {
        public int ChipCode { get; set; }

        /// <summary>Maps a group chip code to the table's own code and driver type.</summary>
        public static void ConvertGroupChipId(int chipCode, byte driverTypePro, out int newChipCode, out byte newDriverTypePro)
        {
            var chip = ArrayChipMarker.Instance.GetChipInfo().FirstOrDefault(c => c.GroupChipCode == chipCode && c.DriverTypePro == driverTypePro);
            newChipCode = chip?.ChipCode ?? chipCode;
            newDriverTypePro = chip?.DriverTypePro ?? driverTypePro;
        }

        public static explicit operator OldModuleChipType(ModuleChipType chip) => (OldModuleChipType)chip.ChipCode;
    }

    public static class CabinetPropertySet
    {
        public enum CabinetFileStatus { Completed = 0, Testing, NovaRelease, Released, PMtest }

        public enum SateInfoAll
        {
            [Description("无图像质量参数")]
            NoImagequalityParameter = 0
        }
    }
}

namespace Nova.DMLayer.Common.Zip
{
    internal static class Anchor { }
}

namespace Nova.DMLayer.Object
{
    public static class JsonFileOperation
    {
        /// <summary>Text of a JSON file (an .ini here), empty when it is missing.</summary>
        public static string GetJsonFromFile(string path)
        {
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : string.Empty;
        }
    }
}

namespace Nova.DMLayer.Object.CabinetPropertySet
{
    public enum CabinetFileStatus { Completed = 0, Testing, NovaRelease, Released, PMtest }

    public class CabinetBasePropertySet
    {
        public string Name { get; set; }
        public string Model { get; set; }
        public DateTime ModifiedTime { get; set; }
        public CabinetFileStatus Status { get; set; }
        public NcfPackageUtils.CabinetFileStatusNew NewState { get; set; }
        public Nova.DMLayer.Common.ModuleDecodeType DecType { get; set; }
        public int DecodeTypePro { get; set; }
        public Nova.DMLayer.Common.ModuleChipType DriverChipType { get; set; }
        public int DriverTypePro { get; set; }
        public Nova.DMLayer.Common.ModuleScanType ScanType { get; set; }
        public int AmendmentNum { get; set; }
        public float? PointSpacing { get; set; }
        public float? WidthPhysicalSize { get; set; }
        public float? HeightPhysicalSize { get; set; }
        public int WidthPixel { get; set; }
        public int HeightPixel { get; set; }
    }

    public class CabinetFilePropertySet
    {
        public string Name { get; set; }
        public NcfPackageUtils.CabinetFileStatusNew NewState { get; set; }
        public string Manufacturer { get; set; }
        public string ClientOrderNo { get; set; }
        public string NCPPublishNum { get; set; }
        public string CabinetReportName { get; set; }
    }
}

namespace Nova.DMLayer.Object.CabinetConstruction
{
    public class CabinetConstructionInfo
    {
        public CabinetFilePropertySet FilePropertySet { get; set; } = new CabinetFilePropertySet();
        public CabinetBasePropertySet PropertySet { get; set; } = new CabinetBasePropertySet();
        public ModuleInfo[] ModuleInfos { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int ModuleDecodeTypePro { get; set; }
        public float VsFreMax { get; set; }
        public float Luminance { get; set; }

        /// <summary>The cabinet's base properties, composed from the file properties, the property set and the first module.</summary>
        public CabinetBasePropertySet GetBasePropertySet()
        {
            var set = PropertySet ?? new CabinetBasePropertySet();
            var file = FilePropertySet ?? new CabinetFilePropertySet();
            return new CabinetBasePropertySet
            {
                Name = file.Name,
                Model = set.Model,
                ModifiedTime = set.ModifiedTime,
                Status = set.Status,
                NewState = file.NewState,
                AmendmentNum = set.AmendmentNum,
                DecType = set.DecType,
                DecodeTypePro = set.DecodeTypePro,
                DriverChipType = set.DriverChipType,
                DriverTypePro = set.DriverTypePro,
                ScanType = ModuleInfos?.FirstOrDefault()?.ScanType ?? set.ScanType,
                PointSpacing = set.PointSpacing,
                WidthPhysicalSize = set.WidthPhysicalSize,
                HeightPhysicalSize = set.HeightPhysicalSize,
                WidthPixel = set.WidthPixel,
                HeightPixel = set.HeightPixel,
            };
        }
    }

    public class ModuleGroupInfo
    {
        public int DataGroupInCabinet { get; set; }
        public int ConnectIndex { get; set; }
    }

    public class HubMappingInfo
    {
        public int CurrentAddress { get; set; }
        public int JXIndex { get; set; }
    }

    public class ModuleInfo
    {
        public string ModulePointInfoStr { get; set; } = "";
        public int ModuleTypeId { get; set; }
        public int DataGroupCount { get; set; }
        public Nova.DMLayer.Common.ModuleScanType ScanType { get; set; }
        public ModuleGroupInfo[] ModuleGroupInfoArr { get; set; } = new ModuleGroupInfo[0];
        public int JXIndex { get; set; }

        /// <summary>Restores an emptied point-info string from the module of the same type.</summary>
        public void FromModulePointInfoStr(ModuleInfo[] all = null)
        {
            if (!string.IsNullOrEmpty(ModulePointInfoStr) || all == null)
            {
                return;
            }
            ModulePointInfoStr = all.FirstOrDefault(m => m.ModuleTypeId == ModuleTypeId && !string.IsNullOrEmpty(m.ModulePointInfoStr))?.ModulePointInfoStr ?? "";
        }

        /// <summary>The point information is held as its string here: nothing to convert.</summary>
        public void ToModulePointInfoStr()
        {
            ModulePointInfoStr = ModulePointInfoStr ?? "";
        }
    }
}

namespace Nova.DMLayer.Object.Helper
{
    using Nova.DMLayer.Object.ScanBoard;

    public static class FileIdHelper
    {
        public static string ToHexStrFromByte(byte[] data)
        {
            return data == null ? string.Empty : string.Concat(data.Select(b => b.ToString("X2")));
        }

        public static byte[] GenerateFileIDBytes()
        {
            return Guid.NewGuid().ToByteArray();
        }

        /// <summary>Gives the cabinet a new file id when it has none, or always when <paramref name="renew"/> is set.</summary>
        public static void SetCabinetFileId(ref ReceiverCard card, bool renew)
        {
            if (renew || card.CabinetConfigGuid == null || card.CabinetConfigGuid.Length == 0)
            {
                card.CabinetConfigGuid = GenerateFileIDBytes();
            }
        }
    }
}

namespace Nova.DMLayer.Object.Module
{
    using Nova.DMLayer.Common;

    public class LEDModuleObject
    {
        public string Name { get; set; }
        public string FolderID { get; set; }
        public ModuleStatusType Status { get; set; }
        public DateTime ModifyTime { get; set; }
        public ModuleDecodeType DecType { get; set; }
        public byte DecodeTypePro { get; set; }
        public ModuleChipType DriverChipType { get; set; }
        public byte DriverTypePro { get; set; }
        public int PixelRows { get; set; }
        public int PixelCols { get; set; }
        public ModuleScanType ScanType { get; set; }
        public int DataGroup { get; set; }
        public ModuleScreenDriverType ScreenDriverType { get; set; }
        public byte SerialColorNum { get; set; }
        public byte SerialDotsNumPerColor { get; set; }
        public bool IregularCaculate { get; set; }
    }
}

namespace Nova.DMLayer.Object.ScanBoard
{
    using Nova.DMLayer.Object.ScanBoard.Scanboard02;

    public class ReceiverCard
    {
        public ConstData ConstData { get; set; } = new ConstData();
        public VarData VarData { get; set; } = new VarData();
        public Program Program { get; set; }
        public Scanboard02Info Scanboard02Info { get; set; } = new Scanboard02Info();
        public NcpSpace NcpSpace { get; set; } = new NcpSpace();
        public byte[] CabinetConfigGuid { get; set; }
        public bool GuidEnabled { get; set; }
        public int? FreqVersion { get; set; }
        public List<object> ChipList { get; set; } = new List<object>();
        public Dictionary<object, object> ChipListImageQuality { get; set; } = new Dictionary<object, object>();
        public List<RevisionInfo> RevisionInfos { get; set; } = new List<RevisionInfo>();
        public byte[] Bin { get; set; }
        public Dictionary<string, byte[]> dicModeBin { get; set; }
    }

    public class ConstData
    {
        public FactoryInfo FactoryInfo { get; set; } = new FactoryInfo();
        public CabinetConstructionInfo CabinetConstructionInfo { get; set; }
        public CapabilityParam CapabilityParam { get; set; } = new CapabilityParam();
    }

    public class FactoryInfo
    {
        public string Manufacture { get; set; }
        public string FolderId { get; set; }
    }

    public class CapabilityParam
    {
        public int GrayDepth { get; set; }
    }

    public class VarData
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int ModuleCols { get; set; }
        public int ModuleRows { get; set; }
        public List<HubMappingInfo> HubMappingInfos { get; set; }
    }

    public class NcpSpace
    {
        public string DriverICName { get; set; }
        public byte NcpModifiedVerSion { get; set; }
    }

    public class RevisionInfo
    {
        public int pulishType { get; set; }
        public string revision { get; set; }
    }

    /// <summary>A receiver-card program as the cabinet and the program list show it.</summary>
    public class Program
    {
        public int Number { get; set; }
        public string ProgramName { get; set; }
        public string ProgramNameWithExtension { get; set; }
        public string ProgramFilePath { get; set; }
        public string ProgramIniFilePath { get; set; }
        public string FileTypeStr { get; set; }
        public string FileModel { get; set; }
        public string Version { get; set; }
        public string MCUVersion { get; set; }
        public string MCUNote { get; set; }
        public string FPGAVersion { get; set; }
        public string FPGANote { get; set; }
        public ScanCardIni IniInfo { get; set; }
    }
}

namespace Nova.DMLayer.Object.ScanBoard.Scanboard02
{
    public class Scanboard02Info
    {
        public bool IsIrRegularNew { get; set; }
    }
}

namespace Nova.DMLayer.Object.ScanBoard.Mode
{
    internal static class Anchor { }
}
