/*
 * Deletes program files from disk and keeps the shared scan list consistent by dropping removed
 * .zip entries and renumbering the rest; the list passed to the constructor is the one that gets
 * mutated.
 */
namespace PDLayer.LibManage.ScanProvider
{ 
    using ProgramInfo.Entity;
    using System.Collections.Generic;
    using System.IO;

    public class DeleteOperation
    {
        private List<ProgramFile> ScanFiles;
        public DeleteOperation(List<ProgramFile> scanFiles)
        {
            this.ScanFiles = scanFiles;
        }
        /// <summary>
        /// Returns false and deletes nothing when the scan list is null or empty. Missing paths are
        /// skipped silently, and only .zip paths update the list.
        /// </summary>
        public bool DeleteFile(List<string> filesPath)
        {
            if (this.ScanFiles?.Count > 0)
            {
                foreach (string f in filesPath)
                {
                    if (File.Exists(f))
                        File.Delete(f);
                    if (Path.GetExtension(f)==LibCommon.ZipExtension)
                    {
                        DelMemoryByFilePath(f);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        private void DelMemoryByFilePath(string filePath)
        {
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            ProgramFile lib = this.ScanFiles.Find(c => c.FileName == fileName);
            if (lib != null)
            {
                this.ScanFiles.Remove(lib);
            }
            // Closes the gap in numbering: with entries numbered 1, 2 and 3, removing 2 turns 3
            // into 2. Nothing is renumbered when no entry matched.
            for (int i = 0; i < this.ScanFiles?.Count; i++)
            {
                if (lib != null)
                {
                    if (this.ScanFiles[i].Number > lib.Number)
                    {
                        this.ScanFiles[i].Number--;
                    }
                }
            }
        }
    }
}
