/*
 * Describes where the library keeps its files: folder paths, XML config paths and config names for
 * cabinets, cabinets by id, modules, programs and screens. The constructor fills a new instance
 * from LibCommon's defaults, and CopyTo transfers every property to another LibraryInfo.
 * LibFileConfig hands out and accepts instances of this class as the current configuration.
 */
namespace PDLayer.LibManage
{
    using System;
    using System.Reflection;

    public class LibraryInfo : ICopy
    {
        /// <summary>
        /// GetExecutingAssembly is the assembly containing this class, so Vision records this
        /// library's version, not the host application's. It is read each time an instance is
        /// created.
        /// </summary>
        public string Vision { get; set; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// 存储在本地的XML的路径
        /// </summary>
        public string LibPath { get; set; }

        public string CabinetFilePath { get; set; }
        public string CabinetFileByIdPath { get; set; }
        public string ModuleFilePath { get; set; }

        public string CabinetXMLConfig { get; set; }
        public string CabinetByIdXMLConfig { get; set; }
        public string CabinetXMLName { get; set; }

        public string ModuleXMLConfig { get; set; }
        public string ModuleXMLName { get; set; }

        public string ProgramFilePath { get; set; }

        #region 屏体

        public string ScreenFilePath { get; set; }
        public string ScreenXMLConfig { get; set; }
        public string ScreenXMLName { get; set; }

        #endregion

        /// <summary>
        /// Reads LibCommon's static fields at construction time, so instances created afterwards
        /// pick up a reassigned non-readonly default. Example: LibPath becomes
        /// &lt;SoftPath&gt;\NovaLCT 2022\CabinetToolLibConfig\Lib\libConfig.xml.
        /// </summary>
        public LibraryInfo()
        {
            this.LibPath = LibCommon.DefaultLibpath + LibCommon.DefaultLibFile;
            this.CabinetFilePath = LibCommon.DefaultCabinetLibpath;
            this.CabinetFileByIdPath = LibCommon.CabinetLibByIdPath;
            this.ModuleFilePath = LibCommon.DefaultModuleLibpath;

            this.CabinetXMLConfig = LibCommon.DefaultCabinetLibpath + LibCommon.DefaultCabinetLibFile;
            // Reuses the cabinet config file name in the by-id folder, so both cabinet configs are
            // named CabinetlibConfig.xml and differ only by folder.
            this.CabinetByIdXMLConfig = LibCommon.CabinetLibByIdPath + LibCommon.DefaultCabinetLibFile;
            this.CabinetXMLName = LibCommon.CabinetXMLName;

            this.ModuleXMLConfig = LibCommon.DefaultModuleLibpath + LibCommon.DefaultModuleLibFile;
            this.ModuleXMLName = LibCommon.ModuleXMLName;

            this.ProgramFilePath = LibCommon.ProgramFilePath;

            this.ScreenFilePath = LibCommon.DefaultScreenLibpath;
            this.ScreenXMLConfig = LibCommon.DefaultScreenLibpath + LibCommon.DefaultScreenLibFile;
            this.ScreenXMLName = LibCommon.ScreenXMLName;
        }
        /// <summary>
        /// Returns false and changes nothing for null or a non-LibraryInfo. Otherwise it overwrites
        /// all fourteen properties, including Vision, so the target reports the source's version.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is LibraryInfo))
            {
                return false;
            }
            var newlibrary = (LibraryInfo)obj;

            newlibrary.Vision = this.Vision;
            newlibrary.LibPath = this.LibPath;
            newlibrary.CabinetFilePath = this.CabinetFilePath;
            newlibrary.CabinetFileByIdPath = this.CabinetFileByIdPath;
            newlibrary.ModuleFilePath = this.ModuleFilePath;
            newlibrary.ScreenFilePath = this.ScreenFilePath;
            newlibrary.CabinetXMLConfig = this.CabinetXMLConfig;
            newlibrary.CabinetByIdXMLConfig = this.CabinetByIdXMLConfig;
            newlibrary.ModuleXMLConfig = this.ModuleXMLConfig;
            newlibrary.ScreenXMLConfig = this.ScreenXMLConfig;
            newlibrary.CabinetXMLName = this.CabinetXMLName;
            newlibrary.ModuleXMLName = this.ModuleXMLName;
            newlibrary.ScreenXMLName = this.ScreenXMLName;
            newlibrary.ProgramFilePath = this.ProgramFilePath;
            return true;
        }
    }
}
