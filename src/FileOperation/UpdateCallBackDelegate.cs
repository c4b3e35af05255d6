/*
 * Declares callback signatures for update notifications, one with an UpdateMessage payload.
 */
namespace PDLayer.LibManage.FileOperation
{
    public delegate void UpdateCallBack(object sender, UpdateMessage args);
    public delegate void UpdateCallBackEx(object sender);
}
