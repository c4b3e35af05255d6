namespace PDLayer.LibManage
{
    /// <summary>
    /// 功能：类实例拷贝接口
    /// </summary>
    public interface ICopy
    {

        /// <summary>
        /// Target is typed as object; the returned bool is the only outcome signal.
        /// </summary>
        bool CopyTo(object obj);

    }
}
