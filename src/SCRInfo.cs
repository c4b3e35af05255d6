/*
 * Data records for the screen library. SCRInfos wraps a list of SCRInfo entries, each of which may
 * carry per-output-card alignment settings with per-row width parameters. FileInformation holds
 * the path parts that LibCommon.GetFileInfo produces. Only SCRInfo has behaviour: a CopyTo that
 * fills another SCRInfo.
 */
namespace PDLayer.LibManage
{
    using Nova.SampleFrameWork.UI.Wpf;
    using System.Collections.Generic;

    /// <summary>
    /// 数据对象
    /// </summary>
    public class SCRInfos
    {
        /// <summary>
        /// No initializer, so the list is null until assigned.
        /// </summary>
        public List<SCRInfo> LibList { get; set; }
    }
    /// <summary>
    /// 屏体信息
    /// </summary>
    public class SCRInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; } = "";
        public int Width { get; set; }
        public int Height { get; set; }
        public int CabinetCount { get; set; }
        public long UpdateDateTime { get; set; }
        public List<SCRAlignInfo> AlignInfos { get; set; }
        public int DeviceModelID { get; set; }
        public int State { get; set; }

        public string FolderID { get; set; }
        public bool isVirtualModel { get; set; } = false;
        /// <summary>
        /// Returns false for null or a non-SCRInfo, otherwise true. It copies every property except
        /// LastName, so the target keeps its own LastName. AlignInfos is copied by reference, so
        /// both objects then share one list and changes to its items appear in both.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is SCRInfo))
            {
                return false;
            }
            var newlibrary = (SCRInfo)obj;
            newlibrary.Name = this.Name;          
            newlibrary.Id = this.Id;
            newlibrary.Width = this.Width;
            newlibrary.Height = this.Height;
            newlibrary.CabinetCount = this.CabinetCount;
            newlibrary.UpdateDateTime = this.UpdateDateTime;
            newlibrary.AlignInfos = this.AlignInfos;
            newlibrary.DeviceModelID = this.DeviceModelID;
            newlibrary.FolderID = this.FolderID;          
            newlibrary.State = this.State;
            newlibrary.isVirtualModel = this.isVirtualModel;
            return true;
        }
    }

    public class SCRAlignInfo
    {
        public string DeviceKey { get; set; }
        public int OutputCardId { get; set; }
        public bool IsEnable { get; set; }
        public int IPVersion { get; set; }
        public int DisplayPlayHeight { get; set; }
        public int DisplayMode { get; set; }
        public int ScalerHInitPhase { get; set; }

        public int ParamUpdate { get; set; }
        /// <summary>
        /// Row-level parameters for one alignment entry; null until assigned.
        /// </summary>
        public List<RowParam> RowParams { get; set; }
    }

    public class RowParam
    {
        public int RowIndex { get; set; }
        public int VitualHWidth { get; set; }
        public int RealHWidth { get; set; }
    }


    /// <summary>
    /// Filled by LibCommon.GetFileInfo. FolderStr ends with a backslash, so for an absolute path
    /// like C:\a\b.xml the parts C:\a\, b and .xml join back into FullPath.
    /// </summary>
    public class FileInformation
    {
        /// <summary>
        /// 文件夹路径
        /// </summary>
        public string FolderStr { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件后缀名
        /// </summary>
        public string FileSuffix { get; set; }

        /// <summary>
        /// 文件完整路径
        /// </summary>
        public string FullPath { get; set; }
    }
}
