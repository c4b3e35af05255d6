/*
 * Collects the state of one cabinet import: source files split by whether they replace an existing
 * entry, plus the names that succeeded or failed at import and at scan-count change. Callers
 * compare these counts with the number imported. Each tuple holds a name followed by two byte
 * arrays.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 箱体导入参数
    /// </summary>
    public class CabinetImportParams:IDisposable
    {
        /// <summary>
        /// 存储的是最终存入数据库的将会被替换的源箱体文件
        /// Tuple 里面存储的三个参数分别是 箱体名字，箱体Ncf文件，Config文件
        /// </summary>
        public List<Tuple<string, byte[], byte[]>> DicSameName { get; set; } = new List<Tuple<string, byte[], byte[]>>();

        /// <summary>
        /// 此集合内存储的是最终存入数据库的不会被替换的源箱体文件
        /// Tuple 里面存储的三个参数分别是 箱体名字，箱体Ncf文件，Config文件
        /// </summary>
        public List<Tuple<string, byte[], byte[]>> DicNoSameName { get; set; } = new List<Tuple<string, byte[], byte[]>>();

        /// <summary>
        /// 导入成功执行的记录，如果导入的个数与记录的个数一样就说明
        /// 这些箱体都导入成功
        /// </summary>
        public List<string> ListImportSuccess { get; set; } = new List<string>();

        /// <summary>
        /// 修改扫描数成功执行的记录，如果导入的个数与记录的个数一样就说明
        /// 这些箱体都修改扫描数都成功
        /// </summary>
        public List<string> ListImportScanSuccess { get; set; } = new List<string>();

        /// <summary>
        /// 导入失败执行的记录，如果导入的个数与记录的个数一样就说明
        /// 这些箱体都导入失败
        /// </summary>
        public List<string> ListImportFiled { get; set; } = new List<string>();

        /// <summary>
        /// 修改扫描数失败执行的记录，如果导入的个数与记录的个数一样就说明
        /// 这些箱体都修改扫描数失败
        /// </summary>
        public List<string> ListImportScanFailed { get; set; } = new List<string>();

        /// <summary>
        /// Empties every list and then sets each property to null, so the object cannot be reused.
        /// A second Dispose call, or any later access to a list through these properties, throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            // Clearing first also empties the list for any other code that holds a reference to
            // the same list object.
            DicSameName.Clear();
            DicNoSameName.Clear();
            ListImportSuccess.Clear();
            ListImportScanSuccess.Clear();
            ListImportFiled.Clear();
            ListImportScanFailed.Clear();
            DicSameName = null;
            DicNoSameName = null;
            ListImportSuccess = null;
            ListImportScanSuccess = null;
            ListImportFiled = null;
            ListImportScanFailed = null;
        }
    }
}
