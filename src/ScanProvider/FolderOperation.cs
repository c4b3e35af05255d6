/*
 * Loads and saves the folder tree used to group scanned programs, stored as UTF-8 JSON at the
 * folder configuration path.
 */
namespace PDLayer.LibManage.ScanProvider
{
    using Common.Public.Models;
    using Commom.Helper;
    using ProgramInfo.Entity;
    using System;
    using PDLayer.LibManage.ScanProvider;
    using GalaSoft.MvvmLight.Ioc;
    using Nova.DMLayer.Common;
    using Nova.DMLayer.Object.ScanBoard;
    using Nova.LCT.GigabitSystem.HardwareUpdate;
    using Nova.SampleFrameWork.UI.Wpf;
    using Nova.SampleFrameWork.UI.Wpf.Controls;
    using Nova.SampleFrameWork.Utilities;
    using Common.Log;
    using System.Windows;

    public class FolderOperation
    {
        private TreeViewModel _folders;
        public TreeViewModel Folders { get => _folders; set => _folders = value; }

        /// <summary>
        /// If the file cannot be read, a default tree is built and saved at once: a root named All
        /// with one localized new-folder child. The root Id is first set to "0" and then replaced
        /// by a new GUID, so each default tree gets a fresh root Id.
        /// </summary>
        public void Load()
        {
            //读取文件夹
            string strResult= "";
            if (FileHelper.ReadFile(LibCommon.ScanFileFolderConfigPath,System.Text.Encoding.UTF8,out strResult))
            {
                Folders =  JsonHelper.FromJson<TreeViewModel>(strResult);
            }
            else
            {
                Folders = new TreeViewModel { Name="All",Id="0"};
                //添加一个文件夹
                var newFolder = new TreeViewModel();
                //程序文件UUID
                Folders.Id = Guid.NewGuid().ToString();
                
                //向文件下添加名为新文件夹的子文件夹
                newFolder.Name = LangStrResource.ModeBase.GetLangStrEx("新建文件夹", "folder_NewFolder");
                newFolder.Id = Guid.NewGuid().ToString();
                Folders.Children.Add(newFolder);
                this.SaveProgramFileFolderConfig();
            }
        }

        /// <summary>
        /// Serializes the whole tree and overwrites the file; call this after any change to
        /// Folders.
        /// </summary>
        public void SaveProgramFileFolderConfig()
        {
            JsonHelper.ToSaveFromJson(JsonHelper.ToJson(Folders, false), LibCommon.ScanFileFolderConfigPath);
        }
    }
}
