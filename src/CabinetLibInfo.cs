/*
 * Plain data records for cabinet and module library entries, each paired with a container that
 * carries a version string, a company name, a library-kind tag and the entry list. The entry
 * classes hold only auto-properties. Their one behaviour is CopyTo, which overwrites the fields of
 * another instance of the same class and reports through its bool result whether it did so. Copies
 * are shallow: strings and other reference values are shared by assignment, and the source object
 * is never changed.
 */
namespace PDLayer.LibManage
{
    using Nova.SampleFrameWork.UI.Wpf;
    using System;
    using System.Collections.Generic;
    using Nova.DMLayer.Common;
    using Nova.DMLayer.Object.CabinetPropertySet;
    using Nova.SampleFrameWork.Utilities;

    /// <summary>
    /// 数据对象
    /// </summary>
    public class CabinetLibInfos
    {
        /// <summary>
        /// Default version text for a container whose version has not been assigned.
        /// </summary>
        public string LibVision { get; set; } = "1.0.0.0";
        public string CompanyName { get; set; }
        /// <summary>
        /// Set on its own; nothing in these classes keeps it equal to LibList.Count, so the two
        /// values need not agree.
        /// </summary>
        public int LibCount { get; set; }
        /// <summary>
        /// Marks which kind of library a container holds. It starts as Cabinet here and as Module
        /// in ModuleLibInfos, so a container left at its default still identifies itself.
        /// </summary>
        public LibraryType libraryType { get; set; } = LibraryType.Cabinet;
        /// <summary>
        /// Has no initializer, so it stays null until assigned; code that adds entries to a fresh
        /// container has to create the list first.
        /// </summary>
        public List<CabinetLibInfo> LibList { get; set; }
    }
    /// <summary>
    /// 箱体信息
    /// </summary>
    public class CabinetLibInfo
    {
        public string FileID { get; set; }
        public string CabinetName
        {
            get;
            set;
        }
        public string CabinetType
        {
            get;
            set;
        }
        public string ReceiveCardType
        {
            get;
            set;
        }

        public string ProgramName
        {
            get;
            set;
        }

        public string MCUVersion
        {
            get;
            set;
        }

        public string MCUNote
        {
            get;
            set;
        }

        public string FPGAVersion
        {
            get;
            set;
        }

        public string FPGANote
        {
            get;
            set;
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public string FolderId { get; set; }     
        public string CabinetReport { get; set; }
        public string Manufacturer { get; set; }
        public string Version { get; set; }
        public string DriverChip { get; set; }
        public string DecodeChip { get; set; }
        /// <summary>
        /// A byte, so the scan count is limited to 0–255.
        /// </summary>
        public byte ScanCount { get; set; }
        public DateTime ModifyTime { get; set; }
        public CabinetFileStatus State { get; set; }

        /// <summary>
        /// Kept beside State rather than replacing it; CopyTo carries both, so a copy keeps the old
        /// and new status values together.
        /// </summary>
        public Nova.SampleFrameWork.Utilities.NcfPackageUtils.CabinetFileStatusNew NewState { get; set; }

        public bool IsIrRegular { get; set; } = false;

        public string StateInfo { get; set; }
        public string LibJsonStr { get; set; }
        public int AmendmentNum { get; set; }

        public string NCPPublishNum { get; set; }

        public int ModuleNumber { get; set; }

        public ModuleDataDirectionType DataDirectionType { get; set; }

        public int DataGroupNumber { get; set; }

        public ModuleScreenDriverType ScreenDriverType { get; set; }


        /// <summary>
        /// Overwrites every property of obj with this entry's value and returns true. It returns
        /// false and changes nothing when obj is null or not a CabinetLibInfo. The target must
        /// already exist, e.g. var copy = new CabinetLibInfo(); src.CopyTo(copy). Because obj is
        /// tested with 'is', a subclass instance is accepted, and only the properties declared here
        /// are copied into it.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is CabinetLibInfo))
            {
                return false;
            }
            var newlibrary = (CabinetLibInfo)obj;
            newlibrary.CabinetName = this.CabinetName;
            newlibrary.CabinetType = this.CabinetType;
            newlibrary.ReceiveCardType = this.ReceiveCardType;
            newlibrary.ProgramName = this.ProgramName;
            newlibrary.DecodeChip = this.DecodeChip;
            newlibrary.DriverChip = this.DriverChip;
            newlibrary.Height = this.Height;
            newlibrary.FolderId = this.FolderId;         
            newlibrary.LibJsonStr = this.LibJsonStr;
            newlibrary.ModifyTime = this.ModifyTime;
            newlibrary.ScanCount = this.ScanCount;
            newlibrary.State = this.State;
            newlibrary.NewState = this.NewState;
            newlibrary.Width = this.Width;
            newlibrary.AmendmentNum = this.AmendmentNum;
            newlibrary.Version = this.Version;
            newlibrary.CabinetReport = this.CabinetReport;
            newlibrary.Manufacturer = this.Manufacturer;
            newlibrary.FolderId = this.FolderId;
            newlibrary.StateInfo = this.StateInfo;
            newlibrary.MCUVersion = this.MCUVersion;
            newlibrary.MCUNote = this.MCUNote;
            newlibrary.FPGAVersion = this.FPGAVersion;
            newlibrary.FPGANote = this.FPGANote;
            newlibrary.NCPPublishNum = this.NCPPublishNum;
            newlibrary.FileID = this.FileID;
            newlibrary.IsIrRegular = this.IsIrRegular;
            newlibrary.DataDirectionType = this.DataDirectionType;
            newlibrary.DataGroupNumber = this.DataGroupNumber;
            newlibrary.ModuleNumber = this.ModuleNumber;
            newlibrary.ScreenDriverType = ScreenDriverType;
            return true;
        }

