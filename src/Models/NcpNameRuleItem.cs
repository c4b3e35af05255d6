using Newtonsoft.Json;
using System;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 名称规则 类
    /// </summary>
    public class NcpNameRuleItem
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public NcpNameRuleItemType ItemType { get; set; }

        /// <summary>
        /// 底层的具体值
        /// </summary>
        [JsonIgnore]
        public Func<object, string> RuleFunc { get; set; }
    }
}
