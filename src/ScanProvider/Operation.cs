/*
 * Provides one process-wide, lazily created facade over the program library. On first use it
 * initializes paths, loads folders, and then loads the files of the first top-level folder. Each
 * operation wraps fileOp.ScanFiles in a short-lived import, export or delete helper, so their
 * changes land in that shared list. UpdateScanFileConfigFile saves the list.
 */
using Common.Params;
using Common.Public.Models;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using ProgramInfo.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace PDLayer.LibManage.ScanProvider
{
    public class Operation
    {
        private static readonly object syncRoot = new object();

        public FileOperation fileOp { get; set; } = new FileOperation();

        public FolderOperation FolderOp { get; private set; } = new FolderOperation();

        private Operation()
        {
            LibCommon.InitProgaramFilePath();
            FolderOp.Load();
            // Folders load first because the file load is given the first top-level folder's id,
            // which may be null when there are no folders.
            fileOp.Load(FolderOp.Folders.Children.ElementAtOrDefault(0)?.Id);
        }

        private static Operation instance;
        public static Operation GetInstance()
        {
            // With double-checked locking, the constructor runs once even when several threads
            // call this first, and later calls skip the lock.
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new Operation();
                    }
                }
            }

            return instance;
        }

        public bool Improt(string[] fileName, out string error, bool canExsit = true, bool isCheckRepeat = true,string folderId = null)
        {
            ImportOperation importOp = new ImportOperation(this.fileOp.ScanFiles);
            return importOp.Improt(fileName, out error, canExsit, isCheckRepeat,folderId);
        }

        public ObservableCollection<Program> GetPrograms(List<ProgramFile> filesInfo)
        {
            ImportOperation importOp = new ImportOperation(this.fileOp.ScanFiles);
            return importOp.GetPrograms(filesInfo);
        }

        public string GetMarkProgram()
        {
            return fileOp.MarkProgram;
        }

        /// <summary>
        /// Uses the same order as the constructor, so file entries are reloaded for the current
        /// first folder.
        /// </summary>
        public void Reload()
        {
            FolderOp.Load();
            fileOp.Load(FolderOp.Folders.Children.ElementAtOrDefault(0)?.Id);
        }

        /// <summary>
        /// 判断文件是否存在 是否创建 导入窗口 文件存在提示
        /// </summary>
        public bool JudgeImportFile(string file, out string imageRealName)
		{
            ImportOperation imp = new ImportOperation(this.fileOp.ScanFiles);
            return imp.JudgeImportFile(file, out   imageRealName);
		}

        //导入数据文件
        public void SaveProgramData(System.Collections.Generic.Dictionary<string, Byte[]> dic,
          System.Collections.Generic.HashSet<string> hsFile, string dirFullName,
          out System.Collections.Generic.List<string> listImportSuccess, out System.Collections.Generic.List<string> listImportFaild)
        {
            listImportSuccess = new System.Collections.Generic.List<string>();
            listImportFaild = new System.Collections.Generic.List<string>();
            // Only names in hsFile that also exist in dic are handled. Each one is written into
            // dirFullName under its own file name. If a file is already there, nothing is written
            // and the name is reported as failed.
            foreach (var item in from n in hsFile
                                 where dic.ContainsKey(n)
                                 select n)
            {
                var iniFullName = System.IO.Path.Combine(dirFullName, Path.GetFileName(item));
                if (!System.IO.File.Exists(iniFullName))
                {
                    System.IO.File.WriteAllBytes(iniFullName, dic[item]);
                    listImportSuccess.Add(item);
                }
                else
                {
                    listImportFaild.Add(item);
                }
                // A zip with the same base name is written only if dic has it and dirFullName does
                // not. It is then registered using the ini at iniFullName, which may be a file
                // that was already on disk. Its folder and remark are resolved inside
                // AddProgramFile.
                string fileSameNameIni = Path.GetFileNameWithoutExtension(item)+LibCommon.ZipExtension;
                string ImportZip = Path.Combine(dirFullName, fileSameNameIni);
                if (dic.ContainsKey(fileSameNameIni) && !File.Exists(ImportZip))
                {
                    File.WriteAllBytes(ImportZip, dic[fileSameNameIni]);
					ImportOperation importOp = new ImportOperation(this.fileOp.ScanFiles);
					var programFile = fileOp.ScanFiles.FirstOrDefault(f => f.FilePath.Contains(fileSameNameIni));
                    string folderId = programFile?.FolderId ?? FolderOp.Folders.Children.ElementAtOrDefault(0)?.Id;
					string remark = programFile?.Remark ?? "";
					importOp.AddProgramFile(ImportZip, IniOperation.GetIniInfo(iniFullName));
				}
				
            }
        }

        public bool ExportFile(ProgramFile programFile,string outFilePath)
		{
			ExportOperation exportOp = new ExportOperation(this.fileOp.ScanFiles);
            return exportOp.ExportFile(programFile, outFilePath);
		}

		public bool DeleteFile(List<string> filesPath)
		{
            DeleteOperation deleteOp = new DeleteOperation(this.fileOp.ScanFiles);
            return deleteOp.DeleteFile(filesPath);
		}

        public void UpdateScanFileConfigFile()
        {
            // Changes made through the helpers stay in memory until this is called.
            fileOp.SaveProgramFileConfig();
        }
    }
}
