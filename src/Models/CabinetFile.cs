/*
 * Describes one cabinet file as a row of a generated data grid; the column attributes decide which
 * properties appear. Only Mark, MCUVersion, MCUNote, FPGAVersion, FPGANote and NCPPublishNum raise
 * PropertyChanged, and the other properties change silently. Resolution and state parsing helpers
 * come from FileBase, and CopyTo transfers most of the fields onto another instance.
 */
using Nova.SampleFrameWork.UI.Wpf;
using Nova.SampleFrameWork.UI.Wpf.Attributes;
using System.ComponentModel;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 箱体模型
    /// </summary>
    public class CabinetFile : FileBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with the property name by the notifying setters; it is null when nothing has
        /// subscribed, which is why each call uses ?.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        bool mark = false;

        /// <summary>
        /// The empty header and the check-box option make this the row-selection column; its setter
        /// notifies so the check box follows changes made in code.
        /// </summary>
        [NovaGenDataGridColumn("", true, 80, GenerateToDataGridColumnOptions.CheckBoxColumn)]
        public bool Mark { get => mark; set { mark = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Mark))); } }

        [NovaGenDataGridColumn("序号", true, 80)]
        public int Number { get; set; }

        [NovaGenDataGridColumn("箱体名称", true, 180)]
        public string CabinetName { get; set; }

        [NovaGenDataGridColumn("箱体型号", true, 180)]
        public string CabinetType { get; set; }

        [NovaGenDataGridColumn("接收卡型号", true, 120)]
        public string ReceiveCardType { get; set; }

        [NovaGenDataGridColumn("程序名称", true, 120)]
        public string ProgramName { get; set; }

        [NovaGenDataGridColumn("分辨率", true, 120)]
        public string Resolution { get; set; }

        [NovaGenDataGridColumn("驱动芯片", true, 180)]
        public string DriverChip { get; set; }

        [NovaGenDataGridColumn("译码方式", true, 120)]
        public string DecodeChip { get; set; }

        /// <summary>
        /// Stored as a byte, so the scan count is limited to 0–255.
        /// </summary>
        [NovaGenDataGridColumn("扫描数(s)", true, 80)]
        public byte ScanCount { get; set; }

        [NovaGenDataGridColumn("修改时间", true, 210)]
        public string ModifyTime { get; set; }

        [NovaGenDataGridColumn("状态", true, 100)]
        public string State { get; set;}
        /// <summary>
        /// Has no column attribute, so it is not generated as a grid column; it sits beside the
        /// string State, and CopyTo copies both.
        /// </summary>
        public Nova.SampleFrameWork.Utilities.NcfPackageUtils.CabinetFileStatusNew NewState { get; set; }

        /// <summary>
        /// Rendered through a defined template of the CabinetLibInfo type instead of as plain text.
        /// </summary>
        [NovaGenDataGridColumn("操作", true, 200, GenerateToDataGridColumnOptions.DefinedTemplate)]
        [NovaDefinedTemplateColumnType(EnumDefinedTemplateColumnTypes.CabinetLibInfo)]
        public string info { get; set; }

        public bool IsExistScanProgaram { get; set; }

        /// <summary>
        /// 箱体文件的ID
        /// </summary>
        public string FileID { get; set; }

        /// <summary>
        /// 箱体规则
        /// 0 为Ir箱体 ，默认0，2020.12.14新增
        /// </summary>
        public bool IsIrRegular { get; set; } = false;


        /// <summary>
        /// 版本号 只用于展示用
        /// </summary>
        [NovaGenDataGridColumn("版本号", true, 100)]
        public string Version { get; set; }

        /// <summary>
        /// 修改编号
        /// </summary>
        public string FixNo { get; set; }

        [NovaGenDataGridColumn("厂商", true, 100)]
        public string Manufacturer { get; set; }

        public string CabinetReport { get; set; }

        public string FolderID { get; set; }

        public string AllInfo { get; set; }

        public string StateInfo { get; set; }

        public byte Status { get; set; }

        /// <summary>
        /// Backing field, null until it is set. The setter notifies on every assignment, even when
        /// the new value equals the old one.
        /// </summary>
        private string _MCUVersion = null;
        /// <summary>
        /// MCU版本号，前端全展示为D0F1，用来拼凑文件名的版本号是DXF1
        /// （只用于升级和文件名前缀，数据库不存）
        /// </summary>
        public string MCUVersion
        {
            get
            {
                return _MCUVersion;
            }
            set
            {
                _MCUVersion = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MCUVersion)));
            }
        }

        private string _MCUNote = null;
        /// <summary>
        /// MCU备注信息（只用于升级和生成升级py，数据库不存）
        /// </summary>
        public string MCUNote
        {
            get
            {
                return _MCUNote;
            }
            set
            {
                _MCUNote = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MCUNote)));
            }
        }

        /// <summary>
        /// FPGA版本号
        /// </summary>
        private string _FPGAVersion = null;
        /// <summary>
        /// Backed by _FPGAVersion above; it raises PropertyChanged on every set, including sets
        /// that leave the value unchanged.
        /// </summary>
        public string FPGAVersion
        {
            get
            {
                return _FPGAVersion;
            }
            set
            {
                _FPGAVersion = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FPGAVersion)));
            }
        }

        /// <summary>
        /// Backed by _FPGANote, which is declared further down beside amendmentNum.
        /// </summary>
        public string FPGANote
        {
            get
            {
                return _FPGANote;
            }
            set
            {
                _FPGANote = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FPGANote)));
            }
        }

        private byte amendmentNum;
        private string _FPGANote;

        /// <summary>
        /// Unlike the neighbouring properties, its setter raises no PropertyChanged, so bound views
        /// do not update when it changes.
        /// </summary>
        public byte AmendmentNum
        {
            get => amendmentNum;
            set
            {
                amendmentNum = value;
            }
        }


        private string ncpPublishNum;
        public string NCPPublishNum
        {
            get => ncpPublishNum;
            set
            {
                ncpPublishNum = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NCPPublishNum)));
            }
        }

        /// <summary>
        /// Returns false and changes nothing when obj is null or of another type; otherwise it
        /// copies values onto the target and returns true. MCUVersion, MCUNote, FPGAVersion,
        /// FPGANote, NCPPublishNum, StateInfo and Status are not copied, so the target keeps its
        /// own values for them.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null) return false;
            if (!(obj is CabinetFile)) return false;
            CabinetFile destobj = (CabinetFile)obj;
            // Goes through the Mark setter, so the target raises PropertyChanged for Mark and
            // bound check boxes update.
            destobj.Mark = Mark;
            destobj.Number = Number;
            destobj.CabinetName = CabinetName;
            destobj.CabinetType = CabinetType;
            destobj.ReceiveCardType = ReceiveCardType;
            destobj.ProgramName = ProgramName;
            destobj.Resolution = Resolution;
            destobj.DriverChip = DriverChip;
            destobj.DecodeChip = DecodeChip;
            destobj.ScanCount = ScanCount;
            destobj.ModifyTime = ModifyTime;
            destobj.State = State;
            destobj.NewState = NewState;
            destobj.info = info;
            destobj.Version = Version;
            destobj.Manufacturer = Manufacturer;
            destobj.FolderID = FolderID;
            destobj.CabinetReport = CabinetReport;
            destobj.IsExistScanProgaram = IsExistScanProgaram;
            destobj.Version = Version;
            destobj.FixNo = FixNo;
            destobj.AllInfo = AllInfo;
            destobj.AmendmentNum =AmendmentNum;
            destobj.FileID = FileID;
            destobj.IsIrRegular = IsIrRegular;
            return true;
        }
    }
}
