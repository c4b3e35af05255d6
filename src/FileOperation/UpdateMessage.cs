namespace PDLayer.LibManage.FileOperation
{
    /// <summary>
    /// 消息中心推送的消息
    /// </summary>
    public class UpdateMessage
    {
    }
}
