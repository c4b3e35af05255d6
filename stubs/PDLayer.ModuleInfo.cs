// Stand-in for the maker's PDLayer.ModuleInfo assembly (LCT .module files, chip support, irregular modules),
// which no registry serves. A .module is the module's XML (XmlSerializer); chip support answers from the chip table.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ChipCommon.Model;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Module;

namespace PDLayer.ModuleInfo
{
    public static class ModuleXml
    {
        public static bool DeserializeXml(string path, ref LEDModuleObject module)
        {
            try
            {
                return DeserializeXml(File.ReadAllBytes(path), ref module);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DeserializeXml(byte[] data, ref LEDModuleObject module)
        {
            try
            {
                module = (LEDModuleObject)new XmlSerializer(typeof(LEDModuleObject)).Deserialize(new MemoryStream(data));
                return module != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class ModuleHelper
    {
        /// <summary>Whether the driver chip is in the chip table.</summary>
        public static bool IsSupportCurrentChip(ModuleChipType chipType, byte driverTypePro)
        {
            ModuleChipType.ConvertGroupChipId(chipType.ChipCode, driverTypePro, out int code, out byte type);
            return ArrayChipMarker.Instance.GetChipInfo().Any(c => c.ChipCode == code && c.DriverTypePro == type);
        }
    }

    public static class ModuleUtil
    {
        /// <summary>
        /// The irregular form of a module. This stand-in holds no per-point layout to convert,
        /// so the module comes back as it is.
        /// </summary>
        public static LEDModuleObject ConvertRegularModuleToIrRegularModule(LEDModuleObject module)
        {
            return module;
        }
    }
}
