/*
 * Loads module library files from disk, resets the library configuration to its default paths
 * after seeding them with bundled demo files, and wipes the library folders. GetModulesInfo walks
 * the configured module folder recursively and keeps only modules whose status is
 * Debug_Finished_TestPass. When a file's path and last write time are unchanged, it reuses the
 * parsed object from the static lastFile cache. InitDemoLibSystem copies the demo files before it
 * writes and saves the configuration. ClerAllLibFile deletes the folders and then clears the
 * providers' in-memory lists.
 */
namespace PDLayer.LibManage
{
    using Nova.DMLayer.Object.Module;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class LibAccessor
    {
        /// <summary>
        /// Cache of (file path, parsed module, last write time) shared by all calls. Only files
        /// that passed the status filter are stored, and an older entry for the same path is
        /// removed before a new one is added, so each path appears at most once.
        /// </summary>
        private static List<Tuple<string, LEDModuleObject, DateTime>> lastFile =
            new List<Tuple<string, LEDModuleObject, DateTime>>();

        public static List<LEDModuleObject> LedList = new List<LEDModuleObject>();


        /// <summary>
        /// 获取所有模组信息对象集
        /// </summary>
        /// <param name="filesInfo"></param>
        /// <returns></returns>
        public static bool GetModulesInfo(out List<LEDModuleObject> filesInfo)
        {
            // Matches "*" + ".module2" in every subfolder; if the configured folder does not
            // exist, Directory.GetFiles throws rather than returning an empty result.
            var files = Directory.GetFiles(LibFileConfig.GetInstance().GetFileConfig().ModuleFilePath,
                "*" + LibCommon.ModuleExtension, SearchOption.AllDirectories);
            if (files != null && files.Length > 0)
            {
                filesInfo = new List<LEDModuleObject>();
                for (int i = 0; i < files.Length; i++)
                {
                    var fileInfo = new FileInfo(files[i]);
                    // A hit needs both the same path and the same LastWriteTime; a file saved
                    // since it was cached has a newer timestamp, misses, and is parsed again.
                    var tuple = lastFile.FirstOrDefault(x => x.Item1 == files[i] && x.Item3 == fileInfo.LastWriteTime);
                    if (tuple != null)
                    {
                        filesInfo.Add(tuple.Item2);
                    }
                    else
                    {
                        var viewModuleInfo = new LEDModuleObject();
                        // A file that fails to load is skipped without error and is not cached, so
                        // it is retried on every call.
                        if (JsonFileOperation.LoadConfigFile(files[i], ref viewModuleInfo))
                        {
                            if (viewModuleInfo.Status ==
                                Nova.DMLayer.Common.ModuleStatusType.Debug_Finished_TestPass)
                            {
                                filesInfo.Add(viewModuleInfo);
                                var oldTuple = lastFile.FirstOrDefault(x => x.Item1 == files[i]);
                                if (oldTuple != null)
                                    lastFile.Remove(oldTuple);
                                lastFile.Add(new Tuple<string, LEDModuleObject, DateTime>(files[i], viewModuleInfo,
                                             fileInfo.LastWriteTime));
                            }
                        }
                    }
                }
                // 最后, 按照 ModifyTime 时间由远到近。
                filesInfo = filesInfo.OrderBy(c => c.ModifyTime).ToList();
                // Both branches return true; when no module files are found the caller gets an
                // empty list, never null.
                return true;
            }
            else
            {
                filesInfo = new List<LEDModuleObject>();
                return true;
            }
        }

        public static void InitDemoLibSystem()
        {
            ImportDemoFiles();

            // Only the paths and names assigned below are reset; CabinetFileByIdPath,
            // CabinetByIdXMLConfig and the screen paths keep whatever the fetched configuration
            // held.
            LibraryInfo libraryInfo = LibFileConfig.GetInstance().GetFileConfig();
            //设置库路径
            libraryInfo.LibPath = LibCommon.DefaultLibpath + LibCommon.DefaultLibFile;

            libraryInfo.CabinetXMLConfig = LibCommon.DefaultCabinetLibpath + LibCommon.DefaultCabinetLibFile;
            libraryInfo.ModuleXMLConfig = LibCommon.DefaultModuleLibpath + LibCommon.DefaultModuleLibFile;

            libraryInfo.CabinetFilePath = LibCommon.DefaultCabinetLibpath;
            libraryInfo.ModuleFilePath = LibCommon.DefaultModuleLibpath;

            libraryInfo.ProgramFilePath = LibCommon.ProgramFilePath;

            libraryInfo.CabinetXMLName = LibCommon.CabinetXMLName;
            libraryInfo.ModuleXMLName = LibCommon.ModuleXMLName;
            LibFileConfig.GetInstance().SetFileConfig(libraryInfo);
            LibFileConfig.GetInstance().SaveLibConfigFile();
        }

        private static void ImportDemoFiles()
        {
            //把demo文件复制到库路径
            if (Directory.Exists(LibCommon.DemoFiles))
            {
                var fpaths = Directory.GetFileSystemEntries(LibCommon.DemoFiles, "*", System.IO.SearchOption.AllDirectories);
                foreach (var f in fpaths)
                {
                    // Swaps the demo root for Defaultpath. Neither ends with a backslash, so the
                    // remaining relative part lines up, e.g.
                    // <AppProgram>Resource\CabinetToolLibConfig\ModuleLib\a.module2 becomes
                    // <SoftPath>\NovaLCT 2022\CabinetToolLibConfig\ModuleLib\a.module2.
                    var newFilePath = f.Replace(LibCommon.DemoFiles, LibCommon.Defaultpath);
                    if (!Directory.Exists(System.IO.Path.GetDirectoryName(newFilePath)))
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(newFilePath));
                    }
                    // Entries include directories; for those only the parent folder is created and
                    // nothing is copied, so an empty demo subfolder is not recreated. Existing
                    // files at the target are overwritten.
                    if (File.Exists(f))
                    {
                        System.IO.File.Copy(f, newFilePath, true);
                    }
                }
            }
        }

        /// <summary>
        /// 清空所有的库
        /// </summary>
        /// <returns></returns>
        public static bool ClerAllLibFile()
        {
            DeleteDirectory(LibCommon.Defaultpath);
            DeleteDirectory(LibCommon.EncryTempFolder);
            LibListOperate.ClearCache();
            return true;
        }


        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="tempDirPath"></param>
        /// <returns></returns>
        private static bool CreateDirectory(string tempDirPath)
        {
            try
            {
                var di = new DirectoryInfo(tempDirPath);
                if (!di.Exists)
                {
                    di.Create();
                    // 设置临时目录为隐藏
                    di.Attributes = FileAttributes.Hidden;
                }
                else
                {
                    if (di.Attributes != FileAttributes.Hidden)
                    {
                        di.Attributes = FileAttributes.Hidden;
                    }
                }


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        //删除指定文件夹
        private static void DeleteDirectory(string tempDirPath)
        {
            if (Directory.Exists(tempDirPath))
            {
                Directory.Delete(tempDirPath, true);
            }
        }

    }
}
