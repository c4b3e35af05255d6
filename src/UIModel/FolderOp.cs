/*
 * Lists the folder operations: add, move, level, rename, delete and insert above or below.
 */
namespace PDLayer.LibManage.UIModel
{
    public enum FolderOp
    {
        Add,

        MoveUp,

        MoveDown,

        Level,

        ReName,

        Delet,

        AddUp,

        AddDown,
    }
}
