// Stand-in for the maker's Nova.SampleFrameWork assemblies (utilities, packages, logging, WPF grid attributes),
// which no registry serves. Packages are real zip archives (System.IO.Compression), JSON goes through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Nova.SampleFrameWork.Utilities
{
    /// <summary>A receiver-card program's .ini file (JSON).</summary>
    public class ScanCardIni
    {
        public string version { get; set; }
        public string time { get; set; }
        public IniBasicInfo basicInfo { get; set; }
        public IniData data { get; set; }
        public List<IniChipSupport> ChipSupports { get; set; } = new List<IniChipSupport>();
    }

    public class IniBasicInfo
    {
        public string type { get; set; }
    }

    public class IniData
    {
        public string dataVersion { get; set; }
    }

    public class IniChipSupport
    {
        public int ChipCode { get; set; }
        public string ChipName { get; set; }
        public string ChipType { get; set; }
        [XmlIgnore]
        public Dictionary<string, bool> FieldFreqAdaps { get; set; } = new Dictionary<string, bool>();
    }

    /// <summary>Entry names and contents of zip archives.</summary>
    internal static class ZipArchives
    {
        public static Dictionary<string, byte[]> Read(byte[] data, Encoding encoding = null)
        {
            var result = new Dictionary<string, byte[]>();
            try
            {
                using (var archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read, false, encoding ?? Encoding.UTF8))
                {
                    foreach (var entry in archive.Entries.Where(e => !string.IsNullOrEmpty(e.Name)))
                    {
                        using (var stream = entry.Open())
                        using (var buffer = new MemoryStream())
                        {
                            stream.CopyTo(buffer);
                            result[entry.FullName] = buffer.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                result.Clear();
            }
            return result;
        }

        public static byte[] Write(IEnumerable<KeyValuePair<string, byte[]>> entries, Encoding encoding = null)
        {
            using (var buffer = new MemoryStream())
            {
                using (var archive = new ZipArchive(buffer, ZipArchiveMode.Create, true, encoding ?? Encoding.UTF8))
                {
                    foreach (var pair in entries)
                    {
                        using (var stream = archive.CreateEntry(pair.Key).Open())
                        {
                            stream.Write(pair.Value, 0, pair.Value.Length);
                        }
                    }
                }
                return buffer.ToArray();
            }
        }
    }

    /// <summary>
    /// Writes a Nova cabinet package (.zlp, .ncf): a manifest.json naming one inner zip of type cabinetConfig
    /// for each .rcfgx2 file, which holds that file and the files whose names begin with its name.
    /// </summary>
    internal static class CabinetPackageWriter
    {
        public static void Write(IEnumerable<string> files, string outPath)
        {
            var all = files.ToList();
            var entries = new List<KeyValuePair<string, byte[]>>();
            var listed = new List<NcfPackageUtils.PackageFile>();
            var names = all.Where(f => Path.GetExtension(f) == ".rcfgx2").Select(Path.GetFileNameWithoutExtension).ToList();
            // a file belongs to the cabinet whose name is the longest beginning of the file's name
            Func<string, string> owner = f => names.Where(n => Path.GetFileName(f).StartsWith(n)).OrderByDescending(n => n.Length).FirstOrDefault();
            foreach (string name in names)
            {
                var inner = all.Where(f => owner(f) == name)
                    .Select(f => new KeyValuePair<string, byte[]>(Path.GetFileName(f), File.ReadAllBytes(f)));
                entries.Add(new KeyValuePair<string, byte[]>(name + ".zip", ZipArchives.Write(inner)));
                listed.Add(new NcfPackageUtils.PackageFile { type = "cabinetConfig", file = name + ".zip" });
            }
            var root = new NcfPackageUtils.NcfPackageRoot
            {
                formatVersion = 2,
                cabinetPackage = new NcfPackageUtils.CabinetPackage
                {
                    description = new NcfPackageUtils.PackageDescription { date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), packName = Path.GetFileNameWithoutExtension(outPath) },
                    files = listed
                }
            };
            entries.Add(new KeyValuePair<string, byte[]>("manifest.json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(root))));
            File.WriteAllBytes(outPath, ZipArchives.Write(entries));
        }
    }

    public static class NcfPackageUtils
    {
        /// <summary>The entries of an .ncp or .zlp package; both are plain zip archives here.</summary>
        public static Dictionary<string, byte[]> DecompressionData(byte[] data, bool isNcp)
        {
            return ZipArchives.Read(data);
        }

        public enum CabinetFileStatusNew
        {
            [Description("未完成")]
            Incomplete = 0,
            [Description("待发布")]
            PendingRelease,
            [Description("已发布")]
            Released,
            [Description("半成品")]
            NotComplete
        }

        public class BaseInfo
        {
            public string name { get; set; }
            public string Status { get; set; }
            public string icType { get; set; }
            public string decodeType { get; set; }
            public string maxFrameRate { get; set; }
            public string luminance { get; set; }
            public string ClientOrderNo { get; set; }
            public CabinetFileStatusNew NewStatus { get; set; }
            public PhysicalProperies physicalProperies { get; set; }
            public int FreVerionEnum { get; set; }
            public byte[] CabinetConfigGuid { get; set; }
            public bool GuidEnabled { get; set; }
        }

        public class PhysicalProperies
        {
            public string shape { get; set; }
            public string shapeOrientation { get; set; }
            public Dimensions dimensions { get; set; }
        }

        public class Dimensions
        {
            public int width { get; set; }
            public int height { get; set; }
            public int horizontalPixels { get; set; }
            public int verticalPixels { get; set; }
            public int horizontalLDMs { get; set; }
            public int verticalLDMs { get; set; }
            public string PointInterval { get; set; }
        }

        public class CfgRoot
        {
            public BaseInfo baseInfo { get; set; }
        }

        public class NcfPackageRoot
        {
            public int formatVersion { get; set; }
            public CabinetPackage cabinetPackage { get; set; }
        }

        public class CabinetPackage
        {
            public PackageDescription description { get; set; }
            public List<PackageFile> files { get; set; } = new List<PackageFile>();
        }

        public class PackageDescription
        {
            public string version { get; set; }
            public string date { get; set; }
            public string issue { get; set; }
            public string organization { get; set; }
            public string packName { get; set; }
        }

        public class PackageFile
        {
            public string type { get; set; }
            public string file { get; set; }
        }
    }

    public static class NcfFileUtils
    {
        public class FileListItem
        {
            public string filename { get; set; }
            public string fileFullName { get; set; }
            public string source { get; set; }
            public string version { get; set; }
        }

        /// <summary>Writes the files into an .ncf cabinet package.</summary>
        public static bool WriteToNcf(List<FileListItem> files, string outPath)
        {
            try
            {
                CabinetPackageWriter.Write(files.Select(f => f.fileFullName), outPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class JsonUtils
    {
        public static T ToObject<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json?.TrimStart('\uFEFF'));
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }

    /// <summary>One file of a screen (.cdscr) archive.</summary>
    public class ScreenFileData
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }

    public static class ZipUtils
    {
        public static Dictionary<string, byte[]> DecompressionData(byte[] data, string password = null, Encoding encoding = null)
        {
            return ZipArchives.Read(data, encoding);
        }

        public static bool UnZip(string zipFile, string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
                ZipFile.ExtractToDirectory(zipFile, directory);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static List<ScreenFileData> DecompressionScreenData(byte[] data, string password, Encoding encoding)
        {
            return ZipArchives.Read(data, encoding).Select(p => new ScreenFileData { FileName = p.Key, Data = p.Value }).ToList();
        }

        public static byte[] CompressionScreenData(List<ScreenFileData> files, string password, int level, Encoding encoding)
        {
            return ZipArchives.Write(files.Select(f => new KeyValuePair<string, byte[]>(f.FileName, f.Data)), encoding);
        }
    }

    public static class StringUtils
    {
        public static string[] Split(string text, string separator)
        {
            return text.Split(new[] { separator }, StringSplitOptions.None);
        }

        public static bool IsNullOrWhiteSpace(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }
    }

    public static class EnumExtensions
    {
        /// <summary>The enum member's [Description], else its name.</summary>
        public static string Description(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute?.Description ?? value.ToString();
        }
    }

    public static class EnumerableExtensions
    {
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}

namespace Nova.SampleFrameWork.Log
{
    public class DefaultLogger
    {
        public static DefaultLogger Instance { get; } = new DefaultLogger();

        public void Log(string source, string message)
        {
            try
            {
                Console.Error.WriteLine("[{0}] {1}", source, message);
            }
            catch (Exception)
            {
            }
        }
    }
}

namespace Nova.SampleFrameWork.UI.Wpf
{
    /// <summary>None is invented (the attribute's default).</summary>
    public enum GenerateToDataGridColumnOptions { None = 0, CheckBoxColumn, DefinedTemplate }

    public enum EnumDefinedTemplateColumnTypes { None = 0, ChipInfo, CabinetLibInfo }
}

namespace Nova.SampleFrameWork.UI.Wpf.Attributes
{
    using Nova.SampleFrameWork.UI.Wpf;

    /// <summary>Marks a property as a data-grid column of the tool's window; the window is not part of this library.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NovaGenDataGridColumnAttribute : Attribute
    {
        public NovaGenDataGridColumnAttribute(string header, bool visible, int width, GenerateToDataGridColumnOptions option = GenerateToDataGridColumnOptions.None)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NovaDefinedTemplateColumnTypeAttribute : Attribute
    {
        public NovaDefinedTemplateColumnTypeAttribute(EnumDefinedTemplateColumnTypes type)
        {
        }
    }
}

namespace Nova.SampleFrameWork.UI.Wpf.Controls
{
    internal static class Anchor { }
}
