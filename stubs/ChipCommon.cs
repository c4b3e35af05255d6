// Stand-in for the maker's ChipCommon assemblies (the chip table and driver-chip plug-ins), which no registry serves.
// A short built-in table of a few real driver and decode chips answers every lookup.
using System;
using System.Collections.Generic;
using ChipCommon.Attributes;
using ChipCommon.Interfaces;

namespace ChipCommon.Model
{
    public class DriverChipInfo
    {
        public int ChipCode { get; set; }
        public byte DriverTypePro { get; set; }
        public string ChipDisplayName { get; set; }

        /// <summary>The code the chip is filed under in a chip group (its own code when it has no group).</summary>
        public int GroupChipCode { get; set; }
    }

    public class DecodeChipInfo
    {
        public int ChipCode { get; set; }
        public int DecodeTypePro { get; set; }
        public string ChipName { get; set; }
        public string ChipConvertName { get; set; }
        public bool Assignable { get; set; }
    }

    public class ArrayChipMarker
    {
        public static ArrayChipMarker Instance { get; } = new ArrayChipMarker();

        private readonly List<DriverChipInfo> driverChips = new List<DriverChipInfo>
        {
            new DriverChipInfo { ChipCode = 1, GroupChipCode = 1, DriverTypePro = 0, ChipDisplayName = "MBI5024" },
            new DriverChipInfo { ChipCode = 20, GroupChipCode = 20, DriverTypePro = 0, ChipDisplayName = "MBI5153" },
            new DriverChipInfo { ChipCode = 61, GroupChipCode = 60, DriverTypePro = 1, ChipDisplayName = "ICN2153" },
            new DriverChipInfo { ChipCode = 62, GroupChipCode = 60, DriverTypePro = 2, ChipDisplayName = "ICN2038S" },
        };

        private readonly List<DecodeChipInfo> decodeChips = new List<DecodeChipInfo>
        {
            new DecodeChipInfo { ChipCode = 0, DecodeTypePro = 0, ChipName = "74HC138", ChipConvertName = "138 decode", Assignable = true },
            new DecodeChipInfo { ChipCode = 1, DecodeTypePro = 0, ChipName = "ICN2012", ChipConvertName = "ICN2012WP", Assignable = true },
            new DecodeChipInfo { ChipCode = 1, DecodeTypePro = 3, ChipName = "RT5957", ChipConvertName = "RT5957", Assignable = false },
        };

        public List<DriverChipInfo> GetChipInfo()
        {
            return driverChips;
        }

        /// <summary>The decode chips a module can be given.</summary>
        public List<DecodeChipInfo> GetDecodeChipInfo()
        {
            return decodeChips.FindAll(c => c.Assignable);
        }

        public List<DecodeChipInfo> GetAllDecodeChipInfo()
        {
            return decodeChips;
        }
    }

    public class AddFrequencyModel
    {
        public float FixedValue { get; set; }
        public float RangeValueMax { get; set; }
    }
}

namespace ChipCommon.Interfaces
{
    using ChipCommon.Model;

    public interface IChipCommon
    {
        List<AddFrequencyModel> FrequencyDefaults { get; }
    }
}

namespace ChipCommon.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ChipPluginAttribute : Attribute
    {
        public ChipPluginAttribute(string chipName)
        {
            ChipName = chipName;
        }

        public string ChipName { get; }
    }
}

namespace ChipCommon.Plugins
{
    using ChipCommon.Model;

    /// <summary>The driver-chip plug-in of the ICN2153, as a cabinet's ChipList holds it.</summary>
    [ChipPlugin("ICN2153")]
    public class ICN2153Chip : IChipCommon
    {
        public List<AddFrequencyModel> FrequencyDefaults { get; set; } = new List<AddFrequencyModel>
        {
            new AddFrequencyModel { FixedValue = 60f },
            new AddFrequencyModel { FixedValue = 120f, RangeValueMax = 240f },
        };
    }
}
