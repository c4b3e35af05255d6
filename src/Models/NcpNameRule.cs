using Newtonsoft.Json;
using System;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 名称规则
    /// </summary>
    public class NcpNameRule
    {
        /// <summary>
        /// 规则名称
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// 规则id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 是否可以编辑
        /// </summary>
        public bool Editable { get; set; }

        /// <summary>
        /// 添加时间（存储形式）
        /// </summary>
        public string AddTime { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        [JsonIgnore]
        public DateTime AddDate => DateTime.TryParse(AddTime, out DateTime t) ? t : DateTime.MinValue;

        /// <summary>
        /// The display text is RuleName. An unset name yields an empty string, never null, so list
        /// displays show a blank entry.
        /// </summary>
        public override string ToString()
        {
            return RuleName ?? "";
        }
    }
}
