/*
 * Describes one chip entry as a row of a generated data grid; the column attributes pick the
 * visible properties, and the ChipInfo template renders the operation column. Only Mark raises
 * PropertyChanged, so the check-box column refreshes when code changes the selection.
 */
using Nova.SampleFrameWork.UI.Wpf;
using Nova.SampleFrameWork.UI.Wpf.Attributes;
using System.ComponentModel;

namespace PDLayer.LibManage.Models
{
    public class ChipFile : FileBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        bool mark = false;
        [NovaGenDataGridColumn("", true, 80, GenerateToDataGridColumnOptions.CheckBoxColumn)]
        public bool Mark { get => mark; set { mark = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Mark))); } }

        [NovaGenDataGridColumn("编号", true, 80)]
        public int Number { get; set; }

        [NovaGenDataGridColumn("型号", true, 180)]
        public string ChipName { get; set; }

        [NovaGenDataGridColumn("芯片类型", true, 180)]
        public string DecodeOrDriverChip { get; set; }

        [NovaGenDataGridColumn("芯片厂商", true, 120)]
        public string ChipCompany { get; set; }

        [NovaGenDataGridColumn("算法版本号", true, 180)]
        public string CalcVersion { get; set; }

        [NovaGenDataGridColumn("芯片描述", true, 200)]
        public string ChipDesc { get; set; }
        /// <summary>
        /// Kept as a string, so the value is shown exactly as stored, with no date parsing.
        /// </summary>
        [NovaGenDataGridColumn("创建时间", true, 210)]
        public string CreateData { get; set; }

        [NovaGenDataGridColumn("操作", true, 200, GenerateToDataGridColumnOptions.DefinedTemplate)]
        [NovaDefinedTemplateColumnType(EnumDefinedTemplateColumnTypes.ChipInfo)]
        public string info { get; set; }

        /// <summary>
        /// Copies every property this class declares onto another ChipFile and returns true; null
        /// or another type returns false and changes nothing. Mark is set through its setter, so
        /// the target raises a notification for it.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null) return false;
            if (!(obj is ChipFile)) return false;
            ChipFile destobj = (ChipFile)obj;
            destobj.Mark = this.Mark;
            destobj.Number = this.Number;
            destobj.CalcVersion = this.CalcVersion;
            destobj.ChipCompany = this.ChipCompany;
            destobj.ChipDesc = this.ChipDesc;
            destobj.ChipName = this.ChipName;
            destobj.CreateData = this.CreateData;
            destobj.DecodeOrDriverChip = this.DecodeOrDriverChip;
            destobj.info = this.info;
            return true;
        }
    }
}
