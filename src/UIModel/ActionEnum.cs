/*
 * Lists the UI actions and results, with Unknown as the last value.
 */
namespace PDLayer.LibManage.UIModel
{
    public enum ActionEnum
    {
        Details = 0,

        Edit,

        Add,

        Back,

        Fail,

        Success,

        ImportRcfgx,

        Unknown
    }
}
