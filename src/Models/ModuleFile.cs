/*
 * Describes one module file as a row of a generated data grid and implements ICopy through CopyTo.
 * The column attributes choose what the grid shows. Only Mark raises PropertyChanged; the other
 * properties change without notifying.
 */
using Nova.SampleFrameWork.UI.Wpf;
using Nova.SampleFrameWork.UI.Wpf.Attributes;
using System.ComponentModel;

namespace PDLayer.LibManage.Models
{
    public class ModuleFile : FileBase, ICopy, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        bool mark = false;

        [NovaGenDataGridColumn("", true, 80, GenerateToDataGridColumnOptions.CheckBoxColumn)]
        public bool Mark { get => mark; set { mark = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Mark))); } }
        [NovaGenDataGridColumn("序号", true, 80)]
        public int Number { get; set; }

        [NovaGenDataGridColumn("灯板名称", true, 180)]
        public string ModuleName { get; set; }

        [NovaGenDataGridColumn("分辨率", true, 120)]
        public string Resolution { get; set; }

        [NovaGenDataGridColumn("驱动芯片", true, 180)]
        public string DriverChip { get; set; }

        [NovaGenDataGridColumn("解码方式", true, 100)]
        public string DecodeChip { get; set; }

        /// <summary>
        /// Stored as a byte, so scan counts above 255 cannot be held.
        /// </summary>
        [NovaGenDataGridColumn("扫描数", true, 50)]
        public byte ScanCount { get; set; }

        [NovaGenDataGridColumn("数据类型", true, 50)]
        public string ModuleScreenDriverType { get; set; }

        [NovaGenDataGridColumn("数据组数", true, 50)]
        public string DataGroupCount { get; set; }

        /// <summary>
        /// 文件夹id
        /// </summary>
        [NovaGenDataGridColumn("操作", true, 160, GenerateToDataGridColumnOptions.DefinedTemplate)]
        [NovaDefinedTemplateColumnType(EnumDefinedTemplateColumnTypes.None)]
        public string FolderID { get; set; } = string.Empty;

        /// <summary>
        /// Stored as text, so the grid shows the value exactly as it was saved.
        /// </summary>
        [NovaGenDataGridColumn("更新时间", true, 300)]
        public string ModifyTime { get; set; }

        [NovaGenDataGridColumn("状态", true, 80)]
        public string State { get; set; }

        /// <summary>
        /// Has no column attribute, so no grid column is generated for it, unlike the info property
        /// of the cabinet and chip models.
        /// </summary>
        public string info { get; set; }
        
        /// <summary>
        /// 灯板数据编号
        /// </summary>
        public string DataNumber { get; set; }

        /// <summary>
        /// 上一版本的灯板名称
        /// </summary>
        public string LastName { get; set; } = "";

        /// <summary>
        /// Returns false and changes nothing for null or a non-ModuleFile target; otherwise it
        /// copies the displayed values and returns true. FolderID, DataNumber and LastName are not
        /// copied, so the target keeps its own values.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null) return false;
            if (!(obj is ModuleFile)) return false;
            ModuleFile destobj = (ModuleFile)obj;
            // Set through the Mark setter, so the target raises PropertyChanged and its check box
            // updates.
            destobj.Mark = this.Mark;
            destobj.Number = this.Number;
            destobj.ModuleName = this.ModuleName;
            destobj.Resolution = this.Resolution;
            destobj.DriverChip = this.DriverChip;
            destobj.DecodeChip = this.DecodeChip;
            destobj.ScanCount = this.ScanCount;
            destobj.ModifyTime = this.ModifyTime;
            destobj.State = this.State;
            destobj.info = this.info;
            destobj.DataGroupCount = this.DataGroupCount;
            destobj.ModuleScreenDriverType = this.ModuleScreenDriverType;
            return true;
        }
    }
}
