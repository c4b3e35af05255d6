/*
 * Checks naming rules in NameRuleProvider and how each rule item is read from a cabinet. The first
 * test saves, orders and removes rules stored as .ncpr files. The second builds a cabinet with
 * TestLib.Cabinet and reads each NcpNameRuleItemType through GetName, changing cabinet fields to
 * reach other cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChipCommon.Plugins;
using Nova.DMLayer.Object.ScanBoard;
using PDLayer.LibManage.Models;
using PDLayer.LibManage.Provider;
using Xunit;

namespace PDLayer.LibManage.Tests
{
    public class NameRuleTests
    {
        /// <summary>
        /// AddTime is written in a sortable text form, because rules are expected to be listed
        /// newest AddTime first after the default rule.
        /// </summary>
        private static NcpNameRuleDetail Rule(string id, DateTime added, bool editable = true)
        {
            return new NcpNameRuleDetail
            {
                Id = id,
                RuleName = "rule " + id,
                Editable = editable,
                AddTime = added.ToString("yyyy-MM-dd HH:mm:ss"),
                Rules = new List<NcpNameRuleItem> { new NcpNameRuleItem { Number = 1, ItemType = NcpNameRuleItemType.CabinetName } },
            };
        }

        /// <summary>
        /// Each saved rule is expected as a file named after its Id, with the .ncpr extension.
        /// </summary>
        private static string RuleFile(string id) => Path.Combine(LibCommon.NCP_NAMERULE_PATH, id + ".ncpr");

        [Fact]
        public void RulesAreSavedNewestFirstAfterTheDefaultAndRemoved()
        {
            var defaultRule = (NcpNameRuleDetail)NameRuleProvider.NcpNameRules.First();
            Assert.Equal(("1", false, 5), (defaultRule.Id, defaultRule.Editable, defaultRule.Rules.Count));

            Assert.True(NameRuleProvider.SaveNcpRuleNameItem(Rule("old", new DateTime(2020, 1, 1))));
            // A rule file that cannot be parsed is dropped in between two saves; after the next
            // save it is expected to be gone.
            File.WriteAllText(RuleFile("broken"), "{ not json");
            Assert.True(NameRuleProvider.SaveNcpRuleNameItem(Rule("new", new DateTime(2024, 1, 1))));
            Assert.True(File.Exists(RuleFile("new")));
            Assert.False(File.Exists(RuleFile("broken")));
            var ids = NameRuleProvider.NcpNameRules.Select(r => r.Id).ToList();
            Assert.Equal("1", ids[0]);
            Assert.True(ids.IndexOf("new") < ids.IndexOf("old"));

            // The built-in rule with Id 1 and any rule marked not editable are refused, and no
            // file is written for them.
            Assert.False(NameRuleProvider.SaveNcpRuleNameItem(defaultRule));
            Assert.False(NameRuleProvider.SaveNcpRuleNameItem(Rule("fixed", DateTime.Now, editable: false)));
            Assert.False(File.Exists(RuleFile("fixed")));

            var saved = NameRuleProvider.NcpNameRules.OfType<NcpNameRuleDetail>().Where(r => r.Id == "new" || r.Id == "old").ToList();
            // Passing the default rule along still succeeds; only the saved rules disappear, and
            // the default stays first.
            Assert.True(NameRuleProvider.RemoveNcpRuleNameItems(saved.Concat(new[] { defaultRule }).ToList()));
            Assert.False(File.Exists(RuleFile("new")));
            Assert.DoesNotContain(NameRuleProvider.NcpNameRules, r => r.Id == "new" || r.Id == "old");
            Assert.Equal("1", NameRuleProvider.NcpNameRules.First().Id);
        }

        [Fact]
        public void GetNameReadsEachItemFromTheCabinet()
        {
            var cabinet = TestLib.Cabinet("Cab");
            cabinet.ChipList.Add(new ICN2153Chip());
            cabinet.RevisionInfos.Add(new RevisionInfo { pulishType = 0, revision = "3" });
            string Name(NcpNameRuleItemType type) => NameRuleProvider.GetName(type, cabinet);

            Assert.Equal(new[] { "Nova", "Cab", "500x250", "128x64", "PO-7", "B3", "ICN2153", "16", "", "16", "240", "800" },
                new[]
                {
                    NcpNameRuleItemType.Manufacturer, NcpNameRuleItemType.CabinetName, NcpNameRuleItemType.CabinetSize,
                    NcpNameRuleItemType.ResolutionRatio, NcpNameRuleItemType.ClientOrderNo, NcpNameRuleItemType.RevisionNo,
                    NcpNameRuleItemType.DriverIC, NcpNameRuleItemType.ScanCount, NcpNameRuleItemType.ViewRefreshRate,
                    NcpNameRuleItemType.GrayScale, NcpNameRuleItemType.MaxFrameRate, NcpNameRuleItemType.PeakBrightness,
                }.Select(Name));
            // Only the length is checked, because the value depends on the current time.
            Assert.Equal(14, Name(NcpNameRuleItemType.ExportNcpDate).Length);

            cabinet.RevisionInfos[0].pulishType = 1;
            // pulishType picks the prefix: 0 gives B3 and 1 gives R3.
            Assert.Equal("R3", Name(NcpNameRuleItemType.RevisionNo));
            cabinet.RevisionInfos.Clear();
            Assert.Equal("", Name(NcpNameRuleItemType.RevisionNo));
            cabinet.NcpSpace.NcpModifiedVerSion = 4;
            // Without revision entries the value is empty until NcpModifiedVerSion is set, which
            // is then used as is.
            Assert.Equal("4", Name(NcpNameRuleItemType.RevisionNo));

            cabinet.ConstData.CabinetConstructionInfo.ModuleDecodeTypePro = 2;
            cabinet.NcpSpace.DriverICName = "MBI5264";
            // With ModuleDecodeTypePro at 2 the name comes from NcpSpace.DriverICName rather than
            // from the chip added to ChipList.
            Assert.Equal("MBI5264", Name(NcpNameRuleItemType.DriverIC));

            cabinet.ChipList.Clear();
            // With no chips left the frame rate is empty, so it is read from the chip list.
            Assert.Equal("", Name(NcpNameRuleItemType.MaxFrameRate));
        }
    }
}
