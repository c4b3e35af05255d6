// Stand-in for the maker's PDLayer.License assembly (its zip packaging of library files), which no registry serves.
// Real zip archives through System.IO.Compression; archives are extracted flat into the target folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Nova.SampleFrameWork.Utilities;

namespace PDLayer.License
{
    public static class ZipOpreration
    {
        /// <summary>Plain (0) is invented: a plain zip; Nova is a Nova cabinet package (.zlp).</summary>
        public enum ZlpType { Plain = 0, Nova = 1 }

        public static bool DecompressFile(string file, string directory, string password = null)
        {
            try
            {
                return Extract(File.ReadAllBytes(file), directory);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DecompressFileBytes(byte[] data, string fileName, string directory, string password)
        {
            return Extract(data, directory);
        }

        /// <summary>Packs the files into a Nova cabinet package, or into a zip of the files by their names.</summary>
        public static bool CompressFile(string[] files, string baseDirectory, string outFile, ZlpType type)
        {
            try
            {
                if (type == ZlpType.Nova)
                {
                    CabinetPackageWriter.Write(files, outFile);
                }
                else
                {
                    File.WriteAllBytes(outFile, ZipArchives.Write(files.Select(f => new KeyValuePair<string, byte[]>(Path.GetFileName(f), File.ReadAllBytes(f)))));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool Extract(byte[] data, string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
                using (var archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (var entry in archive.Entries.Where(e => !string.IsNullOrEmpty(e.Name)))
                    {
                        entry.ExtractToFile(Path.Combine(directory, entry.Name), true);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
