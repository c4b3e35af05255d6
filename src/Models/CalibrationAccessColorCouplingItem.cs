using Newtonsoft.Json;
using System;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 色偏双耦合 矫正限值
    /// </summary>
    public class CalibrationAccessColorCouplingItem
    {
        /// <summary>
        /// AddDate parses the stored AddTime text. It falls back to DateTime.MinValue when AddTime
        /// is null or not a valid date.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 箱体文件名称
        /// </summary>
        public string CabinetFileName { get; set; }

        /// <summary>
        /// 添加时间（存储形式）
        /// </summary>
        public string AddTime { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        [JsonIgnore]
        public DateTime AddDate => DateTime.TryParse(AddTime, out DateTime t) ? t : DateTime.MinValue;
    }
}
