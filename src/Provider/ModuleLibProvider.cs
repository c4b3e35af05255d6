/*
 * Keeps an index of LED module library files in a static ModuleLibInfos, with one JSON file per
 * module in a configured folder and an XML file that stores the index. LoadFileConfig reads the
 * folder and index paths from LibFileConfig and loads the XML index. It rebuilds the index from
 * the module files when their names or count differ from it. The import overloads unpack archives
 * into LibCommon.TempFolder, or deserialize single files, and pass new modules to SaveLib, which
 * writes the JSON file, adds the entry to LibList and rewrites the XML through UpdateXML. Until
 * LoadFileConfig runs, paths keep their LibCommon defaults and _suffix is null. The public static
 * lists gather import results across calls; only ImportModules clears ImportFileNamesAdd and
 * ImportFileNamesEdit.
 */
using Common.ImageQuality;
using Common.Model;
using Common.Model.Config;
using Common.Params;
using Controls.MessageBox;
using Nova.DMLayer.Common.Zip;
using Nova.DMLayer.Object.Module;
using Nova.SampleFrameWork.Log;
using PDLayer.License;
using PDLayer.ModuleInfo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PDLayer.LibManage.Provider
{
    public static class ModuleLibProvider
    {
        /// <summary>
        /// Every method reads and changes this one shared index. It is a field rather than a
        /// property because LoadFileConfig passes it by ref, and C# cannot pass a property by ref.
        /// Assigning MFileInfo replaces the whole index at once.
        /// </summary>
        private static ModuleLibInfos _mfileInfo = new ModuleLibInfos();
        public static ModuleLibInfos MFileInfo
        {
            get { return ModuleLibProvider._mfileInfo; }
            set { ModuleLibProvider._mfileInfo = value; }
        }

        /// <summary>
        /// Folder prefix for every library file. GetFullFileName concatenates strings instead of
        /// calling Path.Combine, so the value needs a trailing separator for files to land inside
        /// the folder.
        /// </summary>
        private static string _folderPath { get; set; } = LibCommon.DefaultModuleLibpath;

        /// <summary>
        /// LoadFileConfig compares this by exact string equality with paths from
        /// Directory.GetFiles, so it must be spelled the same way as that folder listing.
        /// </summary>
        private static string _xmlConfigPath { get; set; } = LibCommon.DefaultModuleLibpath + LibCommon.DefaultModuleLibFile;

        private static string _xmlName { get; set; } = LibCommon.DefaultModuleLibFile;

        /// <summary>
        /// Has no initializer and stays null until InitFilePath runs. String concatenation treats
        /// null as empty, and suffix comparisons against null fail.
        /// </summary>
        private static string _suffix { get; set; }

        private static string _xmlSuffix { get; set; } = LibCommon.XMLExtension;

        #region 导入导出相关属性

        /// <summary>
        /// Holds the module names accepted by the first ImportLib overload. The other import
        /// overloads only clear it.
        /// </summary>
        public static List<string> ImportFileNames { get; set; } = new List<string>();
        /// <summary>
        /// Collects modules newly saved during imports and save-as saves. Only ImportModules clears
        /// it, so entries pile up across calls made outside it.
        /// </summary>
        public static List<LEDModuleObject> ImportFileNamesAdd { get; set; } = new List<LEDModuleObject>();

        /// <summary>
        /// Collects modules that SaveLibAndReturnFailed saved in overwrite mode.
        /// </summary>
        public static List<LEDModuleObject> ImportFileNamesEdit { get; set; } = new List<LEDModuleObject>();

        /// <summary>
        ///  字符串日志
        /// </summary>
        public static List<string> listname { get; set; } = new List<string>();

        #endregion

        /// <summary>
        /// 加载文件配置信息
        /// </summary>
        /// <returns></returns>
        public static bool LoadFileConfig()
        {
            // Paths are refreshed before the folder scan, so a changed configuration takes effect
            // on every load.
            InitFilePath();
            bool flag = true;
            List<string> listFilesName = new List<string>();
            // Directory.GetFiles returns full paths of top-level files only, which is what lets
            // the equality test against _xmlConfigPath work. It throws if the folder does not
            // exist.
            string[] files = Directory.GetFiles(_folderPath);
            foreach (string filePath in files)
            {
                string filesuffix = Path.GetExtension(filePath);
                // Only the index file at exactly the configured path is loaded. Other files with
                // the XML extension are ignored.
                if (filesuffix == _xmlSuffix && _xmlConfigPath == filePath)
                {
                    // flag carries only this load's result. When the folder has no index file,
                    // flag stays true and _mfileInfo keeps whatever it held before.
                    flag = XmlOperation.LoadConfigFile<ModuleLibInfos>(_xmlConfigPath, ref _mfileInfo);
                }
                else if (filesuffix == LibCommon.ModuleExtension)
                {
                    // A module name is the file name without its extension, matching ModuleName in
                    // the index.
                    listFilesName.Add(Path.GetFileNameWithoutExtension(filePath));
                }
            }

            #region
            // If loading the index failed, the method stops here without rebuilding anything.
            if (flag == false)
            {
                return flag;
            }
            // With no module files, the in-memory list is cleared and the method returns true. The
            // XML file is not rewritten here.
            if (listFilesName == null || listFilesName.Count < 1)
            {
                _mfileInfo.LibList?.Clear();
                return true;
            }

            // A count mismatch triggers a full rebuild: 3 files against 2 index entries goes to
            // Update. A null LibList makes the right side a null int?, which never equals an int,
            // so it also rebuilds.
            if (listFilesName.Count != _mfileInfo.LibList?.Count)
            {
                return Update(listFilesName);
            }

            // flag is reused from here on to mean that some file on disk has no index entry.
            flag = false;
            foreach (string listFileName in listFilesName)
            {
                // With equal counts, names are still compared exactly. Files A and B against
                // entries A and C fail on B, so the index is rebuilt.
                if (_mfileInfo.LibList.Find(c => c?.ModuleName == listFileName) == null)
                {
                    flag = true;
                    break;
                }
            }

            if (flag)
            {
                return Update(listFilesName);
            }
            else
            {
                // Returns false when the index already matches the files, so callers get false
                // both for a failed index load and for an index that needs no rebuild.
                return flag;
            }
            #endregion
        }

        /// <summary>
        /// 读取文件路径
        /// </summary>
        private static void InitFilePath()
        {
            // Each of the three paths fetches the configuration object again through
            // GetInstance().GetFileConfig().
            _folderPath = LibFileConfig.GetInstance().GetFileConfig().ModuleFilePath;
            _xmlConfigPath = LibFileConfig.GetInstance().GetFileConfig().ModuleXMLConfig;
            _xmlName = LibFileConfig.GetInstance().GetFileConfig().ModuleXMLName;
            _suffix = LibCommon.ModuleExtension;
        }

        /// <summary>
        /// 更新配置信息
        /// </summary>
        /// <param name="filesName"></param>
        /// <returns></returns>
        private static bool Update(List<string> filesName)
        {
            // Starts from an empty list. If LibList is null it stays null here and is created on
            // the first successful load below.
            _mfileInfo?.LibList?.Clear();
            foreach (string fileName in filesName)
            {
                LEDModuleObject ledModuleFile = null;
                if (JsonFileOperation.LoadConfigFile<LEDModuleObject>(GetFullFileName(fileName), ref ledModuleFile))
                {
                    // A load reported as successful that still yields no object counts as an
                    // unusable file. The file is deleted and left out of the index.
                    if (ledModuleFile == null)
                    {
                        File.Delete(GetFullFileName(fileName));
                        continue;
                    }
                    ModuleLibInfo libinfo = FileConvert.ModFileToModuleLibInfo(ledModuleFile);
                    if (_mfileInfo.LibList == null)
                    {
                        _mfileInfo.LibList = new List<ModuleLibInfo>();
                    }

                    _mfileInfo.LibList.Add(libinfo);
                }
                else
                {
                    // The first file that fails to load aborts the rebuild. LibList is then
                    // cleared and only partly refilled, and the XML file is not rewritten.
                    return false;
                }

            }
            // The index is saved only after every file has loaded.
            UpdateXML();
            return true;
        }

        /// <summary>
        /// 删除灯板文件
        /// </summary>
        /// <param name="filesName"></param>
        /// <returns></returns>
        public static bool DeleteLib(List<string> filesName)
        {
            bool flag = true;
            // Without an index list, nothing is deleted and the method returns false.
            if (_mfileInfo.LibList == null)
            {
                return false;
            }
            foreach (string file in filesName)
            {
                // The file is deleted before the index lookup, so a name missing from the index
                // still loses its file on disk.
                if (File.Exists(GetFullFileName(file)))
                {
                    File.Delete(GetFullFileName(file));
                }
                // The lookup matches names exactly, including letter case.
                ModuleLibInfo fileinfo = _mfileInfo.LibList.Find(c => c.ModuleName == file);
                if (fileinfo != null)
                {
                    _mfileInfo.LibList.Remove(fileinfo);
                }
                else
                {
                    // A name with no index entry marks the whole call as failed, but the remaining
                    // names are still processed.
                    flag = false;
                }
            }
            // The XML is rewritten only when every name was found. Otherwise the in-memory
            // removals stay unsaved until the next UpdateXML.
            if (flag)
            {
                UpdateXML();
            }
            return flag;
        }

        /// <summary>
        /// 导入灯板文件
        /// </summary>
        /// <param name="filePath">导入文件路径</param>
        /// <param name="libFiles"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static bool ImportLib(string filePath, out List<LEDModuleObject> libFiles, out string error)
        {
            libFiles = new List<LEDModuleObject>();
            error = string.Empty;
            // The temp folder is emptied first so files left from an earlier operation are not
            // treated as part of this archive.
            LibCommon.ClearTempFile();
            if (ZipOpreration.DecompressFile(filePath, LibCommon.TempFolder, null))
            {
                string[] tempFiles = Directory.GetFiles(LibCommon.TempFolder);
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }
                List<FileInformation> fileInformation = LibCommon.GetFileInfo(tempFiles);
                List<FileInformation> listInfoSame = new List<FileInformation>();
                ImportFileNames.Clear();
                // The first pass checks every module file for a name clash before anything is
                // added. One clash aborts the whole import with an error naming that file, and
                // nothing is copied.
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if (fileInformation[i].FileSuffix == _suffix)
                    {
                        // The clash test compares names exactly, so "p10" and "P10" are treated as
                        // different.
                        if (_mfileInfo.LibList.Find(c => c.ModuleName == fileInformation[i].FileName) != null)
                        {
                            listInfoSame.Add(fileInformation[i]);
                            ImportFileNames.Clear();
                            error = "已经存在重名的灯板文件:" + Path.GetFileNameWithoutExtension(fileInformation[i].FullPath);
                            return false;
                        }
                        else
                        {
                            ImportFileNames.Add(fileInformation[i].FileName);
                        }
                    }
                }
                // The second pass loads each module, adds its index entry, copies its file into
                // the library folder and returns the parsed object to the caller.
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if (listInfoSame.Contains(fileInformation[i]))
                    {
                        continue;
                    }
                    if (fileInformation[i].FileSuffix == _suffix)
                    {
                        LEDModuleObject led = new LEDModuleObject();
                        if (JsonFileOperation.LoadConfigFile<LEDModuleObject>(fileInformation[i].FullPath, ref led))
                        {
                            ModuleLibInfo libinfo = FileConvert.ModFileToModuleLibInfo(led);
                            _mfileInfo.LibList.Add(libinfo);
                            // File.Copy is called without the overwrite flag, so it throws if a
                            // file with the target name already exists in the library folder.
                            File.Copy(tempFiles[i], GetFullFileName(fileInformation[i].FileName));
                            libFiles.Add(led);
                        }
                        else
                        {
                            // A module that fails to parse ends the import with false. Entries and
                            // files added earlier in the loop remain, and the XML is not
                            // rewritten.
                            return false;
                        }
                    }
                }
                UpdateXML();
                return true;
            }
            else
            {
                // The archive could not be extracted, so no module was touched.
                error = "文件解压失败";
                return false;
            }
        }

        /// <summary>
        /// 导入灯板文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="libFiles"></param>
        /// <param name="numErr"></param>
        /// <param name="numSuccess"></param>
        /// <returns></returns>
        public static bool ImportLib(string filePath, out List<LEDModuleObject> libFiles, out int numErr, out int numSuccess)
        {
            // This overload only parses and counts modules for the caller. It writes no library
            // file and does not change the index beyond creating an empty list.
            libFiles = new List<LEDModuleObject>();
            LibCommon.ClearTempFile();
            numErr = 0;
            numSuccess = 0;

            List<FileInformation> fileInformation;

            // A file with the LCT module extension is deserialized directly by ImportModel. The
            // method returns true whatever the counts are.
            if (Path.GetExtension(filePath) == LibCommon.LCTModuleExtension)
            {
                fileInformation = LibCommon.GetFileInfo(new string[] { filePath });
                ImportModel(filePath, libFiles, ref numErr, ref numSuccess, fileInformation);
                return true;
            }

            // A single module file is copied into the temp folder, overwriting any copy there, so
            // the same loop handles it like the contents of an archive.
            if (Path.GetExtension(filePath) == _suffix)
            {
                File.Copy(filePath, LibCommon.TempFolder + Path.GetFileName(filePath), true);
            }
            else if (!ZipOpreration.DecompressFile(filePath, LibCommon.TempFolder, null))
            {
                // Any other extension is treated as an archive, and a failed extraction counts as
                // one error.
                numErr++;
                return false;
            }

            string[] tempFiles = Directory.GetFiles(LibCommon.TempFolder);
            if (_mfileInfo.LibList == null)
            {
                _mfileInfo.LibList = new List<ModuleLibInfo>();
            }

            fileInformation = LibCommon.GetFileInfo(tempFiles);
            for (int i = 0; i < fileInformation.Count; i++)
            {
                if (fileInformation[i].FileSuffix != _suffix)
                {
                    continue;
                }
                LEDModuleObject led = new LEDModuleObject();
                // A module that cannot be parsed counts as one error and stops the loop. Modules
                // already added stay in libFiles, and the method returns false.
                if (!JsonFileOperation.LoadConfigFile<LEDModuleObject>(fileInformation[i].FullPath, ref led))
                {
                    numErr++;
                    return false;
                }
                // Modules flagged for irregular calculation are rejected unless the current
                // configuration has IsIrRegularCabinet set. They count as errors, and the loop
                // continues.
                if (led.IregularCaculate && !ConstValue.Instance.IsIrRegularCabinet)
                {
                    numErr++;
                    continue;
                }

                libFiles.Add(led);
                numSuccess++;
            }
            return true;

        }

        #region ImportModel
        /// <summary>
        /// 导入文件，利用module编辑器有NumErr和NumSuccess数值运算，进行计算
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="libFiles"></param>
        /// <param name="numErr"></param>
        /// <param name="numSuccess"></param>
        /// <param name="fileInformation"></param>
        private static void ImportModel(string filePath, List<LEDModuleObject> libFiles, ref int numErr, ref int numSuccess, List<FileInformation> fileInformation)
        {
            // Only entries with the LCT module extension are handled. Each success adds one to
            // numSuccess and each rejection adds one to numErr.
            for (int i = 0; i < fileInformation.Count; i++)
            {
                if (fileInformation[i].FileSuffix != LibCommon.LCTModuleExtension)
                {
                    continue;
                }
                LEDModuleObject led = new LEDModuleObject();
                // The module is deserialized from filePath itself, not from the entry's own path.
                if (!ModuleXml.DeserializeXml(filePath, ref led))
                {
                    numErr++;
                    continue;
                }

                // A module whose driver chip type is not supported by the current setup is counted
                // as an error and skipped.
                if (!ModuleHelper.IsSupportCurrentChip(led.DriverChipType, led.DriverTypePro))
                {
                    numErr++;
                    continue;
                }

                // The converted module replaces the parsed one, so the caller receives the
                // converted form.
                led = ModuleUtil.ConvertRegularModuleToIrRegularModule(led);

                // The name will later become a library file name, so it must not contain
                // characters that Path.GetInvalidFileNameChars rejects. An error box is shown and
                // the module is counted as failed.
                if (led.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    NovaMessageBox.Show(string.Format(LangStrResource.ModeBase.GetResource("Module_NameInValid_Str", "文件中的灯板名称:{0}中含有非法字符，请修改之后重新导入！"), led.Name),
                        NovaMessageBoxImage.Error);
                    numErr++;
                    continue;
                }
                
                numSuccess++;
                libFiles.Add(led);
                continue; 
            }
        }
        #endregion

        /// <summary>
        ///  导入 软件默认文件夹是 temp 支持批量导入,导入灯板文件，重复文件信息解析到 libSameFiles 中
        /// </summary>
        /// <param name="filePath">导入文件路径</param>
        /// <param name="libSameFiles">重复文件信息</param>
        /// <param name="folderID">文件夹ID也就是名称 默认根目录</param>
        /// <returns>成功导入文件数量</returns>
        public static int ImportLib(string filePath, out List<LEDModuleObject> libSameFiles, out int numError, string folderID = null)
        {
            // Unlike the parse-only overload, this one saves new modules directly and returns how
            // many were saved. Modules whose names already exist, ignoring case, are returned in
            // libSameFiles for the caller to handle.
            libSameFiles = new List<LEDModuleObject>();
            numError = 0;
            int rst = 0;
            LibCommon.ClearTempFile();
            #region
            if (Path.GetExtension(filePath) == LibCommon.LCTModuleExtension)
            {
                List<FileInformation> fileInformation = LibCommon.GetFileInfo(new string[] { filePath });
                List<FileInformation> listInfoSame = new List<FileInformation>();
                ImportFileNames.Clear();
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if (fileInformation[i].FileSuffix == LibCommon.LCTModuleExtension)
                    {
                        LEDModuleObject libFile = new LEDModuleObject();
                        // Reads the module from the given path. A parse failure counts as an error
                        // and moves on.
                        if (!ModuleXml.DeserializeXml(filePath, ref libFile))
                        {
                            numError++;
                            continue;
                        }

                        if (!ModuleHelper.IsSupportCurrentChip(libFile.DriverChipType, libFile.DriverTypePro))
                        {
                            numError++;
                            continue;
                        }

                        libFile = ModuleUtil.ConvertRegularModuleToIrRegularModule(libFile);

                        // Uses a case-insensitive name match. A null LibList yields null here, so
                        // every module is treated as new.
                        ModuleLibInfo moduleLibInfo = _mfileInfo.LibList?.Find(c => c.ModuleName.ToUpper() == libFile.Name.ToUpper());
                        if (moduleLibInfo != null)
                        {
                            // Duplicates are not saved, but their names still go into listname.
                            libSameFiles.Add(libFile);
                            listname.Add(libFile.Name);
                        }
                        else
                        {
                            // An invalid name shows an error and ends the whole import, returning
                            // the count saved so far.
                            if (libFile.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                            {
                                NovaMessageBox.Show(string.Format(LangStrResource.ModeBase.GetResource("Module_NameInValid_Str", "文件中的灯板名称:{0}中含有非法字符，请修改之后重新导入！"), libFile.Name),
                                    NovaMessageBoxImage.Error);
                                numError++;
                                return rst;
                            }

                            // SaveLib runs in save-as mode, so it fails, and counts as an error,
                            // if a file with that name already exists on disk even without an
                            // index entry.
                            bool result = SaveLib(libFile);
                            if (result)
                            {
                                ImportFileNamesAdd.Add(libFile);
                                rst++;
                                listname.Add(libFile.Name);
                            }
                            else
                            {
                                numError++;
                                listname.Add(libFile.Name);
                            }
                        }
                    }
                }
            }
            else
            {
                if (!ZipOpreration.DecompressFile(filePath, LibCommon.TempFolder, null))
                {
                    // A failed extraction counts one error and returns 0, after forcing a garbage
                    // collection as the normal exit also does.
                    numError++;
                    GC.Collect();
                    return rst;
                }
                string[] tempFiles = Directory.GetFiles(LibCommon.TempFolder);
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }
                List<FileInformation> fileInformation = LibCommon.GetFileInfo(tempFiles);
                List<FileInformation> listInfoSame = new List<FileInformation>();
                ImportFileNames.Clear();
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if (fileInformation[i].FileSuffix == _suffix)
                    {
                        LEDModuleObject led = null;
                        // In the archive branch, entries that cannot be parsed are skipped
                        // silently and not counted as errors.
                        if (!JsonFileOperation.LoadConfigFile<LEDModuleObject>(fileInformation[i].FullPath, ref led))
                        {
                            continue;
                        }
                        // Duplicates here are judged by the file name inside the archive, ignoring
                        // case. The LCT branch judges by the module's Name instead.
                        if (_mfileInfo.LibList.Find(c => c.ModuleName.ToUpper() == fileInformation[i].FileName.ToUpper()) != null)
                        {
                            //加入文件信息
                            libSameFiles.Add(led);
                        }
                        else
                        {
                            // Only new modules get the target folder ID before saving. Duplicates
                            // keep the value they were loaded with.
                            led.FolderID = folderID;
                            bool result =  SaveLib(led);
                            if (result)
                            {
                                ImportFileNamesAdd.Add(led);
                                rst++;
                                // listname records the upper-cased file name in this branch,
                                // whereas the LCT branch records the module Name unchanged.
                                listname.Add(fileInformation[i].FileName.ToUpper());
                            }
                            else
                            {
                                numError++;
                                listname.Add(fileInformation[i].FileName.ToUpper());
                            }
                           
                        }
                    }
                }
            }
            #endregion
            GC.Collect();
            return rst;
        }

        /// <summary>
        /// 添加灯板文件判断重复
        /// </summary>
        /// <param name="libFile"></param>
        /// <returns></returns>
        public static bool IsRepeate(LEDModuleObject libFile)
        {
            if (libFile == null)
            {
                return false;
            }
            LibCommon.ClearTempFile();
            if (_mfileInfo.LibList == null)
            {
                _mfileInfo.LibList = new List<ModuleLibInfo>();
            }

            // The comparison ignores case, so "p10" counts as a repeat of "P10".
            ModuleLibInfo moduleLibInfo = _mfileInfo.LibList.Find(c => c.ModuleName.ToUpper() == libFile.Name.ToUpper());
            if (moduleLibInfo != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 可以导入单个文件，或者多个文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="buffer"></param>
        /// <param name="libSameFiles"></param>
        /// <param name="numError"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        public static int ImportLib(string filePath, byte[] buffer, out List<LEDModuleObject> libSameFiles, out int numError, string folderID = null)
        {
            // Works like the path-based overload, but module content comes from buffer. filePath
            // supplies the extension that picks the branch and, for archives, is passed along with
            // the bytes for extraction.
            libSameFiles = new List<LEDModuleObject>();
            numError = 0;
            int rst = 0;
            LibCommon.ClearTempFile();
            #region
            if (Path.GetExtension(filePath) == LibCommon.LCTModuleExtension)
            {
                List<FileInformation> fileInformation = LibCommon.GetFileInfo(new string[] { filePath });
                ImportFileNames.Clear();
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    // Unlike the path-based overload, an entry with another suffix is counted as
                    // an error here.
                    if (fileInformation[i].FileSuffix != LibCommon.LCTModuleExtension)
                    {
                        numError++;
                        continue;
                    }

                    LEDModuleObject libFile = new LEDModuleObject();
                    // Deserializes from the in-memory bytes, not from a file on disk.
                    if (!ModuleXml.DeserializeXml(buffer, ref libFile))
                    {
                        numError++;
                        continue;
                    }

                    if (!ModuleHelper.IsSupportCurrentChip(libFile.DriverChipType, libFile.DriverTypePro))
                    {
                        numError++;
                        continue;
                    }

                    libFile = ModuleUtil.ConvertRegularModuleToIrRegularModule(libFile);

                    ModuleLibInfo moduleLibInfo = _mfileInfo.LibList?.Find(c => c.ModuleName.ToUpper() == libFile.Name.ToUpper());
                    if (moduleLibInfo != null)
                    {
                        libSameFiles.Add(libFile);
                        listname.Add(libFile.Name);
                    }
                    else
                    {
                        // An invalid module name stops the whole import and returns the number
                        // saved so far.
                        if (libFile.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                        {
                            NovaMessageBox.Show(string.Format(LangStrResource.ModeBase.GetResource("Module_NameInValid_Str", "文件中的灯板名称:{0}中含有非法字符，请修改之后重新导入！"), libFile.Name),
                                NovaMessageBoxImage.Error);
                            numError++;
                            return rst;
                        }

                        bool result = SaveLib(libFile);
                        if (result)
                        {
                            ImportFileNamesAdd.Add(libFile);
                            rst++;
                            listname.Add(libFile.Name);
                        }
                        else
                        {
                            numError++;
                            listname.Add(libFile.Name);
                        }
                    }
                }//foreach end
            }
            else
            {
                //解压缩失败 或者文件类型不是.module
                if (!ZipOpreration.DecompressFileBytes(buffer, filePath, LibCommon.TempFolder, null))
                {
                    // Extraction failure counts one error. This overload does not force a garbage
                    // collection.
                    numError++;
                    return rst;
                }
                string[] tempFiles = Directory.GetFiles(LibCommon.TempFolder);
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }
                List<FileInformation> fileInformation = LibCommon.GetFileInfo(tempFiles);
                ImportFileNames.Clear();
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if (fileInformation[i].FileSuffix == _suffix)
                    {
                        LEDModuleObject led = null;
                        if (!JsonFileOperation.LoadConfigFile<LEDModuleObject>(fileInformation[i].FullPath, ref led))
                        {
                            // Entries that cannot be parsed are skipped without being counted.
                            continue;
                        }
                        //名称完全一样的不导入，重复名单列表名单记录
                        if (_mfileInfo.LibList.Find(c => c.ModuleName.ToUpper() == fileInformation[i].FileName.ToUpper()) != null)
                        {
                            //加入文件信息
                            libSameFiles.Add(led);
                        }
                        else
                        {
                            // The target folder ID is set only on new modules before they are
                            // saved.
                            led.FolderID = folderID;
                            bool result = SaveLib(led);
                            if (result)
                            {
                                ImportFileNamesAdd.Add(led);
                                rst++;
                                listname.Add(fileInformation[i].FileName.ToUpper());
                            }
                            else
                            {
                                numError++;
                                listname.Add(fileInformation[i].FileName.ToUpper());
                            }
                        }
                    }
                }
            }
            #endregion 
            return rst;
        }


        /// <summary>
        /// 导出灯板文件
        /// </summary>
        /// <param name="fileNames"></param>
        /// <param name="outFilePath"></param>
        /// <returns></returns>
        public static bool ExportLib(List<string> fileNames, string outFilePath)
        {
            // Each requested module is copied into the emptied temp folder, and the whole temp
            // folder is then compressed into outFilePath.
            LibCommon.ClearTempFile();
            foreach (var item in fileNames)
            {
                if (File.Exists(GetFullFileName(item)))
                {
                    File.Copy(GetFullFileName(item), LibCommon.TempFolder + item + _suffix, true);
                }
                else
                {
                    // The first missing module aborts the export with false. Files already copied
                    // stay in the temp folder until the next clear.
                    return false;
                }
            }
            string[] tempFiles = Directory.GetFiles(LibCommon.TempFolder);
            // An empty name list leaves the temp folder empty, so the export returns false without
            // creating an archive.
            if (tempFiles != null && tempFiles.Length != 0)
            {
                ZipOpreration.CompressFile(tempFiles, LibCommon.TempFolder, outFilePath, 0);
                LibCommon.ClearTempFile();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 保存灯板文件
        /// </summary>
        /// <param name="info"></param>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public static bool SaveLib<T, B>(T info, B fileInfo)
        {
            // The generic parameters are checked at run time; only a ModuleLibInfo paired with an
            // LEDModuleObject gets past this test.
            if (!(info is ModuleLibInfo) || !(fileInfo is LEDModuleObject))
            {
                return false;
            }
            ModuleLibInfo libInfo = info as ModuleLibInfo;
            if (info == null || !IsValidModuleName(libInfo.ModuleName))
            {
                return false;
            }
            // This overload never overwrites: an existing file with the module name makes it
            // return false.
            if (File.Exists(GetFullFileName(libInfo.ModuleName)))
            {
                return false;
            }
            if (JsonFileOperation.SaveConfigFile<B>(GetFullFileName(libInfo.ModuleName), fileInfo))
            {
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }
                // A new ModuleLibInfo receives the values through CopyTo and is stored, so the
                // index does not hold the caller's instance.
                ModuleLibInfo libinfo = new ModuleLibInfo();
                libInfo.CopyTo(libinfo);
                _mfileInfo.LibList.Add(libinfo);
                UpdateXML();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 保存灯板文件并返回失败项
        /// </summary>
        /// <param name="listfileInfo"></param>
        /// <param name="OverWriteOrSaveAs"></param>
        /// <returns></returns>
        public static List<string> SaveLibAndReturnFailed(List<LEDModuleObject> listfileInfo, bool OverWriteOrSaveAs)
        {
            List<string> retList = new List<string>();
            foreach (LEDModuleObject tmpItem in listfileInfo)
            {
                // In save-as mode a numeric suffix is always added, even when the base name is
                // free. "P10" becomes "P10_1", or "P10_2" if "P10_1" exists.
                if (OverWriteOrSaveAs == false) //另存为, 
                {
                    int i = 1;
                    while (true)
                    {
                        string tmp = string.Format("{0}_{1}", tmpItem.Name, i);
                        string strModHardFile = GetFullFileName(tmp);
                        if (!File.Exists(strModHardFile))
                        {
                            // The caller's object is renamed in place, so the name in the saved
                            // JSON and the name returned on failure both carry the suffix.
                            tmpItem.Name = tmp;
                            break;
                        }

                        i++;
                    }
                }
                // The overwrite flag is passed on. In overwrite mode SaveLib replaces an existing
                // file instead of failing.
                bool result = SaveLib(tmpItem, OverWriteOrSaveAs);
                if (!result)
                {
                    // Only failed names are returned. An empty list means every module was saved.
                    retList.Add(tmpItem.Name);
                }
                else
                {
                    if (OverWriteOrSaveAs)
                    {
                        ImportFileNamesEdit.Add(tmpItem);
                    }
                    else
                    {
                        ImportFileNamesAdd.Add(tmpItem);
                    }

                    // Every saved name goes into listname, in both modes.
                    listname.Add(tmpItem.Name);
                }
            }
            return retList;
        }

        /// <summary>
        ///  保存灯板文件 
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="OverWriteOrSaveAs">true 覆盖模式 ，false 另存为模式</param>
        /// <returns></returns>
        public static bool SaveLib(LEDModuleObject fileInfo, bool OverWriteOrSaveAs = false)
        {
            // The index entry is derived from the module. Its name must be usable as a file name,
            // because it becomes the library file name.
            ModuleLibInfo libInfo = FileConvert.ModFileToModuleLibInfo(fileInfo);
            if (libInfo == null || !IsValidModuleName(libInfo.ModuleName))
            {
                return false;
            }
            // Save-as mode refuses to replace an existing file. Overwrite mode skips this check.
            if (OverWriteOrSaveAs == false)
            {
                if (File.Exists(GetFullFileName(libInfo.ModuleName)))
                {
                    return false;
                }
            }

            if (JsonFileOperation.SaveConfigFile<LEDModuleObject>(GetFullFileName(libInfo.ModuleName), fileInfo))
            {
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }
                if (OverWriteOrSaveAs)  //覆盖模式
                {
                    // Overwrite mode replaces the first entry whose name matches, ignoring case.
                    // If no entry matches, the file is still written but the index gains no entry.
                    for (int i = 0; i < _mfileInfo.LibList.Count; i++)
                    {
                        var listInfo = _mfileInfo.LibList[i];
                        if (listInfo.ModuleName.ToUpper() == fileInfo.Name.ToUpper())
                        {
                            // The converted object is stored directly here, whereas the save-as
                            // branch stores a copy.
                            _mfileInfo.LibList[i] = libInfo;
                            break;
                        }
                    }
                }
                else
                {
                    ModuleLibInfo libinfo = new ModuleLibInfo();
                    libInfo.CopyTo(libinfo);
                    _mfileInfo.LibList.Add(libinfo);
                }

                // The XML is rewritten after every successful save, in either mode.
                UpdateXML();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 保存灯板文件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="OverWriteOrSaveAs"></param>
        /// <returns></returns>
        public static bool SynLib(LEDModuleObject fileInfo, bool OverWriteOrSaveAs = false)
        {
            // Differs from SaveLib in save-as mode: a name clash is resolved by renaming instead
            // of failing.
            var libInfo = FileConvert.ModFileToModuleLibInfo(fileInfo);
            if (libInfo == null || !IsValidModuleName(libInfo.ModuleName))
            {
                return false;
            }
            //另存时处理同名情况
            if (OverWriteOrSaveAs == false)
            {
                // A suffix is added only when the base name already exists. If "P10" exists and
                // "P10_1" is free, both libInfo.ModuleName and fileInfo.Name become "P10_1", so
                // the JSON content and the index entry agree.
                if (File.Exists(GetFullFileName(libInfo.ModuleName)))
                {
                    int i = 1;
                    while (true)
                    {
                        string tmp = string.Format("{0}_{1}", libInfo.ModuleName, i);
                        string strModHardFile = GetFullFileName(tmp);
                        if (!File.Exists(strModHardFile))
                        {
                            libInfo.ModuleName = fileInfo.Name = tmp;
                            break;
                        }

                        i++;
                    }
                }
            }
            if (JsonFileOperation.SaveConfigFile<LEDModuleObject>(GetFullFileName(libInfo.ModuleName), fileInfo))
            {
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }

                // Overwrite mode replaces the matching entry, ignoring case, in the same way as
                // SaveLib.
                if (OverWriteOrSaveAs) //覆盖模式
                {
                    for (int i = 0; i < _mfileInfo.LibList.Count; i++)
                    {
                        var listTmp = _mfileInfo.LibList[i];
                        if (listTmp.ModuleName.ToUpper() == fileInfo.Name.ToUpper())
                        {
                            _mfileInfo.LibList[i] = libInfo;
                            break;
                        }
                    }
                }
                else
                {
                    ModuleLibInfo libinfo = new ModuleLibInfo();
                    libInfo.CopyTo(libinfo);
                    _mfileInfo.LibList.Add(libinfo);
                }
                UpdateXML();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 保存灯板文件
        /// </summary>
        /// <param name="fileSrcPath"></param>
        /// <param name="OverWriteOrSaveAs"></param>
        /// <returns></returns>
        public static bool SaveLib(string fileSrcPath, bool OverWriteOrSaveAs = false)
        {
            // Loads a module JSON from any path and saves it into the library under its own Name.
            // A load failure returns false without saving.
            LEDModuleObject led = null;
            bool flag = JsonFileOperation.LoadConfigFile<LEDModuleObject>(fileSrcPath, ref led);
            if (flag)
            {
                return SaveLib(led, OverWriteOrSaveAs);
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 编辑灯板文件
        /// </summary>
        /// <param name="info"></param>
        /// <param name="fileName"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool EditLib<T, B>(T info, string fileName, B file)
        {
            // fileName is the module's current name and libInfo.ModuleName is the name to save
            // under. When they differ, the module is renamed.
            if (!(info is ModuleLibInfo))
            {
                return false;
            }
            ModuleLibInfo libInfo = info as ModuleLibInfo;
            if (info == null || !IsValidModuleName(libInfo.ModuleName))
            {
                return false;
            }
            string strNewModHardPathName = GetFullFileName(libInfo.ModuleName);
            // Same name: the file must already exist. Its contents are overwritten, and the values
            // are copied into the existing index entry found by exact name.
            if (fileName == libInfo.ModuleName)
            {
                if (!File.Exists(strNewModHardPathName))
                {
                    return false;
                }
                if (JsonFileOperation.SaveConfigFile<B>(strNewModHardPathName, file))
                {
                    libInfo.CopyTo(_mfileInfo.LibList.Find(c => c.ModuleName == libInfo.ModuleName));
                    UpdateXML();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Rename: the new file is written first, and the old one is removed only after
                // that write succeeds.
                if (JsonFileOperation.SaveConfigFile<B>(strNewModHardPathName, file))
                {
                    // For a rename that changes only letter case, such as "p10" to "P10", the old
                    // and new paths name the same file on a case-insensitive file system. Deleting
                    // it would remove the data just written, so the file is moved instead.
                    if (fileName.ToUpper() == Path.GetFileNameWithoutExtension(strNewModHardPathName).ToUpper())
                    {
                        File.Move(GetFullFileName(fileName), strNewModHardPathName);
                    }
                    else
                    {
                        File.Delete(GetFullFileName(fileName));
                    }
                    // The entry is found by the old name and receives the new values, including
                    // the new ModuleName.
                    libInfo.CopyTo(_mfileInfo.LibList.Find(c => c.ModuleName == fileName));
                    UpdateXML();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 判断是否重名
        /// </summary>
        /// <param name="info"></param>
        /// <param name="strError"></param>
        /// <param name="removeFile"></param>
        /// <returns></returns>
        public static bool ExistSameNameCheck(ModuleLibInfo info, out string strError, string removeFile = null)
        {
            // A null info gives a null name, which the string overload reports as empty.
            return ExistSameNameCheck(info?.ModuleName, out strError, removeFile);
        }

        /// <summary>
        /// 判断是否重名
        /// </summary>
        /// <param name="ModuleName"></param>
        /// <param name="strError"></param>
        /// <param name="removeFile"></param>
        /// <returns></returns>
        public static bool ExistSameNameCheck(string ModuleName, out string strError, string removeFile = null)
        {
            //是否为空
            strError = string.Empty;
            // The method returns true for "name not usable", covering empty or whitespace names,
            // forbidden characters and existing names, with strError explaining why.
            if (string.IsNullOrWhiteSpace(ModuleName))
            {
                strError = LangStrResource.ModeBase.GetLangStrEx("灯板名为空,请填写灯板名称", "Module_setModuleName_Str");
                return true;
            }
            //是否包含特殊字符
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"^[^\\/:*\?""<>|]+$");
            // The pattern requires at least one character and none of \ / : * ? " < > |. For
            // example "A/B" fails and "A_B" passes.
            System.Text.RegularExpressions.Match match = re.Match(ModuleName);
            if (!match.Success)
            {
                strError = LangStrResource.ModeBase.GetLangStrEx("灯板名请勿包含字符：", "Module_moduleNameNotInclude_Str") + @"\/:*\?""<>|";
                return true;
            }

            // Names are compared exactly, with case. removeFile lets an edit keep its own name:
            // checking "P10" with removeFile "P10" returns false.
            ModuleLibInfo libInfo = _mfileInfo?.LibList?.Find(c => c.ModuleName == ModuleName);
            if (libInfo != null && libInfo.ModuleName != removeFile)
            {
                strError = LangStrResource.ModeBase.GetLangStrEx("灯板名已存在！", "Module_moduleNameExist_Str");
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取文件模组信息
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="libFile"></param>
        /// <returns></returns>
        public static bool GetLEDModuleInfo(string fileName, ref LEDModuleObject libFile)
        {
            // Reads the library JSON for the given module name. Any exception becomes false
            // instead of propagating.
            try
            {
                if (JsonFileOperation.LoadConfigFile<LEDModuleObject>(GetFullFileName(fileName), ref libFile))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 导入灯板文件并返回 灯板信息
        /// </summary>
        /// <param name="numErr"></param>
        /// <param name="numSuccess"></param>
        /// <returns></returns>
        public static List<LEDModuleObject> ImportModules(out int numErr, out int numSuccess)
        {
            numErr = 0;
            numSuccess = 0;
            List<LEDModuleObject> rst = null;
            try
            {
                #region
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // The filter offers the three module extensions together and then one at a time.
                openFileDialog.Filter = LangStrResource.ModeBase.GetResource("Module_moduleFile_Str", "灯板文件") + "(*.modules/*.module2/*.module)|*.modules;*.module2;*.module|(*.modules)|*.modules|(*.module2)|*.module2|(*.module)|*.module";
                openFileDialog.Multiselect = true;
                // If the dialog is cancelled, rst stays null, so callers get null rather than an
                // empty list.
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Both result lists are cleared once per confirmed dialog, before any file is
                    // processed.
                    ImportFileNamesAdd.Clear();
                    ImportFileNamesEdit.Clear();
                    List<LEDModuleObject> listAll = new List<LEDModuleObject>();
                    foreach (string fileSrcPath in openFileDialog.FileNames)
                    {
                        // Uses the parse-only overload, so files are counted and returned here but
                        // not saved into the library.
                        ModuleLibProvider.ImportLib(fileSrcPath, out List<LEDModuleObject> list, out int fileErr, out int fileSuccess);
                        numErr += fileErr;
                        numSuccess += fileSuccess;
                        listAll.AddRange(list);
                    }
                    rst = listAll;
                }

                #endregion
                return rst;
            }
            catch
            {
                // Any exception shows a failure message and guarantees at least one counted error.
                // rst is null if the exception came before it was assigned.
                NovaMessageBox.Show(LangStrResource.ModeBase.GetResource("Module_importFail_Str", "导入失败"),NovaMessageBoxImage.Error);
                if (numErr == 0)
                {
                    numErr = 1;
                }

                return rst;
            }
        }



        /// <summary>
        /// 更新配置
        /// </summary>
        private static void UpdateXML()
        {
            // Serializes the entire in-memory index over the configured XML path. Methods that
            // change LibList call this afterwards to keep the file in step.
            XmlOperation.SaveConfigFile<ModuleLibInfos>(_xmlConfigPath, _mfileInfo);
        }

        /// <summary>
        /// 获取文件名称
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetFullFileName(string name)
        {
            // The result is folder + name + suffix with no separator added, e.g. "Lib\" + "P10" +
            // suffix. Before InitFilePath runs, the null _suffix adds nothing.
            return _folderPath + name + _suffix;
        }

        /// <summary>
        /// 灯板名称是否可作为文件名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static bool IsValidModuleName(string name)
        {
            // Rejects null, empty and names containing characters from
            // Path.GetInvalidFileNameChars. A whitespace-only name passes here, although
            // ExistSameNameCheck rejects it.
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
