/*
 * Represents one cabinet library package as a row of a generated data grid; the column attributes
 * choose what the grid shows. Setting PublishingType also fills the read-only PublishingTypeStr
 * with a localized label and raises notifications for both, so the grid text follows the numeric
 * type. Mark raises its own notification.
 */
using Nova.DMLayer.Object;
using Nova.SampleFrameWork.UI.Wpf;
using Nova.SampleFrameWork.UI.Wpf.Attributes;
using System.ComponentModel;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 箱体库文件 信息
    /// </summary>
    public class CabinetLibFile : INotifyPropertyChanged
    {
        bool mark = false;
        [NovaGenDataGridColumn("", true, 80, GenerateToDataGridColumnOptions.CheckBoxColumn)]
        public bool Mark { get => mark; set { mark = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Mark))); } }
        public string PackageFullName { get; set; }

        [NovaGenDataGridColumn("序号", true, 80)]
        public int Number { get; set; }

        [NovaGenDataGridColumn("库名称", true, 180)]
        public string PackageName { get; set; }

        [NovaGenDataGridColumn("修订号", true, 180)]
        public string Issue { get; set; }

        [NovaGenDataGridColumn("公司名称", true, 120)]
        public string CompanyName { get; set; }

        [NovaGenDataGridColumn("备注信息", true, 120)]
        public string Note { get; set; }
        private int _PublishingType;
        public int PublishingType
        {
            get
            {
                return _PublishingType;
            }

            set
            {
                _PublishingType = value;
                // Only the value 1 selects the Cabinet_ReleasePub resource; any other value, such
                // as 0 or 2, selects Cabinet_Built_inTest.
                _PublishingTypeStr = _PublishingType == 1 ? LangStrResource.ModeBase.GetResource("Cabinet_ReleasePub", "正式发布") : LangStrResource.ModeBase.GetResource("Cabinet_Built_inTest", "内部测试");
                OnPropertyChanged("PublishingType");
                OnPropertyChanged("PublishingTypeStr");
            }
        }
        /// <summary>
        /// Has no setter and stays null until PublishingType is first assigned, because the field's
        /// default of 0 never runs the setter.
        /// </summary>
        private string _PublishingTypeStr;
        public string PublishingTypeStr
        {
            get
            {
                return _PublishingTypeStr;
            }
        }

        [NovaGenDataGridColumn("箱体文件数", true, 180)]
        public int FileNum { get; set; }

        [NovaGenDataGridColumn("发布时间", true, 210)]
        public string PublishingTime { get; set; }

        [NovaGenDataGridColumn("操作", true, 200, GenerateToDataGridColumnOptions.DefinedTemplate)]
        [NovaDefinedTemplateColumnType(EnumDefinedTemplateColumnTypes.CabinetLibInfo)]
        public string info { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected internal and virtual, so derived types and code in the same assembly can raise
        /// notifications or override how they are raised.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, (new PropertyChangedEventArgs(propertyName)));
        }

        /// <summary>
        /// 箱体库版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Returns false and changes nothing for null or non-CabinetLibFile input; otherwise it
        /// copies every public settable property and returns true. PublishingType goes through its
        /// setter, so the target recomputes PublishingTypeStr and raises both notifications.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null) return false;
            if (!(obj is CabinetLibFile)) return false;
            CabinetLibFile destobj = (CabinetLibFile)obj;
            destobj.PackageFullName = this.PackageFullName;
            destobj.Mark = this.Mark;
            destobj.Number = this.Number;
            destobj.PackageName = this.PackageName;
            destobj.Issue = this.Issue;
            destobj.CompanyName= this.CompanyName;
            destobj.Note = this.Note;
            destobj.PublishingType = this.PublishingType;
            destobj.FileNum = this.FileNum;
            destobj.PublishingTime = this.PublishingTime;
            destobj.info = this.info;
            destobj.Version = this.Version;
            return true;
        }
    }
}
