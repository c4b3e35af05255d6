/*
 * Marks whether an action path is published, not published or unknown.
 */
namespace PDLayer.LibManage.UIModel
{
    public enum ActionPath
    {
        Publish,
        Unknown,
        NoPublish,
    }
}
