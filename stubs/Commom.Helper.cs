// Stand-in for the maker's Commom.Helper assembly (JSON, file and XML helpers, cabinet hub mapping),
// which no registry serves. JSON through Newtonsoft.Json, XML through XmlSerializer.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ScanBoard;

namespace Commom.Helper
{
    public static class JsonHelper
    {
        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static string ToJson(object value, bool indented)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }

        public static void ToSaveFromJson(string json, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json, Encoding.UTF8);
        }
    }

    public static class FileHelper
    {
        public static bool ReadFile(string path, Encoding encoding, out string content)
        {
            content = string.Empty;
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                content = File.ReadAllText(path, encoding);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class XmlHelper
    {
        public static bool DeSerializeData<T>(string path, ref T data)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    data = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class CabinetInfoHelper
    {
        /// <summary>
        /// One hub mapping per data group of the cabinet: address = data group + 1,
        /// connector (JX, 1-based) = the data group's place among connectors of <paramref name="dgCount"/> groups each.
        /// </summary>
        public void UpdataHubMapping(int dgCount, ref ReceiverCard card, bool reset)
        {
            var groups = card.ConstData.CabinetConstructionInfo.ModuleInfos
                .SelectMany(m => m.ModuleGroupInfoArr).Select(g => g.DataGroupInCabinet).Distinct().OrderBy(g => g);
            card.VarData.HubMappingInfos = groups
                .Select(g => new HubMappingInfo { CurrentAddress = g + 1, JXIndex = g / Math.Max(dgCount, 1) + 1 }).ToList();
        }
    }
}
