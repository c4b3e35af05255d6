/*
 * Declares baseInfo, an empty class with no members or behavior.
 */
namespace PDLayer.LibManage
{
    public class baseInfo
    {
    }
}
