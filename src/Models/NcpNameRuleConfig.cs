/*
 * Holds a naming rule's display name and its identifier as plain settable properties.
 */
namespace PDLayer.LibManage.Models
{
    public class NcpNameRuleConfig
    {
        public string RuleName
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }
    }
}
