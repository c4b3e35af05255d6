// Stand-in for the maker's ProgramInfo.Entity assembly (the receiver-card program list, ProgramFileConfig.xml),
// which no registry serves. Plain classes that XmlSerializer reads and writes.
using System.Collections.Generic;
using System.Xml.Serialization;
using Nova.SampleFrameWork.Utilities;

namespace ProgramInfo.Entity
{
    /// <summary>Default is invented (XmlSerializer needs a 0 member).</summary>
    public enum ProgramFileType { Default = 0, ReceiveCare, SCANBOARD }

    public class ProgramFiles
    {
        public List<ProgramFile> LibList { get; set; } = new List<ProgramFile>();
    }

    public class ProgramFile
    {
        public int Number { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileIniPath { get; set; }
        public string FileTypeStr { get; set; }
        public string FileModel { get; set; }
        public string Version { get; set; }
        public string ModifyTime { get; set; }
        public string FolderId { get; set; }
        public string Remark { get; set; }
        public string MCUVersion { get; set; }
        public string MCUNote { get; set; }
        public string FPGAVersion { get; set; }
        public string FPGANote { get; set; }
        public ProgramFileType FileType { get; set; }
        public ScanCardIni IniInfo { get; set; }
        public List<IniChipInfo> ChipSupports { get; set; } = new List<IniChipInfo>();
    }

    public class IniChipInfo
    {
        public int ChipCode { get; set; }
        public string ChipName { get; set; }
        public string ChipType { get; set; }
        [XmlIgnore]
        public Dictionary<string, bool> FieldFreqAdaps { get; set; } = new Dictionary<string, bool>();
    }
}
