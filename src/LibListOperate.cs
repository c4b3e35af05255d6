/*
 * Empties the in-memory entry lists of the cabinet and module providers; both flags default to
 * true, and the null-conditional calls make a provider with no loaded data a no-op.
 */
namespace PDLayer.LibManage
{
    using PDLayer.LibManage.Provider;

    public class LibListOperate
    {
        /// <summary>
        /// 清空缓存
        /// </summary>
        public static void ClearCache(bool cabinet=true,bool module=true)
        {
            if (cabinet)
            {
                CabinetLibProvider.CFileInfo?.LibList?.Clear();
            }
            if (module)
            {
                ModuleLibProvider.MFileInfo?.LibList?.Clear();
            }
        }
    }
}
