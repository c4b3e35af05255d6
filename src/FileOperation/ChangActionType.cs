/*
 * Lists the three kinds of change a file operation can make.
 */
namespace PDLayer.LibManage.FileOperation
{
    public enum ChangActionType
    {
        Add = 0,

        Delete = 1,

        Update = 2
    }
}
