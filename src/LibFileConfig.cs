/*
 * Holds one process-wide LibraryInfo that names the cabinet, cabinet-by-id, module and screen
 * library XML files, and loads it from the default library path on first access. The constructor
 * runs GetLibConfig once. That either loads the main file and recreates any missing library file,
 * or writes a default LibraryInfo plus empty library files through InitLibInfo. Callers read or
 * swap the in-memory object with GetFileConfig and SetFileConfig, and must call SaveLibConfigFile
 * to persist it; all file I/O goes through XmlOperation.
 */
namespace PDLayer.LibManage
{
    using Common.Log;
    using System;
    using System.IO;

    public class LibFileConfig
    { 
        private static readonly object syncRoot = new object();
        private static string _libFilePath = LibCommon.DefaultLibpath + LibCommon.DefaultLibFile;
        private static LibFileConfig instance = null;
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops a thread that waited on syncRoot from building a second instance.
        /// </summary>
        public static LibFileConfig GetInstance()
        {
            if (LibFileConfig.instance == null)
            {
                lock (syncRoot)
                {
                    if (LibFileConfig.instance == null)
                    {
                        LibFileConfig.instance = new LibFileConfig();
                    }
                }
            }
            return LibFileConfig.instance;
        }

        /// <summary>
        /// Shared, mutable state: GetFileConfig hands out this same reference, so edits made by
        /// callers are visible here before any save.
        /// </summary>
        private LibraryInfo libInfo;

        private LibFileConfig()
        {
            this.GetLibConfig();
        }

        /// <summary>
        /// Returns true whenever the main file loaded, even if some library files had to be
        /// recreated. A missing or unreadable main file falls back to writing defaults; a failed
        /// load may already have deleted that file inside XmlOperation.
        /// </summary>
        private bool GetLibConfig()
        {
            this.libInfo = new LibraryInfo();
            string libFilePath = _libFilePath;
            if (File.Exists(libFilePath))
            {
                if (XmlOperation.LoadConfigFile<LibraryInfo>(libFilePath, ref libInfo))
                {
                    // Each library file is checked on its own, so only missing ones are recreated
                    // and existing library contents stay intact.
                    if (!File.Exists(this.libInfo.CabinetByIdXMLConfig))
                    {
                        this.InitLib<CabinetLibInfos>(this.libInfo.CabinetByIdXMLConfig, new CabinetLibInfos());
                    }
                    if (!File.Exists(this.libInfo.CabinetXMLConfig))
                    {
                        this.InitLib<CabinetLibInfos>(this.libInfo.CabinetXMLConfig, new CabinetLibInfos());
                    }
                    if (!File.Exists(this.libInfo.ModuleXMLConfig))
                    {
                        this.InitLib<ModuleLibInfos>(this.libInfo.ModuleXMLConfig, new ModuleLibInfos());
                    }
                    if (!File.Exists(this.libInfo.ScreenXMLConfig))
                    {
                        LogHelper.WriteLog(new MsgInfo() { Content = "xml屏幕文件不存在" });
                        this.InitLib<SCRInfos>(this.libInfo.ScreenXMLConfig, new SCRInfos());
                        LogHelper.WriteLog(new MsgInfo() { Content = $"xml屏幕文件是否存在 {File.Exists(this.libInfo.ScreenXMLConfig)}" });
                    }

                }
                else
                {
                    // The load failed, so libInfo still holds the fresh default created above, and
                    // that default is what gets written out.
                    return InitLibInfo(libFilePath, this.libInfo);
                }
                return true;
            }
            else
            {
                return InitLibInfo(libFilePath, this.libInfo);
            }
        }

        private bool InitLibInfo(string path, LibraryInfo libInfo)
        {
            if (XmlOperation.SaveConfigFile<LibraryInfo>(path, libInfo))
            {
                // Short-circuits: if one library file fails to save, the later ones are not
                // attempted and InitProgaramFilePath is not run.
                if (this.InitLib<CabinetLibInfos>(libInfo.CabinetByIdXMLConfig, new CabinetLibInfos()) &&
                    this.InitLib<CabinetLibInfos>(libInfo.CabinetXMLConfig, new CabinetLibInfos()) &&
                    this.InitLib<ModuleLibInfos>(libInfo.ModuleXMLConfig, new ModuleLibInfos()) &&
                    this.InitLib<SCRInfos>(libInfo.ScreenXMLConfig, new SCRInfos()))
                {
                    LibCommon.InitProgaramFilePath();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Before the empty library is saved, every file already in the target's directory is
        /// deleted, so other files sharing that folder are removed too. Deletion errors are only
        /// logged and the save still runs; the return value is the save result alone.
        /// </summary>
        private bool InitLib<T>(string xmlpath, T lib)
        {
            try
            {
                string tmpdir = System.IO.Path.GetDirectoryName(xmlpath)+"\\";
                if (System.IO.Directory.Exists(tmpdir))
                { 
                    string[] files = System.IO.Directory.GetFiles(tmpdir);
                    for (int i = 0; i < files?.Length; i++)
                        File.Delete(files?[i]); 
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = $"{xmlpath}初始化异常 {ex.Message}" });
            }
            return XmlOperation.SaveConfigFile<T>(xmlpath, lib);
        }

        public LibraryInfo GetFileConfig()
        {
            return this.libInfo;
        }

        /// <summary>
        /// Replaces the in-memory object only; nothing reaches disk until SaveLibConfigFile is
        /// called.
        /// </summary>
        public void SetFileConfig(LibraryInfo info)
        {
            this.libInfo = info;
        }

        public bool SaveLibConfigFile()
        {
            return XmlOperation.SaveConfigFile<LibraryInfo>(_libFilePath, this.libInfo);
        }


    }
}
