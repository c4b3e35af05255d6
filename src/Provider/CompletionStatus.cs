/*
 * Defines an operation outcome whose Description attributes read success, failure and repeat, plus
 * a separate error category enum.
 */
namespace PDLayer.LibManage.Provider
{
    public enum CompletionStatus
    {
        [System.ComponentModel.Description("成功")]
        Succeed = 0,

        [System.ComponentModel.Description("失败")]
        Failed = 1,

        [System.ComponentModel.Description("重复")]
        Repetition = 2
    }


    public enum ErrorInfo
    {
        normal,
        repeatFile,
        exception
    }
}
