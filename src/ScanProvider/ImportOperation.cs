/*
 * Imports receive-card program packages into a list of ProgramFile entries that the caller owns.
 * Improt can first reject the batch through JudgeImportFile, then hands it to ImportFile.
 * ImportFile checks each path: a program-extension archive must hold a matching ini and zip pair,
 * and a zip must have an ini in its import subfolder. Valid files are keyed by base name and
 * staged by GetScanBoardIni into TempFolder, then copied to ScanFilePath. AddProgramFile then
 * builds the entry, reads MCU and FPGA versions from the package's Config.xml, and swaps it into
 * the shared list in place of any entry with the same name.
 */
using LangStrResource;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.SampleFrameWork.Utilities;
using PDLayer.License;
using ProgramInfo.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using Commom.Helper;

namespace PDLayer.LibManage.ScanProvider
{
    public class ImportOperation
    {
        /// <summary>
        /// This is the caller's list. AddProgramFile adds and removes entries in it directly. After
        /// a successful Improt the field points to a new sorted copy, and the list passed to the
        /// constructor is not reordered.
        /// </summary>
        private List<ProgramFile> ScanFiles;      

        public ImportOperation(List<ProgramFile> scanFiles)
        {
            this.ScanFiles = scanFiles;
        }

        public ObservableCollection<Program> GetPrograms(List<ProgramFile> filesInfo)
        {
            ObservableCollection<Program> programs = new ObservableCollection<Program>();
            // If filesInfo is null, the null-conditional Count makes the condition false, so the
            // method returns an empty collection. Number is the 1-based position in filesInfo, not
            // ProgramFile.Number.
            for (int i = 0; i < filesInfo?.Count; i++)
            {
                Program p = new Program();
                p.ProgramName = filesInfo[i].FileName;
                p.ProgramFilePath = filesInfo[i].FilePath;
                p.ProgramIniFilePath = filesInfo[i].FileIniPath;
                p.ProgramNameWithExtension = Path.GetFileName(filesInfo[i].FilePath);
                p.FileTypeStr = ModeBase.GetLangStrEx(filesInfo[i].FileTypeStr, "CabinetStr_ReceiveCarePro");
                p.FileModel = filesInfo[i].FileModel;
                p.Version = filesInfo[i].Version;
                p.Number = i + 1;
                p.MCUVersion = filesInfo[i].MCUVersion;
                p.FPGAVersion = filesInfo[i].FPGAVersion;
                p.MCUNote = filesInfo[i].MCUNote;
                p.FPGANote = filesInfo[i].FPGANote;
                programs.Add(p);
            }

            return programs;
        }

