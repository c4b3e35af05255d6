using System.Collections.Generic;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 名称规则 详细
    /// </summary>
    public class NcpNameRuleDetail : NcpNameRule
    {
        /// <summary>
        /// 规则集合
        /// </summary>
        public List<NcpNameRuleItem> Rules { get; set; }
    }
}
