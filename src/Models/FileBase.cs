/*
 * Provides stateless helpers shared by the file models: splitting a resolution string into width
 * and height, building a library path from a name, and turning stored state text into status
 * enums.
 */
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// 基类
    /// </summary>
    public class FileBase
    {
        /// <summary>
        /// 获取横坐标数
        /// </summary>
        /// <returns></returns>
        public int GetWidth(string resolution)
        {
            // Splits on a lowercase 'x', so "128x64" gives 128 here and 64 in GetHeight. A null
            // string or "128X64" throws, and "128" alone throws in GetHeight.
            string[] temp = resolution.Split('x');
            return System.Convert.ToInt32(temp[0]);
        }
        /// <summary>
        /// 获取纵坐标数
        /// </summary>
        /// <returns></returns>
        public int GetHeight(string resolution)
        {
            string[] temp = resolution.Split('x');
            return System.Convert.ToInt32(temp[1]);
        }

        public string GetFullPath(string name,int type)
        {
            // Type 1 joins the default module library folder, the name and the module extension,
            // and type 2 does the same with the cabinet folder and extension; any other type
            // returns the name unchanged.
            if(type ==1)
            {
                return LibCommon.DefaultModuleLibpath + name+LibCommon.ModuleExtension;
            }
            else if(type ==2)
            {
                return LibCommon.DefaultCabinetLibpath + name + LibCommon.CabinetExtension;
            }
            return name;
        }

        public ModuleStatusType GetState(string stateStr)
        {
            // Exact, case-sensitive matches only; any other text, including null, counts as
            // Completed.
            if (stateStr == "草稿" || stateStr== "未完成")
            {
                return ModuleStatusType.Incomplete;
            }
            else
            {
                return ModuleStatusType.Completed;
            }
        }
        public CabinetPropertySet.CabinetFileStatus GetCabState(string stateStr)
        {
            // Matching is exact and case-sensitive; unmatched text, including null, falls through
            // to PMtest.
            if (stateStr == "未完成" || stateStr == "Completed")
            {
                return CabinetPropertySet.CabinetFileStatus.Completed;
            } else if (stateStr == "Testing")
            {
                return CabinetPropertySet.CabinetFileStatus.Testing;
            }
            else if (stateStr == "NovaRelease")
            {
                return CabinetPropertySet.CabinetFileStatus.NovaRelease;
            }
            else if (stateStr == "Release")
            {
                return CabinetPropertySet.CabinetFileStatus.Released;
            }
            else
            {
                return CabinetPropertySet.CabinetFileStatus.PMtest;
            }
        }
    }
}