        /// <summary>
        /// Returns CabinetName, so lists or bindings that display the object show the cabinet name,
        /// and show null when the name is unset.
        /// </summary>
        public override string ToString()
        {
            return CabinetName;
        }
    }

    /// <summary>
    /// 模组信息集
    /// </summary>
    public class ModuleLibInfos
    {
        public string LibVision { get; set; } = "1.0.0.0";
        public string CompanyName { get; set; }
        public LibraryType libraryType { get; set; } = LibraryType.Module;
        public List<ModuleLibInfo> LibList { get; set; }
    }
    /// <summary>
    /// 模组信息
    /// </summary>
    public class ModuleLibInfo
    {      
        public string ModuleName
        {
            get;
            set;
        }
        public int Width { get; set; }
        public int Height { get; set; }

        public string DriverChip { get; set; }
        public string DecodeChip { get; set; }
        public byte ScanCount { get; set; }
        public DateTime ModifyTime { get; set; }
        public ModuleStatusType State { get; set; }
        public string LibJsonStr { get; set; }
        /// <summary>
        /// A string property whose name matches the ModuleScreenDriverType enum. Inside this class
        /// the bare name resolves to this property, which is why ScreenDriverType below spells the
        /// enum with its full namespace.
        /// </summary>
        public string ModuleScreenDriverType { get; set; }
        /// <summary>
        /// Held as a string here, unlike the int DataGroupNumber on CabinetLibInfo.
        /// </summary>
        public string DataGroupCount { get; set; }
        public ModuleChipType DriverChipType { get; set; }
        public byte DriverTypePro { get; set; }
        public ModuleDecodeType DecodeChipType { get; set; }
        public byte DecodeTypePro { get; set; }
        public Nova.DMLayer.Common.ModuleScreenDriverType ScreenDriverType { get; set; }
        public byte SerialColorNum { get; set; }
        public byte SerialDotsNumPerColor { get; set; }

        /// <summary>
        /// FolderID and LastName start as empty strings rather than null, so a fresh entry can be
        /// concatenated or compared without a null check.
        /// </summary>
        public string FolderID { get; set; } = "";
        public string LastName { get; set; } = "";
        /// <summary>
        /// Same contract as CabinetLibInfo.CopyTo: on a ModuleLibInfo target every property is
        /// overwritten and true is returned, while null or another type gives false and no change.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is ModuleLibInfo))
            {
                return false;
            }
            var newlibrary = (ModuleLibInfo)obj;
            newlibrary.DecodeChip = this.DecodeChip;
            newlibrary.DriverChip = this.DriverChip;
            newlibrary.Height = this.Height;
            newlibrary.LibJsonStr = this.LibJsonStr;
            newlibrary.ModifyTime = this.ModifyTime;
            newlibrary.ScanCount = this.ScanCount;
            newlibrary.State = this.State;
            newlibrary.Width = this.Width;
            newlibrary.ModuleName = this.ModuleName;
            newlibrary.ModuleScreenDriverType = this.ModuleScreenDriverType;
            newlibrary.DataGroupCount = DataGroupCount;
            newlibrary.DriverChipType = this.DriverChipType;
            newlibrary.DriverTypePro = this.DriverTypePro;
            newlibrary.DecodeChipType = this.DecodeChipType;
            newlibrary.DecodeTypePro = this.DecodeTypePro;
            newlibrary.ScreenDriverType = this.ScreenDriverType;
            newlibrary.SerialColorNum = this.SerialColorNum;
            newlibrary.FolderID = FolderID;
            newlibrary.LastName = LastName;
            newlibrary.SerialDotsNumPerColor = this.SerialDotsNumPerColor;
            
            return true;
        }
    }
}