        public bool Improt(string[] fileName, out string error, bool canExsit = true, bool isCheckRepeat = true, string folderId = null)
        {
            error = string.Empty;

            // When canExsit is false, one file already present in ScanFilePath rejects the whole
            // batch with a localized message, before anything is imported.
            if (!canExsit) 
            {
                string imageName;
                bool hasExsitFile = false;
                foreach (var file in fileName)
				{
                    if (JudgeImportFile(file, out imageName))
                    {
                        error = ModeBase.GetLangStrEx("导入文件在程序库中已存在", "ImportProgramTip");
                        hasExsitFile = true;
                        break;
                    }
                }

                if (hasExsitFile)
                {
                    return false;
                }
            }

            if (ImportFile(fileName, out error, isCheckRepeat,folderId))
            {
                // Sorting by Number happens only on success. OrderBy with ToList creates a new
                // list, so only this instance's field sees the new order.
                ScanFiles = ScanFiles.OrderBy(c => c.Number).ToList();
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool ImportFile(string[] files, out string error, bool isCheckRepeat = true,string folderId = null)
        {
            error = string.Empty;
            // dicNoRepeat maps a package base name to its source path. list collects every failed
            // path, listRepeat collects duplicates, and listSucceed collects the registered paths.
            // A duplicate is counted in both list and listRepeat.
            Dictionary<string, string> dicNoRepeat = new Dictionary<string, string>();
            List<string> listRepeat = new List<string>();

            List<string> list = new List<string>();
            List<string> listSucceed = new List<string>();
            for (int i = 0; i < files.Length; i++)
            {
                // Files with neither the program nor the zip extension fall through both branches
                // and are counted as neither succeeded nor failed.
                if (Path.GetExtension(files[i]) == LibCommon.ProgramExtension)
                {
                    bool isValidImage = false;
                    byte[] imageBytes = File.ReadAllBytes(files[i]);
                    List<string> namelist = ZipUtils.DecompressionData(imageBytes).Keys.ToList();
                    // An archive with one entry or none fails straight away. Otherwise it must
                    // hold exactly one ini and one zip that share a base name, for example "A.ini"
                    // and "A.zip", which gives key "A".
                    if (namelist.Count > 1)
                    {
                        namelist = namelist.FindAll(c => Path.GetExtension(c) == LibCommon.IniExtension || Path.GetExtension(c) == LibCommon.ZipExtension);                      
                        if (namelist.Count == 2)
                        {
                            if (Path.GetFileNameWithoutExtension(namelist[0]) == Path.GetFileNameWithoutExtension(namelist[1]))
                            {
                                string name = Path.GetFileNameWithoutExtension(namelist[0]);
                                string extension1 = Path.GetExtension(namelist[0]);
                                string extension2 = Path.GetExtension(namelist[1]);
                                if ((extension1 == LibCommon.ZipExtension && extension2 == LibCommon.IniExtension) || (extension2 == LibCommon.ZipExtension && extension1 == LibCommon.IniExtension))
                                {
                                    // A second file in the same batch with the same base name is a
                                    // repeat. Importing "x" twice gives one success, one failure
                                    // and one repeat.
                                    if (dicNoRepeat.ContainsKey(name))
                                    { 
                                        listRepeat.Add(files[i]);
                                    }
                                    else
                                    {
                                        isValidImage = true;
                                        dicNoRepeat.Add(name, files[i]);
                                    }
                                }
                            }
                        }
                    }
                    if (!isValidImage)
                    {
                        list.Add(files[i]);
                    }
                }

                if (Path.GetExtension(files[i]) == LibCommon.ZipExtension)
                {

                    // For a zip, the key comes from the first ini in PROGRAM_IMPORT_FOLDER/<zip
                    // base name>, not from the zip's own name. Directory.GetFiles throws if that
                    // subfolder does not exist.
                    string iniFolder = Path.Combine(ApplicationConstants.PROGRAM_IMPORT_FOLDER, Path.GetFileNameWithoutExtension(files[i]));
                    string[] iniFiles = Directory.GetFiles(iniFolder);
                    string inifile = Path.GetFileNameWithoutExtension(iniFiles.AsEnumerable().FirstOrDefault(r => r.EndsWith(LibCommon.IniExtension)));
                    ImportZip(files, dicNoRepeat, listRepeat, list, i, inifile, false);
                }
            }

            // 排除已添加文件
            List<string> filePath = new List<string>();
            // The keys are copied first because the loop below removes entries from dicNoRepeat,
            // and changing a dictionary while looping over its own Keys would throw.
            filePath.AddRange(dicNoRepeat.Keys);
            if (isCheckRepeat)
            {
                foreach (var item in filePath)
                {
                    // A name already present in ScanFiles is moved from the pending set to both
                    // the repeat list and the failed list, so it is not imported again.
                    if (ScanFiles.Find(c => c.FileName == item) != null)
                    {
                        listRepeat.Add(item);
                        dicNoRepeat.Remove(item);
                        list.Add(item);
                    }
                }
            }

            // 有效文件跟踪数据
            foreach (var validFile in dicNoRepeat)
            {

                // Each remaining package is staged and registered. A false result counts it as
                // failed. Exceptions from the file operations inside are not caught here.
                if (!AddMemoryByFilePath(validFile.Value, folderId))
                {
                    list.Add(validFile.Value);
                }
                else
                {
                    listSucceed.Add(validFile.Value);
                }
            }

            // 导入成功失败输出提示
            bool hasSucceed = false;
            // The summary goes into error even on success. For example, 3 files with 2 registered
            // and 1 already in the library give "success 2" followed by "failed 1, repeats 1". The
            // method returns true when at least one file was registered.
            if (listSucceed.Count > 0)
            {
                hasSucceed = true;
                error = string.Format("{0}{1}",
                    ModeBase.GetLangStrEx("导入成功数量：", "CabinetStr_ImportSucessNum"), listSucceed.Count);
            }
            if (list.Count > 0)
            {
                error += string.Format(" {0}{1},{2}{3}", ModeBase.GetLangStrEx("导入失败数量：", "CabinetStr_ImportFailNum"), list.Count, ModeBase.GetLangStrEx("其中重复数量：", "CabinetStr_ImportRepeatNum"), listRepeat.Count);
            }
            return hasSucceed;
        }

        /// <summary>
        /// Applies the same pair check and duplicate test to a zip whose ini name was found in the
        /// import folder. The list is built from inifile, so the key is the ini's base name. The
        /// caller passes isValidImage as false, so the result reflects only this call. Failures are
        /// added to listFailed.
        /// </summary>
        private static bool ImportZip(string[] files, Dictionary<string, string> dicNoRepeat, List<string> listRepeat, List<string> listFailed, int i, string inifile, bool isValidImage)
        {
            List<string> namelist = new List<string> { inifile + LibCommon.ZipExtension, inifile + LibCommon.IniExtension };
            
            namelist = namelist.FindAll(c => Path.GetExtension(c) == LibCommon.IniExtension || Path.GetExtension(c) == LibCommon.ZipExtension);
            if (namelist.Count == 2)
            {
                if (Path.GetFileNameWithoutExtension(namelist[0]) == Path.GetFileNameWithoutExtension(namelist[1]))
                {
                    string name = Path.GetFileNameWithoutExtension(namelist[0]);
                    string extension1 = Path.GetExtension(namelist[0]);
                    string extension2 = Path.GetExtension(namelist[1]);
                    if ((extension1 == LibCommon.ZipExtension && extension2 == LibCommon.IniExtension) || (extension2 == LibCommon.ZipExtension && extension1 == LibCommon.IniExtension))
                    {
                        if (dicNoRepeat.ContainsKey(name))
                        {
                            listRepeat.Add(files[i]);
                        }
                        else
                        {
                            isValidImage = true;
                            dicNoRepeat.Add(name, files[i]);
                        }
                    }
                }
            }
            if (!isValidImage)
            {
                listFailed.Add(files[i]);
            }

            return isValidImage;
        }


        private bool AddMemoryByFilePath(string filePath, string folderId = null)
        {
            return GetScanBoardIni(filePath, folderId);
        }

        /// <summary>
        /// Stages one package in TempFolder, copies its ini and zip into ScanFilePath, and
        /// registers it. A program-extension archive is decompressed. A zip is copied next to its
        /// import-folder ini and renamed to the ini's base name, so the two names match. The result
        /// only reports whether staging succeeded.
        /// </summary>
        private bool GetScanBoardIni(string imageFilePath, string folderId = null)
        {
            // TempFolder is cleared before staging because the loops below take the first ini and
            // the first zip found anywhere under it.
            LibCommon.ClearTempFile();
            bool success = false;

            if (imageFilePath.EndsWith(LibCommon.ProgramExtension))
            {
                success = ZipOpreration.DecompressFile(imageFilePath, LibCommon.TempFolder);
            }
            else
            {               
                string iniFolder = Path.Combine(ApplicationConstants.PROGRAM_IMPORT_FOLDER, Path.GetFileNameWithoutExtension(imageFilePath));
                string[] iniFiles = Directory.GetFiles(iniFolder);
                
                var inifile = iniFiles.AsEnumerable().FirstOrDefault(r => r.EndsWith(LibCommon.IniExtension));
                File.Copy(inifile, LibCommon.TempFolder + Path.GetFileName(inifile),true);
                File.Copy(imageFilePath, LibCommon.TempFolder + Path.GetFileNameWithoutExtension(inifile) + LibCommon.ZipExtension);
                success = true;
            }

            if (success)
            {
                string imageRealName = Path.GetFileNameWithoutExtension(imageFilePath);
                string[] programFiles = Directory.GetFiles(LibCommon.TempFolder + "\\", ".", SearchOption.AllDirectories);
                ScanCardIni iniInfo = new ScanCardIni();
                // Only the first ini is parsed. If none is found, iniInfo stays a default
                // ScanCardIni. The ini is copied before the zip so that the ini path
                // AddProgramFile derives next to the zip already exists.
                for (int i = 0; i < programFiles.Length; i++)
                {
                    if (Path.GetExtension(programFiles[i]) == LibCommon.IniExtension)
                    {
                        iniInfo = IniOperation.GetIniInfo(programFiles[i]);
                        File.Copy(programFiles[i], LibCommon.ScanFilePath + Path.GetFileName(programFiles[i]), true);
                        break;
                    }
                }

                for (int i = 0; i < programFiles.Length; i++)
                {
                    if (Path.GetExtension(programFiles[i]) == LibCommon.ZipExtension)
                    {
                        File.Copy(programFiles[i], LibCommon.ScanFilePath + Path.GetFileName(programFiles[i]), true);
                        AddMemory(LibCommon.ScanFilePath + Path.GetFileName(programFiles[i]), Path.GetFileNameWithoutExtension(programFiles[i]), iniInfo, folderId);
                        break;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

		private void AddMemory(string filePath, string fileName, ScanCardIni scanIni, string folderId = null)
        {
            AddProgramFile(filePath, scanIni, folderId);
        }

        /// <summary>
        /// Builds a ProgramFile for a zip in ScanFilePath and replaces any entry with the same base
        /// name. Remark, and FolderId when none is given, carry over from the replaced entry;
        /// otherwise FolderId falls back to the first top-level folder's id. Number is Count + 1,
        /// taken before the old entry is removed. Replacing an entry in a list of 5 therefore gives
        /// Number 6, and the list keeps 5 entries.
        /// </summary>
        public void AddProgramFile(string filePath, ScanCardIni scanIni,string folderId = null)
        {
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            ProgramFile file = this.ScanFiles.FirstOrDefault(f => f.FileName == fileName); // 已存在的文件
            ProgramFile program = new ProgramFile();
            program.Number = this.ScanFiles.Count + 1;
            program.FileName = fileName;
            program.FileTypeStr = ModeBase.GetLangStrEx("接收卡程序", "CabinetStr_ReceiveCarePro");
            program.FileType = ProgramFileType.SCANBOARD;
            program.FilePath = filePath;
            // The path assumes the ini sits next to the zip with the same base name, which is how
            // GetScanBoardIni copies them.
            program.FileIniPath = Path.GetDirectoryName(filePath) + "\\" + program.FileName + LibCommon.IniExtension;
            program.IniInfo = scanIni;
            program.FileModel = scanIni.basicInfo.type;
            program.Version = scanIni.data.dataVersion;
            // If the ini has no time, the zip file's last write time is used, formatted as
            // "yyyy-MM-dd HH:mm:ss".
            program.ModifyTime = string.IsNullOrWhiteSpace(scanIni.time)? Directory.GetLastWriteTime(filePath).ToString("yyyy-MM-dd HH:mm:ss") : scanIni.time;

			program.ChipSupports = new List<IniChipInfo>();

			if (string.IsNullOrEmpty(folderId))
			{
				folderId = file?.FolderId ?? Operation.GetInstance().FolderOp.Folders.Children.ElementAtOrDefault(0)?.Id;
			}
			
            program.Remark = file?.Remark;
			program.FolderId = folderId;

            // The chip list and each FieldFreqAdaps dictionary are copied into new objects, so
            // later edits to program.ChipSupports leave IniInfo unchanged.
            for (int i = 0; i < program.IniInfo?.ChipSupports?.Count; i++)
            {
                IniChipInfo ini = new IniChipInfo();
                ini.ChipCode = program.IniInfo.ChipSupports[i].ChipCode;
                ini.ChipName = program.IniInfo.ChipSupports[i].ChipName;
                ini.ChipType = program.IniInfo.ChipSupports[i].ChipType;
                ini.FieldFreqAdaps = new Dictionary<string, bool>();
                foreach (var item in program.IniInfo.ChipSupports[i].FieldFreqAdaps)
                {
                    ini.FieldFreqAdaps.Add(item.Key, item.Value);
                }
                program.ChipSupports.Add(ini);
            }

			if (file != null)
			{
				this.ScanFiles?.Remove(file);
			}

            // TEMP_CONFIG_FILE is deleted and unzipped again for each package, so Config.xml
            // always comes from this package.
            if (Directory.Exists(ApplicationConstants.TEMP_CONFIG_FILE))
            {
                Directory.Delete(ApplicationConstants.TEMP_CONFIG_FILE, true);
            }

            if (ZipUtils.UnZip(program.FilePath, ApplicationConstants.TEMP_CONFIG_FILE))
            {
                // If the package unzips into a folder, Config.xml is read from the first
                // subdirectory. Otherwise it is read from the root. Entries labelled "MCU" and
                // "FPGA" set the matching version and remark.
                string configPath = ApplicationConstants.TEMP_CONFIG_FILE + "\\Config.xml";
                string[] directory = Directory.GetDirectories(ApplicationConstants.TEMP_CONFIG_FILE);
                if (directory != null && directory.Any())
                {
                    configPath = directory[0] + "\\Config.xml";
                }

                DataPackage dataPackage = new DataPackage();
                XmlHelper.DeSerializeData(configPath, ref dataPackage);
                foreach (FileConfigInfo t in dataPackage.FileConfigInfoList)
                {
                    if (t.FileLabel.Equals("MCU"))
                    {
                        program.MCUVersion = t.Version;
                        program.MCUNote = t.Remark;
                    }

                    if (t.FileLabel.Equals("FPGA"))
                    {
                        program.FPGAVersion = t.Version;
                        program.FPGANote = t.Remark;
                    }
                }
            }

            // The entry is added even if unzipping fails, in which case the MCU and FPGA fields
            // are left unset.
            this.ScanFiles?.Add(program);
		}

        /// <summary>
        /// Works out a package's real name and reports whether ScanFilePath already holds an ini
        /// with that name. For an archive, the name is the shared base name of its ini and zip
        /// entries. For a zip, it is the base name of the first file ending in "ini" in its import
        /// subfolder.
        /// </summary>
        public bool JudgeImportFile(string file,out string imageRealName)
		{
            imageRealName = "";
            if (Path.GetExtension(file) == LibCommon.ProgramExtension)
            {
                byte[] imageBytes = File.ReadAllBytes(file);
                List<string> namelist = ZipUtils.DecompressionData(imageBytes).Keys.ToList();
                namelist = namelist.FindAll(c => Path.GetExtension(c) == LibCommon.IniExtension || Path.GetExtension(c) == LibCommon.ZipExtension);
                if (namelist.Count == 2)
                {
                    if (Path.GetFileNameWithoutExtension(namelist[0]) == Path.GetFileNameWithoutExtension(namelist[1]))
                    {
                        string name = Path.GetFileNameWithoutExtension(namelist[0]);
                        string extension1 = Path.GetExtension(namelist[0]);
                        string extension2 = Path.GetExtension(namelist[1]);
                        if ((extension1 == LibCommon.ZipExtension && extension2 == LibCommon.IniExtension) || (extension2 == LibCommon.ZipExtension && extension1 == LibCommon.IniExtension))
                        {
                            imageRealName = name;
                        }
                    }
                }
            }

            if (Path.GetExtension(file) == LibCommon.ZipExtension)
            {
                string iniFolder = Path.Combine(ApplicationConstants.PROGRAM_IMPORT_FOLDER, Path.GetFileNameWithoutExtension(file));
                string[] iniFiles = Directory.GetFiles(iniFolder);
                string inifile = Path.GetFileNameWithoutExtension(iniFiles.AsEnumerable().FirstOrDefault(r => r.EndsWith("ini")));
                imageRealName = inifile;
            }

            string iniPath = Path.Combine(LibCommon.ScanFilePath, imageRealName+LibCommon.IniExtension);
            return File.Exists(iniPath);
        }
    }
}
