/*
 * Keeps an in-memory index of cabinet configuration files in step with the files on disk and with
 * two XML index files. The files live in two folders: a default folder keyed by cabinet name and a
 * folder keyed by FileID. LoadFileConfig sets the paths, rebuilds the old name-keyed index first,
 * then rebuilds the ID-keyed index and merges the old entries into the shared _cFileInfo list.
 * Every later save, edit, delete and lookup reads and rewrites that list. Import paths unpack
 * packages, read each inner cabinet archive's manifest and config, store new cabinets through
 * SaveLib and hand name clashes back to the caller. Export paths copy library files into a temp
 * folder and pack them into one output file.
 */
using Common.Params;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.Helper;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.ScanBoard.Scanboard02;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.SampleFrameWork.Log;
using Nova.SampleFrameWork.Utilities;
using PDLayer.LibManage.Models;
using PDLayer.License;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace PDLayer.LibManage.Provider
{
    //属性
    public partial class CabinetLibProvider
    {
        /// <summary>
        /// 配置文件路径
        /// </summary>
        private static string _xmlConfigPath { get; set; } = LibCommon.DefaultCabinetLibpath + LibCommon.DefaultCabinetLibFile;

        /// <summary>
        /// 配置文件路径
        /// </summary>
        private static string _xmlConfigByIdPath { get; set; } = LibCommon.CabinetLibByIdPath + LibCommon.DefaultCabinetLibFile;

        /// <summary>
        /// 配置文件名
        /// </summary>
        private static string _xmlName { get; set; } = LibCommon.DefaultCabinetLibFile;
        /// <summary>
        /// 配置文件后缀
        /// </summary>
        private static string _xmlSuffix { get; set; } = LibCommon.XMLExtension;

        /// <summary>
        /// 需要图像质量信息的卡
        /// </summary>
        private static List<string> _cardsWhichNeedImagequality = new List<string>()
        {
            "A8s", "A8sPro", "A8s Pro", "A10sPro", "A10s Pro", "A10sPlus", "A10s Plus"
        };

        /// <summary>
        /// 5G卡
        /// </summary>
        private static List<string> _5Gcards = new List<string>()
        {
            "XA10-N","XA10_N","XA10", "ROE-N1","ROE_N1",  "X900-1", "X900_1", "RX300", 
            "CA50E",        "CA50C",        "XA50", "XA50Pro", "XA50 Pro",        
            "MA50","MA50-HX","MA50_HX","MA50-H","MA50_H","MA50-X","MA50_X","LSA5GE","LSA5G",
            "BOE-N50","BOE_N50","BOE-N50-HF","BOE_N50_HF","YSXA50","RV10SPro","RV10S Pro"
        };
        /// <summary>
        /// 箱体统型库对象
        /// </summary>
        private static CabinetLibInfos _cFileInfo = new CabinetLibInfos();

        /// <summary>
        /// 旧箱体库对象
        /// </summary>
        private static CabinetLibInfos _oldFiles = new CabinetLibInfos();

        /// <summary>
        /// 已导入的箱体文件ID
        /// </summary>
        public static List<string> listname = new List<string>();

        /// <summary>
        /// 箱体库对象
        /// </summary>
        public static CabinetLibInfos CFileInfo
        {
            // Returns the shared index that GetCabinetFiles rebuilds and that SaveLib, EditLib,
            // Update and DeleteLib change in place; the setter swaps the whole object, so a
            // reference taken earlier keeps pointing at the previous list.
            get { return _cFileInfo; }
            set => _cFileInfo = value;
        }

        /// <summary>
        /// 箱体库后缀
        /// </summary>
        private static string _suffix { get; set; }
        

    }

    // 公有函数
    public partial class CabinetLibProvider
    {
        #region 加载配置文件
        /// <summary>
        /// 加载配置文件
        /// </summary>
        public static bool LoadFileConfig()
        {
            // Startup order matters: InitFilePath must set the paths before GetCabinetFiles scans
            // the folders, and the two XML saves run only after the index is rebuilt, so they
            // persist the merged result. Start and elapsed-millisecond log entries bracket the
            // work; a false from GetCabinetFiles returns before the end entry is written.
            Common.Log.LogHelper.WriteLog("箱体库加载耗时.Star", "", Common.Log.ErrLevel.Info);
            System.Diagnostics.Stopwatch stopwatch1 = System.Diagnostics.Stopwatch.StartNew();

            //1.初始化文件路径
            InitFilePath();

            //2.获取配置文件的箱体信息
            bool rc = true; ;
            rc = GetCabinetFiles();
            if (!rc)
            {
                return rc;
            }

            //3.更新配置文件
            UpdateXMLFile();
            // Called without a name, so no files are deleted; it only rewrites the old XML from
            // _oldFiles, which drops entries that UpdateOld discarded during reconciliation.
            UpdateOldXMLFile();
            Common.Log.LogHelper.WriteLog("箱体库加载耗时.End", stopwatch1.ElapsedMilliseconds.ToString(), Common.Log.ErrLevel.Info);
            return true;
        }
        #endregion

        #region 获取箱体对象(load/update)
        /// <summary>
        /// 获取配置文件箱体(从文件中读取并更新)
        /// </summary>
        /// <returns></returns>
        public static bool GetCabinetFiles()
        {
            //1.老箱体库
            List<string> filesName = new List<string>();
            // The old library must be loaded first: UpdateWithFileId reads _oldFiles.LibList.Count
            // to decide whether the ID index still matches its folder, and the merge below appends
            // the _oldFiles entries.
            CabinetLibInfos cabinetLibInfos = new CabinetLibInfos();
            // UpdateOld runs only when the old XML load reported success or no XML file was
            // present; otherwise the unreconciled result of the scan is still stored in _oldFiles
            // below.
            if (GetCabinetFilesOld(filesName, ref cabinetLibInfos))
            {
                UpdateOld(filesName, ref cabinetLibInfos);
            }
            // The fallback keeps LibList non-null, because the RemoveAll and AddRange below read
            // _oldFiles.LibList directly.
            _oldFiles = cabinetLibInfos ?? new CabinetLibInfos { LibList = new List<CabinetLibInfo>() };

            //2.新箱体库
            filesName = new List<string>();
            cabinetLibInfos = new CabinetLibInfos();
            GetCabinetFilesNew(filesName, ref cabinetLibInfos);
            // Reconciles the ID index read from XML with the cabinet files actually found in the
            // ID folder, which may delete unreadable files there.
            UpdateWithFileId(filesName, ref cabinetLibInfos);
            //2.2导入老箱体库数据(配置文件中已记录的老箱体先去掉)
            cabinetLibInfos.LibList.RemoveAll(r => _oldFiles.LibList.Exists(e => e.FileID == r.FileID && e.CabinetName == r.CabinetName));
            cabinetLibInfos.LibList.AddRange(_oldFiles.LibList);
            _cFileInfo = cabinetLibInfos;
            return true;
        }

        /// <summary>
        /// 获取配置文件箱体
        /// </summary>
        /// <returns></returns>
        private static bool GetCabinetFilesNew(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            // Scans only the top level of the ID folder. The index XML is recognised by its exact
            // full path, other files with the cabinet extension are collected for reconciliation,
            // and anything else is ignored. rc reflects only the XML load and stays true when no
            // XML exists.
            bool rc = true;
            string[] allFiles = System.IO.Directory.GetFiles(LibCommon.CabinetLibByIdPath, "*", SearchOption.TopDirectoryOnly);
            foreach (var file in allFiles)
            {
                string suffix = System.IO.Path.GetExtension(file);
                //配置文件
                if (suffix == _xmlSuffix && _xmlConfigByIdPath == file)
                {
                    rc = XmlOperation.LoadConfigFile<CabinetLibInfos>(_xmlConfigByIdPath, ref cabinetLibInfos);
                }
                //箱体文件 
                else if (suffix == LibCommon.CabinetExtension)
                {
                    filesName.Add(file);
                }
            }

            // A missing index, or one with a null or empty list, is replaced by a fresh object
            // with an empty list, so the caller always gets a usable LibList from here.
            if (cabinetLibInfos == null || cabinetLibInfos.LibList?.Any() != true)
            {
                cabinetLibInfos = new CabinetLibInfos { LibList = new List<CabinetLibInfo>() };
            }
            // Stamps a fixed library version string on every load, overriding whatever the XML
            // held.
            cabinetLibInfos.LibVision = "1.1.3.0";
            return rc;
        }

        /// <summary>
        /// Brings the ID-keyed index in line with the cabinet files in filesName. Files that
        /// deserialize to null, lack CabinetConfigGuid bytes or cannot be converted are deleted.
        /// _oldFiles must already be loaded, because the ID XML also stores the merged old entries.
        /// </summary>
        public static bool UpdateWithFileId(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            if (cabinetLibInfos.LibList == null || !cabinetLibInfos.LibList.Any())
            {
                cabinetLibInfos.LibList = new List<CabinetLibInfo>();
            }

            var tmpFiles = new List<string>();
            // The XML also holds the old entries, so the expected number of ID files is
            // LibList.Count minus the old count. Example: 5 files on disk, 7 XML entries and 2 old
            // entries give 5 == 5 and take the incremental path. With 6 files the list is cleared
            // instead and all 6 files are re-read.
            if (filesName.Count != cabinetLibInfos.LibList.Count - _oldFiles.LibList.Count)
            {
                //使得忠实记录库文件
                tmpFiles.AddRange(filesName);
                cabinetLibInfos.LibList.Clear();
            }
            else
            {
                //1.取出没生成配置文件的ncf箱体(根据ncf名来确认)ReceiveCardType为空
                var oldFiles = cabinetLibInfos.LibList;
                // Incremental path: entries that have a FileID but no ReceiveCardType are re-read
                // from <FileID><extension>. Files whose base name matches no recorded FileID are
                // added to the same work list, and paths already in it are not added twice.
                var noConfigFiles =
                    oldFiles.Where(w => !string.IsNullOrEmpty(w.FileID) && string.IsNullOrEmpty(w.ReceiveCardType))
                        //根据配置文件名+扩展名获取箱体库文件
                        .Select(s => System.IO.Path.Combine(LibCommon.CabinetLibByIdPath, s.FileID + LibCommon.CabinetExtension)).ToList();

                //3.去除xml已经记录的箱体(遍历xml匹配文件名)
                tmpFiles = filesName.Where(w => !oldFiles.Exists(e => System.IO.Path.GetFileNameWithoutExtension(w) == e.FileID)).ToList();

                //4.重新添加上noConfigFiles的值
                tmpFiles.AddRange(noConfigFiles.Where(w => !tmpFiles.Exists(e => e == w)));
            }
            // tmpFiles is never null here, so this returns early exactly when there is nothing to
            // read, leaving LibList as prepared above (possibly cleared).
            if (!tmpFiles?.Any() == true)
            {
                return true;
            }

            foreach (string file in tmpFiles)
            {
                ReceiverCard receivercard = null;
                // A false load result skips the file and leaves it on disk, while a successful
                // load that yields null deletes it.
                if (!JsonFileOperation.LoadConfigFile<ReceiverCard>(file, ref receivercard))// 如果文件格式错误，不抛出异常
                {
                    continue;
                }
                //如果文件格式错误，则删除 
                if (receivercard == null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file, Common.Log.ErrLevel.Error);
                    File.Delete(file);
                    continue;
                }
                //如果没有FileID，则删除 
                if (receivercard.CabinetConfigGuid == null || !receivercard.CabinetConfigGuid.Any())
                {
                    // A card without CabinetConfigGuid bytes has no FileID to key it by, so its
                    // file is deleted instead of being indexed.
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile no FileID" + file, Common.Log.ErrLevel.Error);
                    File.Delete(file);
                    continue;
                }

                // 箱体对象
                var cabinetinfo = FileConvert.CabFileToCabinetLibInfo(receivercard);
                // Fills ReceiveCardType, FileID (the hex of CabinetConfigGuid), version and
                // firmware fields from the card and its program ini. An empty ReceiveCardType is
                // what sends an entry back through the incremental re-read on the next load.
                UpdateReceiveCardType(cabinetinfo, receivercard);
                if (cabinetinfo == null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file, Common.Log.ErrLevel.Error);
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", JsonFileOperation.GetJsonFile(file), Common.Log.ErrLevel.Error);
                    File.Delete(file);
                    continue;
                }
                // An existing entry with the same non-empty FileID is replaced, so re-reading a
                // file updates the entry rather than duplicating it.
                var containInfo = (from f in cabinetLibInfos.LibList
                                   where !string.IsNullOrEmpty(f.FileID) && f.FileID == cabinetinfo.FileID
                                   select f).FirstOrDefault();
                if (containInfo != null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", "SameFile Delete" + file, Common.Log.ErrLevel.Error);
                    cabinetLibInfos.LibList.Remove(containInfo);
                }
                cabinetLibInfos.LibList.Add(cabinetinfo);
            }
            // Collapses the list to the first entry for each FileID value.
            cabinetLibInfos.LibList = cabinetLibInfos.LibList.DistinctBy(d => d.FileID).ToList();
            return true;
        }

        /// <summary>
        /// 获取配置文件箱体
        /// </summary>
        /// <returns></returns>
        private static bool GetCabinetFilesOld(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            // Same scan as GetCabinetFilesNew, but on the name-keyed default folder and without
            // stamping a version. Directory.GetFiles without a pattern lists only the top level.
            bool rc = true;
            string[] allFiles = System.IO.Directory.GetFiles(LibCommon.DefaultCabinetLibpath);
            foreach (var file in allFiles)
            {
                string suffix = System.IO.Path.GetExtension(file);
                //配置文件
                if (suffix == _xmlSuffix && _xmlConfigPath == file)
                {
                    rc = XmlOperation.LoadConfigFile<CabinetLibInfos>(_xmlConfigPath, ref cabinetLibInfos);
                }
                //箱体文件 
                else if (suffix == LibCommon.CabinetExtension)
                {
                    filesName.Add(file);
                }
            }

            if (cabinetLibInfos == null || cabinetLibInfos.LibList?.Any() != true)
            {
                cabinetLibInfos = new CabinetLibInfos { LibList = new List<CabinetLibInfo>() };
            }
            return rc;
        }

        /// <summary>
        /// Reconciles the name-keyed old index with its folder, keyed by CabinetName instead of
        /// FileID. Unlike UpdateWithFileId, it keeps cards that lack a CabinetConfigGuid and does
        /// not call UpdateReceiveCardType.
        /// </summary>
        public static bool UpdateOld(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            if (cabinetLibInfos.LibList == null || !cabinetLibInfos.LibList.Any())
            {
                cabinetLibInfos.LibList = new List<CabinetLibInfo>();
            }

            var tmpFiles = new List<string>();
            // Any count mismatch discards the XML entries and re-reads every file. Example: 3
            // files and 3 entries take the incremental path; 3 files and 2 entries rebuild the
            // list from all 3 files.
            if (filesName.Count != cabinetLibInfos.LibList.Count)
            {
                //使得忠实记录库文件
                tmpFiles.AddRange(filesName);
                cabinetLibInfos.LibList.Clear();
            }
            else
            {
                //1.取出没生成配置文件的ncf箱体(根据ncf名来确认)ReceiveCardType为空
                var oldFiles = cabinetLibInfos.LibList;
                // Entries without ReceiveCardType are re-read from <CabinetName><extension>. They
                // are joined by files whose base name matches no recorded CabinetName.
                var noConfigFiles =
                    oldFiles.Where(w => string.IsNullOrEmpty(w.ReceiveCardType))
                        //根据配置文件名+扩展名获取箱体库文件
                        .Select(s => System.IO.Path.Combine(LibCommon.DefaultCabinetLibpath, s.CabinetName + LibCommon.CabinetExtension)).ToList();

                //3.去除xml已经记录的箱体(遍历xml匹配文件名)
                tmpFiles = filesName.Where(w => !oldFiles.Exists(e => System.IO.Path.GetFileNameWithoutExtension(w) == e.CabinetName)).ToList();

                //4.重新添加上noConfigFiles的值
                tmpFiles.AddRange(noConfigFiles.Where(w => !tmpFiles.Exists(e => e == w)));
            }
            if (!tmpFiles?.Any() == true)
            {
                return true;
            }

            foreach (string file in tmpFiles)
            {
                ReceiverCard receivercard = null;
                if (!JsonFileOperation.LoadConfigFile<ReceiverCard>(file, ref receivercard))// 如果文件格式错误，不抛出异常
                {
                    continue;
                }
                //如果文件格式错误，则删除 
                if (receivercard == null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.UpdateOld", "ErrorFile Delete" + file, Common.Log.ErrLevel.Error);
                    File.Delete(file);
                    continue;
                }
                // 箱体对象
                var cabinetinfo = FileConvert.CabFileToCabinetLibInfo(receivercard);
                if (cabinetinfo == null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.UpdateOld", "ErrorFile Delete" + file, Common.Log.ErrLevel.Error);
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.UpdateOld", JsonFileOperation.GetJsonFile(file), Common.Log.ErrLevel.Error);
                    File.Delete(file);
                    continue;
                }
                // A previous entry with the same CabinetName is replaced. Despite the log text,
                // only the index entry is removed, not the file.
                var containInfo =
                    cabinetLibInfos.LibList.FirstOrDefault(f => f.CabinetName == cabinetinfo.CabinetName);
                if (containInfo != null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.UpdateOld", "SameFile Delete" + file, Common.Log.ErrLevel.Error);
                    cabinetLibInfos.LibList.Remove(containInfo);
                }
                cabinetLibInfos.LibList.Add(cabinetinfo);
            }
            // Collapses any remaining duplicates to the first entry for each CabinetName.
            cabinetLibInfos.LibList = cabinetLibInfos.LibList.DistinctBy(d => d.CabinetName).ToList();
            return true;
        }


        /// <summary>
        /// 初始化文件路径
        /// </summary>
        private static void InitFilePath()
        {
            // Replaces the LibCommon-based defaults with the configured XML paths and name.
            // _suffix gets its value here, and GetFullFileName, GetFullFileNameByCabinetId and
            // both export methods append it to every name they build.
            _xmlConfigPath = LibFileConfig.GetInstance().GetFileConfig().CabinetXMLConfig;
            _xmlConfigByIdPath = LibFileConfig.GetInstance().GetFileConfig().CabinetByIdXMLConfig;
            _xmlName = LibFileConfig.GetInstance().GetFileConfig().CabinetXMLName;
            _suffix = LibCommon.CabinetExtension;
        }

        /// <summary>
        /// 更新机箱库表
        /// </summary>
        /// <param name="filesName"></param>
        public static bool Update(List<string> filesName)
        {

            // Adds cabinet files, already present on disk, to _cFileInfo and writes neither XML.
            // Bad files are deleted the same way as in UpdateWithFileId.
            if (_cFileInfo.LibList == null)
            {
                _cFileInfo.LibList = new List<CabinetLibInfo>();
            }
            foreach (string file in filesName)
            {
                ReceiverCard receivercard = null;
                if (!JsonFileOperation.LoadConfigFile<ReceiverCard>(file, ref receivercard))// 如果文件格式错误，不抛出异常
                {
                    continue;
                }
                //如果文件格式错误，则删除 
                if (receivercard == null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file, Common.Log.ErrLevel.Error);
                    File.Delete(file);
                    continue;
                }
                // 箱体对象
                var cabinetinfo = FileConvert.CabFileToCabinetLibInfo(receivercard);
                if (cabinetinfo == null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file, Common.Log.ErrLevel.Error);
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", JsonFileOperation.GetJsonFile(file), Common.Log.ErrLevel.Error);
                    File.Delete(file);
                    continue;
                }
                // An entry without a FileID matches by CabinetName, and an entry with a FileID
                // matches by FileID. `&&` binds tighter than `||`, so the two cases are tested
                // independently. The matched entry is replaced by the freshly converted one.
                var containInfo =
                    _cFileInfo.LibList.FirstOrDefault(
                        f=> string.IsNullOrEmpty(f.FileID) && f.CabinetName == cabinetinfo.CabinetName || !string.IsNullOrEmpty(f.FileID) && f.FileID == cabinetinfo.FileID 
                        );
                if (containInfo != null)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", "SameFile Delete" + file, Common.Log.ErrLevel.Error);
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.Update", JsonFileOperation.GetJsonFile(file), Common.Log.ErrLevel.Error);
                    _cFileInfo.LibList.Remove(containInfo);
                }
                _cFileInfo.LibList.Add(cabinetinfo);
            }
            return true;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public static bool DeleteLib(List<string> filesName)
        {
            // Each name is treated as a FileID or, for entries without one, as a CabinetName. File
            // deletion is best effort and logged, while result turns false when no index entry
            // matches a name; the remaining names are still processed.
            bool result = true;
            if (_cFileInfo.LibList == null)
            {
                return false;
            }
            foreach (var file in filesName)
            {
                try
                {
                    // Removes the name-keyed file, then every file in both folders whose base name
                    // equals the given name, whatever its extension.
                    File.Delete(GetFullFileName(file));
                    var allFiles = System.IO.Directory.GetFiles(LibCommon.CabinetLibByIdPath, file + ".*", SearchOption.TopDirectoryOnly);
                    foreach (var item in allFiles)
                    {
                        File.Delete(item);
                    }
                    allFiles = System.IO.Directory.GetFiles(LibCommon.DefaultCabinetLibpath, file + ".*", SearchOption.TopDirectoryOnly);
                    foreach (var item in allFiles)
                    {
                        File.Delete(item);
                    }
                }
                catch (Exception e)
                {
                    Common.Log.LogHelper.WriteLog("DeleteLib", e.Message + Environment.NewLine + file, Common.Log.ErrLevel.Error);
                }
                var tmp = _cFileInfo.LibList.FirstOrDefault(c => (!string.IsNullOrEmpty(c.FileID) && c.FileID == file) || string.IsNullOrEmpty(c.FileID) && file == c.CabinetName);
                if (null != tmp)
                {
                    _cFileInfo.LibList.Remove(tmp);
                    // Both XML files are rewritten after each single removal. UpdateOldXMLFile
                    // also deletes any old-folder files still named after the cabinet.
                    UpdateXMLFile();
                    UpdateOldXMLFile(tmp.CabinetName);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 导入文件
        /// </summary>
        public static List<string> ImportCabinetFiles(List<Tuple<string, byte[],byte[]>> dicSameName, bool overWriteOrSaveAs,string folderid = "")
        {
            // Each tuple holds a name, the cabinet JSON bytes and a third value this method does
            // not read. Returns the names that could not be parsed or saved, so an empty list
            // means all were stored. folderid is written into the card's factory info before
            // saving.
            List<string> tempListData = new List<string>();
            foreach (var pair in dicSameName)
            {
                bool saveFlag = false;
                string cabinetName = pair.Item1;
                byte[] data = pair.Item2;
                try
                {
                    ReceiverCard cabinetObject = null;
                    // The bool result is ignored; a null card alone marks the entry as failed.
                    GetCabinetObject(data, ref cabinetObject);
                    if (cabinetObject == null)
                    {
                        tempListData.Add(pair.Item1);
                        continue;
                    }
                    cabinetObject.ConstData.FactoryInfo.FolderId = folderid;
                    // Cards without a CabinetConfigGuid get one from FileIdHelper before they are
                    // converted and saved.
                    if (cabinetObject.CabinetConfigGuid == null || !cabinetObject.CabinetConfigGuid.Any())
                    {
                        FileIdHelper.SetCabinetFileId(ref cabinetObject, false);
                    }
                    #region 新逻辑
                    // The two branches differ only in first copying the current irregular-cabinet
                    // mode onto the card. overWriteOrSaveAs true saves under the card's existing
                    // ID and may replace that library file. False assigns a fresh ID, so the card
                    // is stored as a separate copy.
                    if (ConstValue.Instance.IsIrRegularCabinet)
                    {
                        cabinetObject.Scanboard02Info.IsIrRegularNew = ConstValue.Instance.IsIrRegularCabinet;
                        if (overWriteOrSaveAs)
                        {
                            saveFlag = SaveData2Lib(cabinetObject, overWriteOrSaveAs);
                            if (!saveFlag)
                            {
                                tempListData.Add(pair.Item1);
                            }
                        }
                        else
                        {
                            cabinetObject.CabinetConfigGuid = FileIdHelper.GenerateFileIDBytes();
                            saveFlag = SaveData2Lib(cabinetObject);
                            if (!saveFlag)
                            {
                                tempListData.Add(pair.Item1);
                            }
                        }
                    }
                    else
                    {
                        if (overWriteOrSaveAs)
                        {
                            saveFlag = SaveData2Lib(cabinetObject, overWriteOrSaveAs);
                            if (!saveFlag)
                            {
                                tempListData.Add(pair.Item1);
                            }
                        }
                        else
                        {
                            cabinetObject.CabinetConfigGuid = FileIdHelper.GenerateFileIDBytes();
                            saveFlag = SaveData2Lib(cabinetObject);
                            if (!saveFlag)
                            {
                                tempListData.Add(pair.Item1);
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // An exception marks only this entry as failed; the loop continues with the
                    // next tuple.
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.ImportCabinetFiles", ex, Common.Log.ErrLevel.Error, Common.Log.PathEnum.System);
                    tempListData.Add(pair.Item1);
                }
            }
            return tempListData;
        }

        #region 导入选择文件
        /// <summary>
        /// 5G保存时设置状态
        /// </summary>
        /// <param name="ReceiverCard"></param>
        /// <param name="res"></param>
        public static void SetCabFileState(ReceiverCard ReceiverCard, out string res)
        {
            // Marks the card NotComplete and returns the no-image-quality description only when
            // the construction-info chain exists and HaveImagequalityInfo fails. Otherwise res is
            // null and the state is left as it was. card.Program must be non-null, because
            // HaveImagequalityInfo reads its FileModel.
            if (ReceiverCard != null && ReceiverCard.ConstData != null
                && ReceiverCard.ConstData.CabinetConstructionInfo != null
                && ReceiverCard.ConstData.CabinetConstructionInfo.FilePropertySet != null
                && HaveImagequalityInfo(ReceiverCard) == false)
            {
                //箱体文件属性设置为半成品无图像质量信息
                ReceiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.NewState = NcfPackageUtils.CabinetFileStatusNew.NotComplete;
                res = CabinetPropertySet.SateInfoAll.NoImagequalityParameter.Description();
            }
            else
            {
                res = null;
            }
        }

        /// <summary>
        /// Case-insensitive substring test of the trimmed card name against both card lists.
        /// Example: "  XA50 Pro-B " becomes "xa50 pro-b", which contains "xa50", so the result is
        /// true; "A8" contains no listed name, so the result is false. Because the test uses
        /// substrings, the hyphen, underscore and spaced variants only matter where no shorter base
        /// name is listed.
        /// </summary>
        public static bool NeedImagequality(string cardName)
        {
            //a8s箱体库中没有xA50箱体，所以直接添加
            return _cardsWhichNeedImagequality.Concat(_5Gcards).Select(name => name.ToLower()).Any(name => cardName.Trim().ToLower().Contains(name));
        }

        //判断是否存在图像质量信息
        private static bool HaveImagequalityInfo(ReceiverCard card)
        {
            // Returns true for cards that need no image-quality data, and also for an empty
            // ChipListImageQuality. Otherwise every pair needs a non-null value and a key that is,
            // or parses from JSON into, a CollectModelParent with IsComplete true. The first
            // failing pair ends the scan with false.
            bool flag = true;
            string cardName = card.Program.FileModel;
            {
                //只有需要图像质量校正的箱体才检查
                if (NeedImagequality(cardName))
                {
                    foreach (KeyValuePair<object, object> pair in card.ChipListImageQuality)
                    {
                        Common.ImageQuality.CommonData.CollectModelParent itemInfo = null;
                        if (pair.Value == null)
                        {
                            flag = false;
                            break;
                        }
                        // A key may hold the model object itself or its serialized text; both
                        // forms are normalized to CollectModelParent before the check.
                        Type paramType = pair.Key.GetType();
                        if (paramType == typeof(Common.ImageQuality.CommonData.CollectModelParent))
                        {
                            itemInfo = pair.Key as Common.ImageQuality.CommonData.CollectModelParent;
                        }
                        else
                        {
                            itemInfo = Commom.Helper.JsonHelper.FromJson<Common.ImageQuality.CommonData.CollectModelParent>(pair.Key.ToString());
                        }

                        if (itemInfo == null)
                        {
                            flag = false;
                            break;
                        }
                        // A missing IsComplete counts as incomplete.
                        if (itemInfo.IsComplete.HasValue == false || itemInfo.IsComplete.Value == false)
                        {
                            flag = false;
                            break;
                        }
                    }
                }
            }
            return flag;
        }

        #region 保存数据
        /// <summary>
        /// Converts the card to an index entry, stamps its completeness state, sets
        /// FilePropertySet.Name to the entry's CabinetName, rebases the program paths and saves
        /// through SaveLib. On success it broadcasts the (entry, card) pair on the
        /// ImportCabinetFile token and appends the FileID to listname. A null conversion or a
        /// refused save returns false and sends nothing.
        /// </summary>
        private static bool SaveData2Lib(ReceiverCard cabinetObject, bool overWrite = false)
        {
            var fileInfo = FileConvert.CabFileToCabinetLibInfo(cabinetObject);
            string res = string.Empty;
            // Must run before the state is copied to the entry: it may downgrade
            // FilePropertySet.NewState to NotComplete, and it supplies the StateInfo text.
            SetCabFileState(cabinetObject, out res);          
            if (fileInfo != null)
            {
           fileInfo.NewState = cabinetObject.ConstData.CabinetConstructionInfo.FilePropertySet.NewState; 
           fileInfo.StateInfo = res;
                
                cabinetObject.ConstData.CabinetConstructionInfo.FilePropertySet.Name = fileInfo.CabinetName;
                ChangeProgramFilePath(cabinetObject);
                if (SaveLib<CabinetLibInfo, ReceiverCard>(fileInfo, cabinetObject,overWrite))
                {
                    Tuple<CabinetLibInfo,ReceiverCard> mes = new Tuple<CabinetLibInfo, ReceiverCard>(fileInfo, cabinetObject);
                    Messenger.Default.Send(mes, Common.Public.Enums.MessengerToken.ImportCabinetFile);
                    listname.Add(fileInfo.FileID);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Keeps only the program file name, the ini file name and the name of the program's own
        /// folder, then rebases both paths under LibCommon.ProgramFilePath. Example: program
        /// C:\in\P1\a.dat and ini D:\x\b.ini become &lt;ProgramFilePath&gt;\P1\a.dat and
        /// &lt;ProgramFilePath&gt;\P1\b.ini, so the ini's original folder is dropped.
        /// </summary>
        private static void ChangeProgramFilePath(ReceiverCard cabinetObject)
        {
            string fullprogramfile = Path.GetDirectoryName(cabinetObject.Program.ProgramFilePath);
            string programname = Path.GetFileName(cabinetObject.Program.ProgramFilePath);
            string parent = Path.GetDirectoryName(fullprogramfile);
            string parentname = Path.GetFileName(fullprogramfile);
            string ininame = Path.GetFileName(cabinetObject.Program.ProgramIniFilePath);
            cabinetObject.Program.ProgramFilePath = Path.Combine(LibCommon.ProgramFilePath, parentname, programname);
            cabinetObject.Program.ProgramIniFilePath = Path.Combine(LibCommon.ProgramFilePath, parentname, ininame);
        }
        #endregion
        #endregion

        #region 导入导出
        /// <summary>
        /// 获取ncp文件下箱体文件数
        /// </summary>
        /// <returns></returns>
        public static CabinetLibFile GetNcfFilesNum(string ncfFilePath,bool isNcp)
        {
            // Reads the whole package into memory and delegates, passing only the file name for
            // display.
            return GetNcfFilesNum(Path.GetFileName(ncfFilePath), File.ReadAllBytes(ncfFilePath), isNcp);
        }
        /// <summary>
        /// Counts cabinet files inside a package. The outer archive's manifest lists entries of
        /// type cabinetConfig, and each of those is itself a zip whose cabinet-extension entries
        /// are counted. Returns null for an empty package; without a manifest it returns an object
        /// with FileNum 0 and no metadata. Example: two listed configs holding one and two cabinet
        /// files give FileNum 3.
        /// </summary>
        public static CabinetLibFile GetNcfFilesNum(string ncfFileName, byte[] fileData, bool isNcp)
        {
            CabinetLibFile cabinetLibFile = null;
            int fileNum = 0;
            string version = "";
            Dictionary<string, byte[]> dic = NcfPackageUtils.DecompressionData(fileData, isNcp);
            if (dic.Count > 0)
            {
                cabinetLibFile = new CabinetLibFile();
                string manifest = "manifest.json";
                List<string> fileList = new List<string>();
                if (dic.ContainsKey(manifest))
                {
                    NcfPackageUtils.NcfPackageRoot root = JsonUtils.ToObject<NcfPackageUtils.NcfPackageRoot>(System.Text.Encoding.UTF8.GetString(dic[manifest]));
                    if (root != null && root.cabinetPackage != null && root.cabinetPackage.files != null)
                    {
                        fileList.AddRange(root.cabinetPackage.files.Where(t => t.type == "cabinetConfig").Select(t => t.file));
                    }
                    cabinetLibFile.PackageFullName = ncfFileName;//不是文件全名，ncp才有文件
                    cabinetLibFile.PackageName = Path.GetFileNameWithoutExtension(ncfFileName);
                    if (root != null)
                    {
                        // formatVersion is exposed as Note, and description fields stay null when
                        // the manifest lacks them.
                        cabinetLibFile.Note=root.formatVersion.ToString();
                        cabinetLibFile.Version= root.cabinetPackage?.description?.version;
                        cabinetLibFile.PublishingTime = root.cabinetPackage?.description?.date;
                        cabinetLibFile.Issue = root.cabinetPackage?.description?.issue;
                        cabinetLibFile.CompanyName = root.cabinetPackage?.description?.organization;
                    }
                    cabinetLibFile.PublishingType = isNcp ? 1 : 0;//是否ncp发布包
                }
                if (fileList.Count() > 0)
                {
                    foreach (var fileName in fileList)
                    {
                        if (dic.ContainsKey(fileName))
                        {
                            // Inner archives are decoded here with ZipUtils' default settings,
                            // whereas ImportNcfFiles chooses UTF-8 or GBK by format version.
                            var tempChildDictionary = ZipUtils.DecompressionData(dic[fileName]);
                            if (tempChildDictionary != null)
                            {
                                foreach (KeyValuePair<string, byte[]> pair in tempChildDictionary)
                                {
                                    if (Path.GetExtension(pair.Key) == LibCommon.CabinetExtension)
                                    {
                                        fileNum++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (cabinetLibFile != null)
            {
                cabinetLibFile.FileNum = fileNum;
            }
            return cabinetLibFile;
        }
        /// <summary>
        /// zlp，ncp导入
        /// </summary>
        /// <param name="ncfFileName"></param>
        /// <returns></returns>
        public static int ImportNcfFiles(string folderId,string ncfFileName, bool isNcp,out List<Tuple<string,byte[],byte[]>> dicSameName,out List<string> listImportScanSuccess,ref Common.Public.Enums.ImportType i, ref bool res)
        {
            // Loads and decompresses the package, then hands back the lists collected in the
            // parameter object. i and res carry the abort reason and the irregular-mode mismatch
            // flag from the dictionary overload.
            CabinetImportParams importParams = new CabinetImportParams();
            byte[] data = File.ReadAllBytes(ncfFileName);
            Dictionary<string, byte[]> dic = NcfPackageUtils.DecompressionData(data, isNcp);
            int importedNum = ImportNcfFiles(dic, isNcp, ref importParams,ref i,ref res, folderId);
            dicSameName = importParams.DicSameName;
            listImportScanSuccess = importParams.ListImportScanSuccess;
            importParams = null;
            return importedNum;
        }

        /// <summary>
        /// zlp,ncp导入文件
        /// </summary>
        /// <returns></returns>
        public static int ImportNcfFiles(Dictionary<string, byte[]> dic, bool isNcp, ref CabinetImportParams importParams, ref Common.Public.Enums.ImportType i, ref bool onluRes, string foldid = "")
        {
            // Returns the number of cabinets that were new to the library. New cabinets are
            // imported with overwrite at the end. Clashing ones go into DicSameName together with
            // their image-quality side file, so the caller can resolve them. Receive-card ini
            // entries are saved through the scan provider before any cabinet is processed.
            int fileExistNum = 0;
            if (dic.Count == 0)
            {
                // An empty package adds a single empty tuple to DicSameName as the caller's only
                // signal and returns zero.
                importParams.DicSameName.Add(new Tuple<string, byte[], byte[]>(string.Empty, new byte[]{ }, new byte[]{}));
                return 0;
            }
            //筛选箱子和机柜文件
            var noReceiveCardFiles = new HashSet<string>();
            var receiveCardDicFiles = new HashSet<string>();
            var iniDicFiles = dic.Where(item => Path.GetExtension(item.Key) == LibCommon.IniExtension).ToList();
            // Ini entries whose text contains "ReceiveCard" are the ones handed to
            // SaveProgramData; the others are only collected.
            foreach (var item in iniDicFiles)
            {
                var content = Encoding.UTF8.GetString(item.Value);
                if (content.Contains("ReceiveCard"))
                {
                    receiveCardDicFiles.Add(item.Key);
                }
                else
                {
                    noReceiveCardFiles.Add(item.Key);
                }
            }
            string manifest = "manifest.json";
            List<string> fileList = new List<string>();
            NcfPackageUtils.NcfPackageRoot root = null;
            if (dic.ContainsKey(manifest))
            {
                root = JsonUtils.ToObject<NcfPackageUtils.NcfPackageRoot>(System.Text.Encoding.UTF8.GetString(dic[manifest]));
                if (root != null && root.cabinetPackage != null && root.cabinetPackage.files != null)
                {
                    fileList.AddRange(root.cabinetPackage.files.Where(t => t.type == "cabinetConfig").Select(t => t.file));
                }
            }
            //导入扫描卡
            var scanProvider = ScanProvider.Operation.GetInstance();
            scanProvider.SaveProgramData(dic, receiveCardDicFiles, LibCommon.ScanFilePath, out List<string> tempSuccessData, out List<string> tempfiledData);

            //导入箱子
            if (root != null && fileList.Any())
            {
                // Temp files of the test and calibration providers are cleared once per package,
                // before any cabinet is read.
                BasicTestProvider.ClearTempFiles();
                CalibrationAccessLinearProvider.ClearTempFiles();
                CalibrationAccessColorCouplingProvider.ClearTempFiles();

                foreach (var fileName in fileList)
                {
                    if (dic.ContainsKey(fileName))
                    {
                        Dictionary<string, byte[]> tempChildDictionary = null;
                        // Archives with formatVersion 2 store entry names as UTF-8; any other
                        // version is read with the GBK code page.
                        if (root.formatVersion == 2)
                            tempChildDictionary = ZipUtils.DecompressionData(dic[fileName], null, Encoding.UTF8);
                        else
                            tempChildDictionary = ZipUtils.DecompressionData(dic[fileName], null, Encoding.GetEncoding("GBK"));

                        if (tempChildDictionary != null)
                        {
                            // The config JSON supplies the display name and the stored GUID. When
                            // no GUID is stored, a fresh one is generated, so in practice only the
                            // name-based checks below can find an existing cabinet.
                            var baseInfo = GetBaseInfoFromCfgData(tempChildDictionary);
                            string configName = baseInfo?.baseInfo?.name?.Replace(LibCommon.CabinetExtension, "");
                            //获取Guid
                            string guid = GetFileIdByConfigBaseInfo(tempChildDictionary);

                            //箱体文件             
                            var cabinetFile = tempChildDictionary.FirstOrDefault(x => x.Key.Contains(LibCommon.CabinetExtension));
                            if (string.IsNullOrWhiteSpace(guid))
                            {
                                guid = FileIdHelper.ToHexStrFromByte(FileIdHelper.GenerateFileIDBytes());
                            }
                            string filename = cabinetFile.Key;

                            // Three existence checks are prepared: the archive entry name in the
                            // ID folder, the GUID name in the ID folder, and the configured
                            // display name in the default folder.
                            string guidFileName = guid + LibCommon.CabinetExtension;
                            string fileFullName = Path.Combine(LibCommon.CabinetLibByIdPath, filename);
                            string configFileFullName = Path.Combine(LibCommon.DefaultCabinetLibpath, configName + LibCommon.CabinetExtension);
                            string guidFullName = Path.Combine(LibCommon.CabinetLibByIdPath, guidFileName);

                            string tempName = Path.GetFileName(filename).Replace(LibCommon.CabinetExtension, "");

                            // The side file is the first entry, other than the cabinet or bin
                            // file, whose name contains the cabinet's base name or the GUID. It is
                            // an empty string when nothing matches.
                            string tempFile =
                                (tempChildDictionary.Keys.FirstOrDefault(x =>
                                (x.Contains(tempName) || x.Contains(guid)) && Path.GetExtension(x) != LibCommon.CabinetExtension && Path.GetExtension(x) != LibCommon.BinExtension)) ?? string.Empty;
                            //自动导入箱体对象
                            ReceiverCard card = null;
                            // An unreadable card is recorded as failed and skipped, and processing
                            // continues with the next config.
                            if (!GetCabinetObject(cabinetFile.Value, ref card) || card == null)
                            {
                                importParams.ListImportFiled.Add(filename);
                                continue;
                            }
                            // When importing from another source, pixel width and height are taken
                            // from VarData, the card is queued in GlobalParams.cabinetFiles, and
                            // the existence check below treats it as new.
                            if (Common.Model.GlobalParams.ImportFromOther)
                            {
                                card.ConstData.CabinetConstructionInfo.Width = (int)card.VarData.Width;
                                card.ConstData.CabinetConstructionInfo.Height = (int)card.VarData.Height;
                                card.ConstData.CabinetConstructionInfo.PropertySet.WidthPixel = card.ConstData.CabinetConstructionInfo.Width;
                                card.ConstData.CabinetConstructionInfo.PropertySet.HeightPixel = card.ConstData.CabinetConstructionInfo.Height;
                                Common.Model.GlobalParams.cabinetFiles.Add(card);
                            }

                            // A mode mismatch aborts the whole import at once. The count so far is
                            // returned, later configs are skipped, and the final
                            // ImportCabinetFiles call is not reached, so earlier new cabinets are
                            // not saved either.
                            if (!Common.Model.GlobalParams.ImportFromOther && !ConstValue.Instance.IsIrRegularCabinet && card.Scanboard02Info.IsIrRegularNew)
                            {
                                i = Common.Public.Enums.ImportType.isNotIrRegual;
                                return fileExistNum;
                            }

                            // In irregular mode a card must end up with hub mapping. If
                            // SetHubMapping cannot derive it, the import aborts the same way.
                            if (ConstValue.Instance.IsIrRegularCabinet)
                            {
                                SetHubMapping(ref card);
                                if (card.VarData.HubMappingInfos == null || card.VarData.HubMappingInfos.Any() == false)
                                {
                                    i = Common.Public.Enums.ImportType.isNotHb75Special;
                                    return fileExistNum;
                                }
                            }

                            // 如果箱体库没有，并且guid文件 并且configFile 都没有
                            if (Common.Model.GlobalParams.ImportFromOther || !File.Exists(fileFullName) && !File.Exists(guidFullName) && !File.Exists(configFileFullName))
                            {
                                // A cabinet counts as new only when none of the three paths
                                // exists. Its side file is written straight into the default
                                // folder.
                                importParams.ListImportSuccess.Add(filename);
                                importParams.DicNoSameName.Add(new Tuple<string, byte[], byte[]>(filename, cabinetFile.Value, null));
                                fileExistNum++;
                                if (!string.IsNullOrEmpty(tempFile))
                                {
                                    string tempFileFullName = Path.Combine(LibCommon.DefaultCabinetLibpath, Path.GetFileName(tempFile));
                                    File.WriteAllBytes(tempFileFullName, tempChildDictionary.FirstOrDefault(x => x.Key == tempFile).Value);
                                }
                            }
                            else
                            {
                                // Existing entries that match by base name or by GUID are compared
                                // with the current irregular mode. Any mismatch clears onluRes but
                                // does not stop the import.
                                List<CabinetLibInfo> list = CFileInfo.LibList.FindAll(
                                    x => x.CabinetName.Equals(System.IO.Path.GetFileNameWithoutExtension(filename)) ||
                                    x.FileID == System.IO.Path.GetFileNameWithoutExtension(guidFileName)
                                );
                                foreach (var item in list)
                                {
                                    if (item.IsIrRegular != ConstValue.Instance.IsIrRegularCabinet)
                                    {
                                        onluRes = false;
                                    }
                                }

                                // tempFile may be empty, in which case no image-quality bytes are
                                // attached to the clash tuple.
                                byte[] tempImagequality = (tempChildDictionary.ContainsKey(tempFile)) ? tempChildDictionary[tempFile] : null;
                                importParams.DicSameName.Add(new Tuple<string, byte[], byte[]>(cabinetFile.Key, cabinetFile.Value, tempImagequality));
                                importParams.ListImportFiled.Add(cabinetFile.Key);
                            }
                        }
                    }
                }

                // New cabinets are stored with overwrite true under the given folder ID. The list
                // of names that failed to save is not passed back from here.
                if (!Common.Model.GlobalParams.ImportFromOther && importParams.DicNoSameName.Count > 0)
                {
                    ImportCabinetFiles(importParams.DicNoSameName, true,foldid);
                }
            }
            return fileExistNum;
        }


        /// <summary>
        /// zlp，ncp导入
        /// </summary>
        /// <param name="ncfFileName"></param>
        /// <returns></returns>
        public static bool ImportNcf(string ncfFileName, bool isNcp, out Dictionary<string,ReceiverCard> dicNoSameName,out string packName)
        {
            // Unpacks a package into the NCP temp folder rather than into the library. The folder
            // is cleared first. Each cabinet entry whose file name is not already there is
            // deserialized, given the archive's bin data and any Mode.zip contents, and returned
            // keyed by its base name. Returns false for an empty package; otherwise it returns the
            // result of writing the raw entries.
            LibCommon.ClearNCPTempFile();            
            dicNoSameName = new Dictionary<string, ReceiverCard>();
            packName = "";
            byte[] data = File.ReadAllBytes(ncfFileName);

            Dictionary<string, byte[]> dic = NcfPackageUtils.DecompressionData(data, isNcp);
            Dictionary<string, byte[]> dicSameName = new Dictionary<string, byte[]>();
            bool res = true;
            //获取数据
            List<string> listImportName = new List<string>();
            if (dic.Count == 0)
            {
                return false;
            }
            string manifest = "manifest.json";
            List<string> fileList = new List<string>();
            if (dic.ContainsKey(manifest))
            {
                NcfPackageUtils.NcfPackageRoot root = JsonUtils.ToObject<NcfPackageUtils.NcfPackageRoot>(System.Text.Encoding.UTF8.GetString(dic[manifest]));
                packName = root?.cabinetPackage?.description?.packName;

                if (root != null && root.cabinetPackage != null && root.cabinetPackage.files != null)
                {
                    fileList.AddRange(root.cabinetPackage.files.Where(t => t.type == "cabinetConfig").Select(t => t.file));
                }
            }

            if (fileList.Count() > 0)
            {
                foreach (var fileName in fileList)
                {
                    if (dic.ContainsKey(fileName))
                    {
                        Dictionary<string, byte[]> tempChildDictionary = ZipUtils.DecompressionData(dic[fileName]);
                        if (tempChildDictionary != null)
                        {
                            foreach (KeyValuePair<string, byte[]> pair in tempChildDictionary)
                            {
                                if (Path.GetExtension(pair.Key) == LibCommon.CabinetExtension)
                                {
                                    string tempFullFilePath = System.IO.Path.Combine(LibCommon.NcpTempFolder, Path.GetFileName(pair.Key));
                                    if (!File.Exists(tempFullFilePath))
                                    {
                                        listImportName.Add(pair.Key);
                                        ReceiverCard receiverCard = JsonUtils.ToObject<ReceiverCard>(System.Text.Encoding.UTF8.GetString(pair.Value));
                                        // Module point data is reset by passing null.
                                        foreach (var item in receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos)
                                        {
                                            item.FromModulePointInfoStr(null);//安装后要计算
                                        }
                                        string key = Path.GetFileNameWithoutExtension(pair.Key);
                                        // The bin is looked up in the whole inner archive, so
                                        // every cabinet in one archive gets the same first .bin or
                                        // .tlvBin entry.
                                        var binFile = tempChildDictionary.Where(t => Path.GetExtension(t.Key) == LibCommon.BinExtension || Path.GetExtension(t.Key) == ".tlvBin").Select(t => t.Value).ToList();
                                        if (binFile.Count > 0)
                                        {
                                            receiverCard.Bin = binFile[0];

                                            if (tempChildDictionary.ContainsKey("Mode.zip"))
                                            {
                                                Dictionary<string, byte[]> dicMode = ZipUtils.DecompressionData(tempChildDictionary["Mode.zip"], null, Encoding.UTF8);
                                                receiverCard.dicModeBin = dicMode;
                                            }
                                        }

                                        // Dictionary.Add throws on a duplicate key, so two cabinet
                                        // entries with the same base name in one package end the
                                        // method with an exception.
                                        dicNoSameName.Add(Path.GetFileNameWithoutExtension(pair.Key), receiverCard);
                                        dicSameName.Add(pair.Key, pair.Value);
                                    }
                                    else
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #region 3. 自动导入箱体文件，库里没有的箱体文件导入
            // Only the raw JSON bytes are written to disk; the attached bin and mode data remain
            // only in the returned objects.
            if (dicNoSameName.Count > 0)
            {
                res = ImportNCFCabinetFiles(dicSameName, true);
            }
            #endregion 自动导入箱体文件
            return res;
        }

        /// <summary>
        /// Writes each entry's bytes into the NCP temp folder under its file name, overwriting any
        /// existing file. With overWriteOrSaveAs false nothing is written and true is returned. A
        /// write exception sets the result to false, but the remaining entries are still written.
        /// </summary>
        public static bool ImportNCFCabinetFiles(Dictionary<string, byte[]> dicSameName, bool overWriteOrSaveAs)
        {
            bool result = true;
            foreach (var pair in dicSameName)
            {
                string cabinetName = pair.Key;
                byte[] data = pair.Value;
                try
                {
                    if (overWriteOrSaveAs)
                    {
                        string destinationFile = System.IO.Path.Combine(LibCommon.NcpTempFolder, Path.GetFileName(cabinetName));
                        File.WriteAllBytes(destinationFile, data);
                    }
                }
                catch (Exception ex)
                {
                    Common.Log.LogHelper.WriteLog("CabinetLibProvider.ImportNCFCabinetFiles", ex, Common.Log.ErrLevel.Error, Common.Log.PathEnum.System);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 导出箱体
        /// </summary>
        /// <returns></returns>
        public static bool ExportLib(List<string> fileNames, string outFilePath)
        {
            // Each name is looked up first as a FileID file, then as a name-keyed file, and copied
            // into the temp folder as <name><suffix>. The first missing name returns false before
            // anything is compressed. Everything then in the temp folder is packed into
            // outFilePath, and the temp folder is cleared.
            LibCommon.ClearTempFile();
            foreach (var item in fileNames)
            {
                string fullFileName = File.Exists(GetFullFileNameByCabinetId(item)) ? GetFullFileNameByCabinetId(item) : GetFullFileName(item);
                if (File.Exists(fullFileName))
                {
                    File.Copy(fullFileName, LibCommon.TempFolder + item + _suffix, true);
                }
                else
                {
                    return false;
                }

            }
            string[] tmps = System.IO.Directory.GetFiles(LibCommon.TempFolder);
            // GetFiles returns an empty array rather than null, so this branch is skipped only
            // when the temp folder is empty, for example for an empty name list.
            if (tmps?.Length != 0)
            {
                // 压缩为一个文件
                License.ZipOpreration.CompressFile(tmps, LibCommon.TempFolder, outFilePath, ZipOpreration.ZlpType.Nova);
                LibCommon.ClearTempFile();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 导出箱体
        /// </summary>
        /// <returns></returns>
        public static bool ExportNcf(List<string> fileNames, string outFilePath)
        {
            // Works like ExportLib but writes an NCF package. An optional "<name>-tlvBin.tlv" file
            // in the current working directory is moved into the temp folder so it is packed too;
            // the move removes it from the working directory.
            List<NcfFileUtils.FileListItem> fileItems = new List<NcfFileUtils.FileListItem>();
            LibCommon.ClearTempFile();
            foreach (var item in fileNames)
            {
                string fullFileName = File.Exists(GetFullFileNameByCabinetId(item)) ? GetFullFileNameByCabinetId(item) : GetFullFileName(item);
                if (File.Exists(fullFileName))
                {
                    File.Copy(fullFileName, LibCommon.TempFolder + item + _suffix, true);
                    if (File.Exists(Path.Combine(Environment.CurrentDirectory, item + "-tlvBin.tlv")))
                    {
                        File.Move(Path.Combine(Environment.CurrentDirectory, item + "-tlvBin.tlv"), Path.Combine(LibCommon.TempFolder, item + "-tlvBin.tlv"));
                    }
                }
                else
                {
                    return false;
                }
            }
            string[] tmps = System.IO.Directory.GetFiles(LibCommon.TempFolder);
            if (tmps?.Length != 0)
            {
                foreach (var fileName in tmps)
                {
                    // Each temp file becomes one package item, labelled with a fixed source text
                    // and an empty version.
                    fileItems.Add(new NcfFileUtils.FileListItem()
                    {
                        filename = Path.GetFileName(fileName),
                        fileFullName = fileName,
                        source = "箱体导出",
                        version = ""
                    });
                }
                Nova.SampleFrameWork.Utilities.NcfFileUtils.WriteToNcf(fileItems, outFilePath);
                LibCommon.ClearTempFile();
                return true;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// 保存箱体对象
        /// </summary>
        public static bool SaveLib<T, B>(T info, B fileInfo, bool overWrite = false)
        {
            // Accepts only a CabinetLibInfo paired with a ReceiverCard, and the entry needs a
            // CabinetName. Without overWrite, an existing FileID file makes the save fail, which
            // is how ID clashes reach the caller. The card is written as JSON under its FileID. A
            // copy of the entry, refreshed from the card, then goes into _cFileInfo, both XMLs are
            // rewritten, and same-named old-library files are removed.
            if (!(info is CabinetLibInfo) || !(fileInfo is ReceiverCard))
            {
                return false;
            }

            var cabinetinfo = info as CabinetLibInfo;
            if (info == null || string.IsNullOrEmpty(cabinetinfo.CabinetName))
            {
                return false;
            }
            string fileId = cabinetinfo.FileID;

            //若文件存在且不能覆盖，则返回重名错误
            if (!overWrite && System.IO.File.Exists(GetFullFileNameByCabinetId(fileId)))
            {
                return false;
            }

            //只会添加为新增的箱体

            // 默认为不是非整箱
            if ((fileInfo as ReceiverCard).Scanboard02Info.IsIrRegularNew)
            {
                cabinetinfo.IsIrRegular = true;
            }
            else
            {
                cabinetinfo.IsIrRegular = false;
            }


            ReceiverCard receiverCard = fileInfo as ReceiverCard;
            if (receiverCard != null)
            {
                // A report file named in FilePropertySet is moved from the default folder into the
                // ID folder as <FileID><ext>, and the card is updated to that name before it is
                // saved. Example: "r.pdf" with FileID "AB12" becomes "AB12.pdf". Nothing moves
                // when the file is not in the default folder.
                if (!string.IsNullOrEmpty(receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName))
                {
                    string tempFileName = receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName;
                    string tempFullName = Path.Combine(LibCommon.DefaultCabinetLibpath, tempFileName);
                    if (File.Exists(tempFullName) == true)
                    {
                        var exten = Path.GetExtension(receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName);
                        receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName = cabinetinfo.FileID + exten;
                        File.Move(tempFullName, Path.Combine(LibCommon.CabinetLibByIdPath, receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName));
                    }
                }
            }

            if (JsonFileOperation.SaveConfigFile(GetFullFileNameByCabinetId(fileId), fileInfo))
            {
                if (_cFileInfo.LibList == null)
                {
                    _cFileInfo.LibList = new List<CabinetLibInfo>();
                }

                // The index receives a separate CabinetLibInfo filled by CopyTo.
                // UpdateReceiveCardType then overwrites its FileID and program fields from the
                // card.
                CabinetLibInfo cabinet = new CabinetLibInfo();
                cabinetinfo.CopyTo(cabinet);
                UpdateReceiveCardType(cabinet, receiverCard);
                // With overWrite, the entry with the same FileID is replaced in place, or the copy
                // is appended if there is none. Without it, all entries sharing the non-empty
                // FileID are removed before the append.
                if (overWrite)
                {
                    bool rc = FindItemToCabinetLibInfosUpdate(cabinet);
                    if (!rc)
                    {
                        _cFileInfo.LibList.Add(cabinet);
                    }
                }
                else
                {
                    _cFileInfo.LibList.RemoveAll(ra => !string.IsNullOrEmpty(ra.FileID) && !string.IsNullOrEmpty(cabinet.FileID) && ra.FileID == cabinet.FileID);
                    _cFileInfo.LibList.Add(cabinet);
                }

                UpdateXMLFile();
                // Removes old-library entries and files with the same CabinetName, so the cabinet
                // remains only in the ID library.
                UpdateOldXMLFile(cabinet.CabinetName);//删除掉名称相同的库文件
                return true;
            }
            return false;
        }

        /// <summary>
        /// 编辑箱体信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool EditLib<T, B>(T info, string fileName, B file)
        {
            // fileName is the ID the card was stored under before the edit, and cabinetInfo.FileID
            // is the ID to save under. Equal IDs rewrite only the content. Different IDs move the
            // report file, delete the previous ID file and save under the new ID. Both paths drop
            // the matching index entry and its name-keyed and old-library counterparts before the
            // ID XML is rewritten.
            if (!(info is CabinetLibInfo))
            {
                return false;
            }

            var cabinetInfo = info as CabinetLibInfo;
            ReceiverCard receiverCard = file as ReceiverCard;
            string fileID = cabinetInfo.FileID;

            if (info == null || string.IsNullOrEmpty(fileID))
            {
                return false;
            }

            string fullFile = GetFullFileNameByCabinetId(fileID);

            // receiverCard is dereferenced here, so file must be a ReceiverCard.
            if (receiverCard.Scanboard02Info.IsIrRegularNew)
            {
                cabinetInfo.IsIrRegular = true;
            }
            else
            {
                cabinetInfo.IsIrRegular = false;
            }

            //editflag 0文件名未修改 只是内容修改
            if (fileName == fileID)
            {
                if (JsonFileOperation.SaveConfigFile(fullFile, receiverCard))
                {
                    UpdateReceiveCardType(cabinetInfo, receiverCard);
                    // Entries with a FileID match by FileID. Entries without one match by the new
                    // CabinetName or by fileName.
                    var oldInfo = _cFileInfo.LibList.FirstOrDefault(c => (!string.IsNullOrEmpty(c.FileID) && c.FileID == fileID) ||
                                   (string.IsNullOrEmpty(c.FileID) && (c.CabinetName == cabinetInfo.CabinetName || fileName == c.CabinetName)));
                    if (oldInfo != null)
                    {
                        _cFileInfo.LibList.Remove(oldInfo);
                        UpdateOldXMLFile(oldInfo.CabinetName);
                        DeleteOldFile(oldInfo.CabinetName);
                    }
                    _cFileInfo.LibList.Add(cabinetInfo);
                    UpdateXMLFile();
                    return true;
                }
                return false;
            }
            else//EditFlag为1文件名修改为已存在的名字 修改文件名以及箱体内容
            {
                if (receiverCard !=null)
                {
                    if (!string.IsNullOrEmpty(receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName))
                    {
                        string tempFileName = receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName;
                        // The report file is looked for in the default folder first and in the ID
                        // folder otherwise. It is renamed to <FileID><ext> in the ID folder unless
                        // it already has that path.
                        string tempFullName = Path.Combine(File.Exists(Path.Combine(LibCommon.DefaultCabinetLibpath, tempFileName)) ? LibCommon.DefaultCabinetLibpath : LibCommon.CabinetLibByIdPath, tempFileName);
                        var exten = Path.GetExtension(receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName);
                        receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName = cabinetInfo.FileID + exten;
                        if (tempFullName != Path.Combine(LibCommon.CabinetLibByIdPath, receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName))
                        {
                            File.Move(tempFullName, Path.Combine(LibCommon.CabinetLibByIdPath, receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName));
                        }
                    }
                }

                if (fileID != fileName)
                {
                    // Removes the library file stored under the previous ID before the card is
                    // written under the new one.
                    File.Delete(GetFullFileNameByCabinetId(fileName));
                }
                if (JsonFileOperation.SaveConfigFile(fullFile, receiverCard))
                {
                    //老文件删除  自动导入的
                    DeleteOldFile(fileName);
                    //箱体配置文件的信息改变
                    UpdateReceiveCardType(cabinetInfo, receiverCard);
                    //先判断 箱体模组信息 后 删除原始箱体文件
                    var oldInfo = _cFileInfo.LibList.FirstOrDefault(c => (!string.IsNullOrEmpty(c.FileID) && c.FileID == fileID) ||
                                  (string.IsNullOrEmpty(c.FileID) && (c.CabinetName == cabinetInfo.CabinetName || fileName == c.CabinetName)));
                    if (oldInfo != null)
                    {
                        _cFileInfo.LibList.Remove(oldInfo);
                        _cFileInfo.LibList.Add(cabinetInfo);
                        //老文件删除  以前导入的文件 之前是新旧文件分离
                        DeleteOldFile(oldInfo.CabinetName);
                        UpdateOldXMLFile(oldInfo.CabinetName);
                    }
                    //修改原文件，添加新的
                    cabinetInfo.CopyTo(_cFileInfo.LibList.Find(c => c.CabinetName == fileName));
                    UpdateXMLFile();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Refreshes an index entry from a card. ReceiveCardType comes from the type in the
        /// program's ini JSON; the other fields are program name, FileID as the hex of
        /// CabinetConfigGuid, version, manufacturer and the MCU/FPGA notes and versions. Returns
        /// false and leaves the entry untouched when the card or its Program is null. An exception
        /// is logged and also returns false, possibly after some fields were already set.
        /// </summary>
        private static bool UpdateReceiveCardType(CabinetLibInfo cabinet, ReceiverCard receiverCard)
        {
            try
            {
                if (receiverCard != null && receiverCard.Program != null)
                {
                    Nova.SampleFrameWork.Utilities.ScanCardIni scanCardIni =
                       FileConvert.ToObject<Nova.SampleFrameWork.Utilities.ScanCardIni>(Nova.DMLayer.Object.JsonFileOperation.GetJsonFromFile(receiverCard.Program.ProgramIniFilePath));
                    if (scanCardIni != null)
                    {
                        cabinet.ReceiveCardType = scanCardIni.basicInfo.type;//型号
                    }
                    cabinet.ProgramName = receiverCard.Program.ProgramName;
                    cabinet.FileID = FileIdHelper.ToHexStrFromByte(receiverCard.CabinetConfigGuid);
                    // Leading 'V' or 'v' characters are stripped, so "Vx.y" becomes "x.y"; a null
                    // version stays null.
                    cabinet.Version = receiverCard.Program.Version?.TrimStart(new char[] { 'V', 'v' });
                    cabinet.Manufacturer = receiverCard.ConstData.FactoryInfo.Manufacture;
                    cabinet.MCUNote = receiverCard.Program.MCUNote;
                    cabinet.MCUVersion = receiverCard.Program.MCUVersion;
                    cabinet.FPGANote = receiverCard.Program.FPGANote;
                    cabinet.FPGAVersion = receiverCard.Program.FPGAVersion;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Common.Log.LogHelper.WriteLog("CabinetLibProvider.UpdateReceiveCardType", ex, Common.Log.ErrLevel.Error, Common.Log.PathEnum.System);
            }
            return false;
        }

        /// <summary>
        /// 判断是否有同名 added为true使用新增方法 为false使用 编辑方法
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool ExistSameNameCheck(CabinetLibInfo info, bool added = false)
        {
            // For a new entry, any match on FileID or CabinetName counts as a clash. For an edit,
            // only another entry (with a different FileID) carrying the same name counts. A null
            // list gives null > 0, which is false.
            if (added)
            {
                return _cFileInfo?.LibList?.Count(w => w.FileID == info.FileID || w.CabinetName == info.CabinetName) > 0;
            }
            return _cFileInfo?.LibList?.Count(w => w.FileID != info.FileID && w.CabinetName == info.CabinetName) > 0;
        }

        /// <summary>
        /// 获取Object对象
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool GetCabinetObject(string fileName, ref ReceiverCard libFile)
        {
            //1.优先获取以ID命名的文件
            string tempFileName = GetFullFileNameByCabinetId(fileName);
            // The argument is a bare name. The ID-folder file is preferred, and the name-keyed
            // default file is the fallback even if it does not exist either, in which case the
            // load result is false.
            if (File.Exists(tempFileName))
            {
                fileName = tempFileName;
            }
            else // 2.未获取到以ID命名的，就获取以箱体名命名的
            {
                fileName = GetFullFileName(fileName);
            }

            bool rc = JsonFileOperation.LoadConfigFile<ReceiverCard>(fileName, ref libFile);
            // In irregular mode hub mapping is applied even after a failed load; SetHubMapping
            // returns at once for a null card.
            if (ConstValue.Instance.IsIrRegularCabinet)
            {
                SetHubMapping(ref libFile);
            }
            Common.Log.LogHelper.WriteLog("CabinetLibProvider", $"GetCabinetObject:{rc},{fileName}", Common.Log.ErrLevel.Info);
            return rc;
        }

        /// <summary>
        /// 方式整箱箱体库赋值对象时 没有赋值Address（红宝书） JXIndex
        /// </summary>
        public static void SetHubMapping(ref ReceiverCard libFile)
        {
            // Acts only when the card has no hub mapping and IsJxConsistent holds. The helper
            // builds the mapping from the first module's DataGroupCount. Each module's JXIndex is
            // then taken from the mapping entry whose CurrentAddress is the module's first data
            // group plus one, and reduced by one. Example: DataGroupInCabinet 0 selects
            // CurrentAddress 1, and a JXIndex of 3 there gives the module JXIndex 2. First()
            // requires such an entry for every module.
            if (libFile == null)
                return;
            if ((libFile.VarData.HubMappingInfos == null || libFile.VarData.HubMappingInfos.Count == 0))
            {
                var isJx = IsJxConsistent(libFile);
                if (isJx)
                {
                    int dgCount = libFile.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataGroupCount;

                    Commom.Helper.CabinetInfoHelper cabinetInfoHelper = new Commom.Helper.CabinetInfoHelper();
                    cabinetInfoHelper.UpdataHubMapping(dgCount, ref libFile, true);
                    for (int i = 0; i < libFile.ConstData.CabinetConstructionInfo.ModuleInfos.Length; i++)
                    {
                        var item = libFile.ConstData.CabinetConstructionInfo.ModuleInfos[i];
                        var SDGIndex = item.ModuleGroupInfoArr[0].DataGroupInCabinet;
                        var JXIndex = libFile.VarData.HubMappingInfos.First(r => r.CurrentAddress == SDGIndex + 1).JXIndex;
                        libFile.ConstData.CabinetConstructionInfo.ModuleInfos[i].JXIndex = JXIndex - 1;
                    }

                }
            }
        }
        /// <summary>
        /// True when every module's groups share a single ConnectIndex, and every other module that
        /// starts on the same data group with a different ConnectIndex uses only data groups this
        /// module also uses. A card with no modules counts as consistent. Example: module A on
        /// groups {1,2} and module B on {1,3} with different connect indexes fail, because 3 is not
        /// among A's groups.
        /// </summary>
        public static bool IsJxConsistent(ReceiverCard libFile)
        {
            bool isJx = true;
            foreach (var item in libFile.ConstData.CabinetConstructionInfo.ModuleInfos)
            {
                if (item.ModuleGroupInfoArr.Select(r => r.ConnectIndex).Distinct().Count() > 1)
                {
                    isJx = false;
                    break;
                }
                var allModules = libFile.ConstData.CabinetConstructionInfo.ModuleInfos
                    .Where(r => r.ModuleGroupInfoArr[0].DataGroupInCabinet == item.ModuleGroupInfoArr[0].DataGroupInCabinet
                    && r.ModuleGroupInfoArr[0].ConnectIndex != item.ModuleGroupInfoArr[0].ConnectIndex).ToList();

                List<int> itemDG = item.ModuleGroupInfoArr.Select(r => r.DataGroupInCabinet).ToList();
                if (allModules.Exists(r => r.ModuleGroupInfoArr.Select(k => k.DataGroupInCabinet).Except(itemDG).Any()))
                {
                    isJx = false;
                    break;
                }
            }
            return isJx;
        }

        /// <summary>
        /// Loads a card from a full path and returns whatever the loader left in card, which is
        /// null if it assigned nothing. Unlike GetCabinetObject, it applies no hub mapping.
        /// </summary>
        public static ReceiverCard GetCabinet(string fileName)
        {
            ReceiverCard card = null;
            bool rc = JsonFileOperation.LoadConfigFile<ReceiverCard>(fileName, ref card);
            Common.Log.LogHelper.WriteLog("CabinetLibProvider", $"GetCabinetObject:{rc},{fileName}", Common.Log.ErrLevel.Info);
            return card;
        }

        /// <summary>
        /// 获取Object对象
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static bool GetCabinetObject2(string fullName, ref ReceiverCard libFile)
        {
            // Takes a full path and does no folder lookup or hub mapping.
            if (JsonFileOperation.LoadConfigFile<ReceiverCard>(fullName, ref libFile))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取Object对象
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool GetCabinetObject(byte[] data, ref ReceiverCard libFile)
        {
            // Parses cabinet JSON held in memory, as used for package entries and import tuples.
            if (JsonFileOperation.LoadConfigFile<ReceiverCard>(data, ref libFile))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Name-keyed path: "A" gives DefaultCabinetLibpath\A followed by _suffix.
        /// </summary>
        public static string GetFullFileName(string name)
        {
            return Path.Combine(LibCommon.DefaultCabinetLibpath, name + _suffix);
        }

        /// <summary>
        /// ID-keyed path: FileID "AB12" gives CabinetLibByIdPath\AB12 followed by _suffix.
        /// </summary>
        public static string GetFullFileNameByCabinetId(string name)
        {
            return Path.Combine(LibCommon.CabinetLibByIdPath, name + _suffix);
        }

        /// <summary>
        /// Persists the whole _cFileInfo, including the merged old entries, to the ID XML.
        /// </summary>
        private static void UpdateXMLFile()
        {
            XmlOperation.SaveConfigFile(_xmlConfigByIdPath, _cFileInfo);
        }

        /// <summary>
        /// When the name belongs to entries in the old index, deletes every default-folder file
        /// with that base name, whatever its extension, and logs cabinet contents before deleting.
        /// It then drops those entries and re-saves the old XML. With a null or empty name, it only
        /// re-saves _oldFiles. Per-file delete errors are logged and do not stop the remaining
        /// deletions.
        /// </summary>
        public static void UpdateOldXMLFile(string cabinetName = null)
        {
            var items = _oldFiles.LibList.Where(ra => !string.IsNullOrEmpty(cabinetName) && ra.CabinetName == cabinetName)?.ToList();
            if (items != null)
            {
                foreach (var item in items)
                {
                    var files = System.IO.Directory.GetFiles(LibCommon.DefaultCabinetLibpath, item.CabinetName + ".*", SearchOption.TopDirectoryOnly);
                    foreach (var file in files)
                    {
                        try
                        {
                            Common.Log.LogHelper.WriteLog("CabinetLibProvider.UpdateOldXMLFile", "Delete old file " + file, Common.Log.ErrLevel.Error);
                            if (file.EndsWith(LibCommon.CabinetExtension))
                            {
                                Common.Log.LogHelper.WriteLog("CabinetLibProvider.UpdateOldXMLFile", JsonFileOperation.GetJsonFile(file), Common.Log.ErrLevel.Error);
                            }
                            File.Delete(file);
                        }
                        catch (Exception e)
                        {
                            Common.Log.LogHelper.WriteLog("UpdateOldXMLFile", e, Common.Log.ErrLevel.Error, Common.Log.PathEnum.System);
                        }

                    }
                }
            }
            _oldFiles.LibList.RemoveAll(ra => !string.IsNullOrEmpty(cabinetName) && ra.CabinetName == cabinetName);
            XmlOperation.SaveConfigFile(_xmlConfigPath, _oldFiles);
        }

        #region 处理新文件

        /// <summary>
        /// 判断是否ID有重复
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool ExistSameFileIDCheck(CabinetLibInfo info)
        {
            // Any entry with an equal FileID counts as a clash, including entries whose FileID is
            // equally null.
            return _cFileInfo?.LibList?.Any(c => c.FileID == info.FileID) == true;
        }


        /// <summary>
        /// Deletes only the name-keyed default-folder file, and only if it exists.
        /// </summary>
        private static void DeleteOldFile(string fileName)
        {
            if (File.Exists(GetFullFileName(fileName)))
            {
                File.Delete(GetFullFileName(fileName));
            }
        }

        /// <summary>
        /// 根据文件ID查找箱体库对象，若存在更新箱体库对象
        /// </summary>
        /// <param name="cabinet"></param>
        /// <returns></returns>
        private static bool FindItemToCabinetLibInfosUpdate(CabinetLibInfo cabinet)
        {
            // Replaces the first entry with the same FileID in place, so its position in the list
            // is kept, and reports whether one was found.
            bool flag = false;
            if (_cFileInfo.LibList == null)
            {
                return false;
            }
            for (int i = 0; i < _cFileInfo.LibList.Count; i++)
            {
                if (_cFileInfo.LibList[i].FileID == cabinet.FileID)
                {
                    _cFileInfo.LibList[i] = cabinet;
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        /// <summary>
        /// 获取箱子名称
        /// </summary>
        /// <param name="dicChild"></param>
        /// <returns></returns>
        private static NcfPackageUtils.CfgRoot GetBaseInfoFromCfgData(Dictionary<string, byte[]> dicChild)
        {
            // Uses the first entry with a .json extension whose name contains "config". Returns
            // null when there is no such entry, or when parsing throws, in which case the
            // exception is logged.
            try
            {
                byte[] configFileData = dicChild.Where(t => Path.GetExtension(t.Key) == ".json"
                && t.Key.Contains("config")).Select(t => t.Value).FirstOrDefault();
                if (configFileData == null)
                {
                    return null;
                }
                string configInfo = Encoding.UTF8.GetString(configFileData);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<NcfPackageUtils.CfgRoot>(configInfo);
            }
            catch (Exception ex)
            {
                Common.Log.LogHelper.WriteLog("CabinetLibProvider.GetBaseInfoFromCfgData", ex, Common.Log.ErrLevel.Error, Common.Log.PathEnum.System);
            }
            return null;
        }
        /// <summary>
        /// Returns the stored GUID as a hex string, or null when the config, its baseInfo or the
        /// GUID bytes are missing.
        /// </summary>
        private static string GetFileIdByConfigBaseInfo(Dictionary<string, byte[]> dicChild)
        {
            var info = GetBaseInfoFromCfgData(dicChild);
            var guidBytes = info?.baseInfo?.CabinetConfigGuid;
            return guidBytes == null ? null : FileIdHelper.ToHexStrFromByte(guidBytes);
        }

        #endregion 处理新文件
    }
    #endregion


}
