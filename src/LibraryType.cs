/*
 * Numbers the library kinds: components, cabinets, modules, programs, and display demos.
 */
namespace PDLayer.LibManage
{
    /// <summary>
    /// 功能：库类型默认为0：元件库，1：柜体库，2：模组库，3：节目库，4：显示Demo
    /// </summary>
    public enum LibraryType
    { 
        Library = 0,

        Cabinet = 1,
        
        Module = 2,

        Program = 3,

        Screen = 4 //Demo  库
    }
}
