/*
 * Keeps the list of NCP naming rules and builds name parts from a receiver card. The static
 * constructor starts a background load that reads each JSON rule file in
 * LibCommon.NCP_NAMERULE_PATH. The load puts a fixed default rule with Id "1" first and the stored
 * rules after it, newest first, then writes the editable rules to
 * LibCommon.NCP_NAMERULE_SETTINGFILE. Saving or removing a rule changes its file and the in-memory
 * list under _globalReadLock, and SaveAndReload then rebuilds the list from disk. GetName maps
 * each rule item type to one getter that reads the card's data.
 */
using ChipCommon.Attributes;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Log;
using Newtonsoft.Json;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.ScanBoard.Mode;
using PDLayer.LibManage.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PDLayer.LibManage.Provider
{
    /// <summary>
    /// 命名规则管理
    /// </summary>
    public static class NameRuleProvider
    {
        /// <summary>
        /// Guards loading and every in-memory change to _ncpNameRules, so the background load, the
        /// lazy getter and save/remove do not rebuild or edit the list at the same time.
        /// </summary>
        private static object _globalReadLock;

        /// <summary>
        /// After any load this list always holds at least the default rule, so an empty list only
        /// occurs before the first load.
        /// </summary>
        private static List<NcpNameRule> _ncpNameRules;

        public static List<NcpNameRule> NcpNameRules
        {
            // Double-checked lock: if the background load started by the static constructor has
            // not finished, the first caller loads synchronously. The second check keeps a load
            // that finished while this caller was waiting from running again.
            get
            {
                if (_ncpNameRules == null || !_ncpNameRules.Any())
                {
                    lock (_globalReadLock)
                    {
                        if (_ncpNameRules == null || !_ncpNameRules.Any())
                        {
                            LoadConifg();
                        }
                    }
                }
                return _ncpNameRules;
            }
            private set
            {
                _ncpNameRules = value;
            }
        }

        /// <summary>
        /// The lock object must exist before LoadConifgAsync runs, because its task locks on it at
        /// once.
        /// </summary>
        static NameRuleProvider()
        {
            _globalReadLock = new object();
            LoadConifgAsync();
        }

        /// <summary>
        /// The load runs under the lock, but SaveConifg runs after the lock is released and reads
        /// the list again through NcpNameRules.
        /// </summary>
        public static void LoadConifgAsync()
        {
            Task.Factory.StartNew(() =>
            {
                lock (_globalReadLock)
                {
                    if (_ncpNameRules == null || !_ncpNameRules.Any())
                    {
                        LoadConifg();
                    }
                }
                SaveConifg();
            });
        }

        private static void LoadConifg()
        {
            // Creating the folder first lets Directory.GetFiles in LoadNcpNameRuleItems run on a
            // fresh install without throwing.
            if (!Directory.Exists(LibCommon.NCP_NAMERULE_PATH))
            {
                Directory.CreateDirectory(LibCommon.NCP_NAMERULE_PATH);
            }
            // Replaces the whole list, so items added in memory but not written to disk are
            // dropped.
            NcpNameRules = LoadNcpNameRuleItems();
        }

        private static List<NcpNameRule> LoadNcpNameRuleItems()
        {
            // Only the top folder is scanned. The default rule is always index 0 and is built in
            // code, never read from a file.
            string[] files = Directory.GetFiles(LibCommon.NCP_NAMERULE_PATH, "*", SearchOption.TopDirectoryOnly);
            List<NcpNameRule> rules = new List<NcpNameRule>() { InitDefaultRule() };
            List<NcpNameRuleDetail> details = new List<NcpNameRuleDetail>();
            foreach (string file in files)
            {
                // The match is on an upper-cased extension containing "NCPR", so ".ncpr", ".NCPR"
                // and longer extensions that contain those letters all pass.
                if (!Path.GetExtension(file).ToUpper().Contains("NCPR"))
                {
                    continue;
                }
                try
                {
                    string content = File.ReadAllText(file);
                    // An empty file is deleted so that it is skipped on later loads as well.
                    if (string.IsNullOrEmpty(content))
                    {
                        File.Delete(file);
                        continue;
                    }
                    NcpNameRuleDetail detail = JsonConvert.DeserializeObject<NcpNameRuleDetail>(content);
                    details.Add(detail);
                }
                catch (Exception ex)
                {
                    // A file that cannot be read or parsed is deleted and logged, and the scan
                    // moves on to the next file.
                    File.Delete(file);
                    LogHelper.WriteLog("NameRuleProvider.LoadNcpNameRuleItems", ex, ErrLevel.Error, PathEnum.LibManage);
                }
            }
            // Newest AddDate first. For example, rules added on day 3 and day 5 list as the day-5
            // rule, then the day-3 rule, both after the default rule.
            details = details.OrderByDescending(o => o.AddDate).ToList();
            foreach (NcpNameRuleDetail detail in details)
            {
                rules.Add(detail);
            }
            return rules;
        }

        /// <summary>
        /// The built-in rule uses Id "1" and Editable false, which are the two checks that keep it
        /// from being saved, written or deleted. Its name comes from the language resource key, and
        /// its five parts run from manufacturer to export date.
        /// </summary>
        private static NcpNameRuleDetail InitDefaultRule()
        {
            return new NcpNameRuleDetail()
            {
                Id = "1",
                Editable = false,
                RuleName = LangStrResource.ModeBase.GetLangStrEx("CabinetStr_DefaultRuleName", "CabinetStr_DefaultRuleName"),
                Rules = new List<NcpNameRuleItem>()
                {
                    new NcpNameRuleItem() { Number = 1, ItemType = NcpNameRuleItemType.Manufacturer },
                    new NcpNameRuleItem() { Number = 2, ItemType = NcpNameRuleItemType.CabinetName },
                    new NcpNameRuleItem() { Number = 3, ItemType = NcpNameRuleItemType.RevisionNo },
                    new NcpNameRuleItem() { Number = 4, ItemType = NcpNameRuleItemType.ResolutionRatio },
                    new NcpNameRuleItem() { Number = 5, ItemType = NcpNameRuleItemType.ExportNcpDate }
                }
            };
        }

        public static void SaveConifgAsync()
        {
            Task.Factory.StartNew(() =>
            {
                SaveConifg();
            });
        }

        /// <summary>
        /// When the list holds only the default rule (Count 1) or is null, the settings file is
        /// deleted instead of written. Otherwise it gets a JSON array of the editable rules other
        /// than Id "1".
        /// </summary>
        private static void SaveConifg()
        {
            try
            {
                List<NcpNameRule> rules = NcpNameRules?.OfType<NcpNameRule>()?.ToList();
                if (!(rules?.Count > 1))
                {
                    File.Delete(LibCommon.NCP_NAMERULE_SETTINGFILE);
                    return;
                }
                File.WriteAllText(LibCommon.NCP_NAMERULE_SETTINGFILE, JsonConvert.SerializeObject(rules.Where(w => w.Editable && w.Id != "1")), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("NameRuleProvider.SaveConifg", ex, ErrLevel.Error, PathEnum.LibManage);
            }
        }

        /// <summary>
        /// Holding the lock across both steps means no other caller sees the list between the write
        /// and the reload.
        /// </summary>
        public static void SaveAndReload()
        {
            lock (_globalReadLock)
            {
                SaveConifg();
                LoadConifg();
            }
        }

        /// <summary>
        /// Returns false for a null detail, a non-editable detail or the default Id. Otherwise it
        /// writes the detail to "&lt;Id&gt;.ncpr", so saving an existing Id overwrites its file.
        /// </summary>
        public static bool SaveNcpRuleNameItem(NcpNameRuleDetail detail)
        {
            if (detail?.Editable != true || detail?.Id == "1")
            {
                return false;
            }
            try
            {
                if (!Directory.Exists(LibCommon.NCP_NAMERULE_PATH))
                {
                    Directory.CreateDirectory(LibCommon.NCP_NAMERULE_PATH);
                }
                if (detail.Id == "1")
                {
                    return false;
                }
                string filePath = Path.Combine(LibCommon.NCP_NAMERULE_PATH, detail.Id + ".ncpr");
                File.WriteAllText(filePath, JsonConvert.SerializeObject(detail));
                lock (_globalReadLock)
                {
                    // This in-memory add is replaced straight after by SaveAndReload, which
                    // reloads the rule from the file just written.
                    NcpNameRules.Add(detail);
                }
                // Any exception from the write or the reload is logged and reported as false, even
                // if the file was already written.
                SaveAndReload();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("NameRuleProvider.SaveNcpRuleNameItem", ex, ErrLevel.Error, PathEnum.LibManage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each rule is handled in turn: its file is deleted, it is removed from the list, and the
        /// list is saved and reloaded. The first failure returns false and leaves the earlier
        /// removals in place. A null or empty list returns false.
        /// </summary>
        public static bool RemoveNcpRuleNameItems(List<NcpNameRuleDetail> details)
        {
            if (details == null || !details.Any())
            {
                return false;
            }
            foreach (NcpNameRuleDetail detail in details)
            {
                try
                {
                    if (!Directory.Exists(LibCommon.NCP_NAMERULE_PATH))
                    {
                        Directory.CreateDirectory(LibCommon.NCP_NAMERULE_PATH);
                    }
                    // The default rule has no file and is skipped silently, so a list holding only
                    // it still returns true.
                    if (detail.Id == "1")
                    {
                        continue;
                    }
                    string filePath = Path.Combine(LibCommon.NCP_NAMERULE_PATH, detail.Id + ".ncpr");
                    File.Delete(filePath);
                    lock (_globalReadLock)
                    {
                        NcpNameRules.Remove(detail);
                    }
                    SaveAndReload();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("NameRuleProvider.SaveNcpRuleNameItem", ex, ErrLevel.Error, PathEnum.LibManage);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An item type with no case returns "". Exceptions thrown by any getter, for example from
        /// a null card in a getter that does not null-check, are logged and also give "".
        /// </summary>
        public static string GetName(NcpNameRuleItemType itemType, ReceiverCard receiverCard)
        {
            try
            {
                switch (itemType)
                {
                    case NcpNameRuleItemType.Manufacturer:
                        return GetManufacturer(receiverCard);
                    case NcpNameRuleItemType.CabinetName:
                        return GetCabinetName(receiverCard);
                    case NcpNameRuleItemType.CabinetSize:
                        return GetCabinetSize(receiverCard);
                    case NcpNameRuleItemType.ResolutionRatio:
                        return GetResolutionRatio(receiverCard);
                    case NcpNameRuleItemType.ClientOrderNo:
                        return GetClientOrderNo(receiverCard);
                    case NcpNameRuleItemType.RevisionNo:
                        return GetRevisionNo(receiverCard);
                    case NcpNameRuleItemType.DriverIC:
                        return GetDriverIC(receiverCard);
                    case NcpNameRuleItemType.ScanCount:
                        return GetScanCount(receiverCard);
                    case NcpNameRuleItemType.ViewRefreshRate:
                        return GetViewRefreshRate(receiverCard);
                    case NcpNameRuleItemType.GrayScale:
                        return GetViewGrayScale(receiverCard);
                    case NcpNameRuleItemType.MaxFrameRate:
                        return GetMaxFrameRate(receiverCard);
                    case NcpNameRuleItemType.PeakBrightness:
                        return GetPeakBrightness(receiverCard);
                    case NcpNameRuleItemType.ExportNcpDate:
                        // Local time as 14 digits: year, month, day, hour (24-hour), minute and
                        // second.
                        return DateTime.Now.ToString("yyyyMMddHHmmss");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("NameRuleProvider.GetPeakBrightness", ex, ErrLevel.Error, PathEnum.LibManage);
            }
            return "";
        }

        public static string GetPeakBrightness(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CabinetConstructionInfo?.Luminance.ToString() ?? "";
        }

        /// <summary>
        /// Uses only the first chip and that chip's last frequency default, returning the larger of
        /// its fixed value and range maximum. For example, FixedValue 60 and RangeValueMax 120 give
        /// "120". A first chip that is null or not IChipCommon gives "".
        /// </summary>
        public static string GetMaxFrameRate(ReceiverCard receiverCard)
        {
            object chip = receiverCard.ChipList.FirstOrDefault();
            if (chip == null)
            {
                return "";
            }
            IChipCommon chipCommon = chip as IChipCommon;
            if (chipCommon == null)
            {
                return "";
            }
            AddFrequencyModel frequency = chipCommon.FrequencyDefaults?.LastOrDefault();
            return Math.Max(frequency?.FixedValue ?? 0f, frequency?.RangeValueMax ?? 0f).ToString();
        }

        public static string GetViewGrayScale(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CapabilityParam?.GrayDepth.ToString() ?? "";
        }

        public static string GetViewRefreshRate(ReceiverCard receiverCard)
        {
            return "";
        }

        public static string GetScanCount(ReceiverCard receiverCard)
        {
            // Only the first module's scan type is used, written as the enum's integer value.
            ModuleScanType? scanType = receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos?.FirstOrDefault()?.ScanType;
            // Unlike the other getters, a missing value gives "0" rather than "".
            return scanType.HasValue ? ((int)scanType.Value).ToString() : "0";
        }

        public static string GetDriverIC(ReceiverCard receiverCard)
        {
            // When ModuleDecodeTypePro is above 0, the name comes from the NCP space. Otherwise it
            // comes from the ChipPluginAttribute on the first chip's runtime type, or is "" if
            // that type has none.
            if (receiverCard.ConstData.CabinetConstructionInfo?.ModuleDecodeTypePro > 0)
            {
                return receiverCard.NcpSpace.DriverICName;
            }
            object attribute = receiverCard.ChipList?.FirstOrDefault()?.GetType()?.GetCustomAttributes(typeof(ChipPluginAttribute), false)?.FirstOrDefault();
            if (attribute == null)
            {
                return "";
            }
            return (attribute as ChipPluginAttribute).ChipName;
        }

        public static string GetRevisionNo(ReceiverCard receiverCard)
        {
            // Only the first revision entry is used. A pulishType of 0 gives the "B" prefix and
            // any other value gives "R", so revision 3 with type 0 becomes "B3".
            if (receiverCard.RevisionInfos != null && receiverCard.RevisionInfos.Any())
            {
                RevisionInfo revisionInfo = receiverCard.RevisionInfos.FirstOrDefault();
                return revisionInfo.pulishType == 0 ? "B" + revisionInfo.revision : "R" + revisionInfo.revision;
            }
            // With no revision info, the NCP modified version byte is used. Both 0 and a missing
            // value give "".
            byte version = (receiverCard?.NcpSpace?.NcpModifiedVerSion).GetValueOrDefault();
            return version == 0 ? "" : version.ToString();
        }

        public static string GetClientOrderNo(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CabinetConstructionInfo?.FilePropertySet?.ClientOrderNo ?? "";
        }

        public static string GetManufacturer(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CabinetConstructionInfo?.FilePropertySet?.Manufacturer ?? "";
        }

        public static string GetCabinetName(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CabinetConstructionInfo?.FilePropertySet?.Name ?? "";
        }

        public static string GetCabinetSize(ReceiverCard receiverCard)
        {
            string width = receiverCard?.ConstData?.CabinetConstructionInfo?.PropertySet?.WidthPhysicalSize?.ToString() ?? "";
            string height = receiverCard?.ConstData?.CabinetConstructionInfo?.PropertySet?.HeightPhysicalSize?.ToString() ?? "";
            // Only both sides missing gives "". If one side is missing it stays blank, so width
            // 500 with no height gives "500x".
            if (string.IsNullOrEmpty(width) && string.IsNullOrEmpty(height))
            {
                return "";
            }
            return width + "x" + height;
        }

        public static string GetResolutionRatio(ReceiverCard receiverCard)
        {
            // Unlike the other getters, nothing here is null-checked. Width 128 and Height 256
            // give "128x256".
            return string.Format("{0}x{1}", receiverCard.ConstData.CabinetConstructionInfo.Width, receiverCard.ConstData.CabinetConstructionInfo.Height);
        }
    }
}
