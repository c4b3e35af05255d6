/*
 * Tests of the cabinet library provider that work against real files. Each test first calls
 * TestLib.EmptyCabinets, saves cabinets through JsonFileOperation or TestLib.SaveCabinet, and then
 * drives CabinetLibProvider. It checks both the provider's in-memory index and the files left on
 * disk. Cabinets live in two folders: an old library keyed by cabinet name and a newer one keyed
 * by the id that TestLib.Id gives. Several tests check how the provider merges the two, moves
 * files between them and prefers one over the other. Shared state, such as the index path and
 * ConstValue.Instance.IsIrRegularCabinet, is restored in finally blocks wherever a test changes
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.ImageQuality.CommonData;
using Common.Params;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using PDLayer.LibManage.Provider;
using Xunit;

namespace PDLayer.LibManage.Tests
{
    public class CabinetLibTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and keeps one
        /// test's cabinets out of the next test's index checks.
        /// </summary>
        public CabinetLibTests()
        {
            TestLib.EmptyCabinets();
        }

        /// <summary>
        /// The provider's static index is read afresh on each access, so every assert sees the list
        /// as the last provider call left it.
        /// </summary>
        private static List<CabinetLibInfo> Index => CabinetLibProvider.CFileInfo.LibList;

        /// <summary>
        /// Path of a cabinet in the old library: "OldCab" gives DefaultCabinetLibpath/OldCab
        /// followed by CabinetExtension.
        /// </summary>
        private static string ByName(string name) => Path.Combine(LibCommon.DefaultCabinetLibpath, name + LibCommon.CabinetExtension);

        /// <summary>
        /// Path of a cabinet in the id-keyed library, where the id is whatever TestLib.Id returns
        /// for that cabinet.
        /// </summary>
        private static string ById(string id) => Path.Combine(LibCommon.CabinetLibByIdPath, id + LibCommon.CabinetExtension);

        [Fact]
        public void LoadFileConfigMergesOldAndIdKeyedCabinetsAndDropsBrokenFiles()
        {
            // Nulling the guid makes an old-style cabinet with no id, which is saved under its
            // name.
            var old = TestLib.Cabinet("OldCab");
            old.CabinetConfigGuid = null;
            JsonFileOperation.SaveConfigFile(ByName("OldCab"), old);
            var byId = TestLib.Cabinet("NewCab");
            JsonFileOperation.SaveConfigFile(ById(TestLib.Id(byId)), byId);
            var broken = TestLib.Cabinet("Broken");
            // A cabinet without construction info must stay out of the index, though the test does
            // not check whether its file is removed.
            broken.ConstData.CabinetConstructionInfo = null;
            JsonFileOperation.SaveConfigFile(ById(TestLib.Id(broken)), broken);
            var noId = TestLib.Cabinet("NoId");
            noId.CabinetConfigGuid = null;
            // An id-keyed file with no guid and the two empty files are all expected to be deleted
            // by the load.
            JsonFileOperation.SaveConfigFile(ById("NoId"), noId);
            File.WriteAllText(ById("Empty"), "");
            File.WriteAllText(ByName("Empty"), "");

            Assert.True(CabinetLibProvider.LoadFileConfig());
            // Names are sorted before comparing, so the order of the index itself is not part of
            // the check.
            Assert.Equal(new[] { "NewCab", "OldCab" }, Index.Select(c => c.CabinetName).OrderBy(n => n));
            // The id-keyed cabinet's entry takes its FileID from the cabinet's guid.
            Assert.Equal(TestLib.Id(byId), Index.Single(c => c.CabinetName == "NewCab").FileID);
            Assert.False(File.Exists(ById("NoId")) || File.Exists(ById("Empty")) || File.Exists(ByName("Empty")));

            var paths = LibFileConfig.GetInstance().GetFileConfig();
            string byIdIndex = paths.CabinetByIdXMLConfig;
            // Single() also requires that exactly one .xml file sits in the id folder after the
            // first load.
            paths.CabinetByIdXMLConfig = Directory.GetFiles(LibCommon.CabinetLibByIdPath, "*.xml").Single(); // as the folder lists it, so the saved index is read
            try
            {
                Assert.True(CabinetLibProvider.LoadFileConfig());
                Assert.Equal(new[] { "NewCab", "OldCab" }, Index.Select(c => c.CabinetName).OrderBy(n => n));
            }
            finally
            {
                // Puts the original path back so the change does not outlast this test.
                paths.CabinetByIdXMLConfig = byIdIndex;
            }

            var added = TestLib.Cabinet("Added");
            JsonFileOperation.SaveConfigFile(ById(TestLib.Id(added)), added);
            File.WriteAllText(ById("Empty"), "");
            // Update gets an empty file together with a new cabinet and is still expected to
            // return true and index the good one.
            Assert.True(CabinetLibProvider.Update(new List<string> { ById("Empty"), ById(TestLib.Id(added)) }));
            Assert.Contains(Index, c => c.FileID == TestLib.Id(added));
            added.ConstData.CabinetConstructionInfo.PropertySet.Model = "CAB-900";
            JsonFileOperation.SaveConfigFile(ById(TestLib.Id(added)), added);
            // Updating a file that is already indexed refreshes its entry, so the new model shows
            // up as CabinetType and the file stays where it is.
            Assert.True(CabinetLibProvider.Update(new List<string> { ById(TestLib.Id(added)) }));
            Assert.Equal("CAB-900", Index.Single(c => c.FileID == TestLib.Id(added)).CabinetType);
            Assert.True(File.Exists(ById(TestLib.Id(added))));
        }

        [Fact]
        public void TheIndexEntryDescribesTheCabinet()
        {
            // CabinetType comes from PropertySet.Model. The other expected values are what
            // TestLib.Cabinet builds: 128 by 64 with 16 scans, 4 modules and 8 data groups.
            var info = FileConvert.CabFileToCabinetLibInfo(TestLib.Cabinet("Cab"));
            Assert.Equal(("Cab", "CAB-500", 128, 64, (byte)16), (info.CabinetName, info.CabinetType, info.Width, info.Height, info.ScanCount));
            Assert.Equal((4, 8), (info.ModuleNumber, info.DataGroupNumber));
            Assert.Equal(("MBI5153", "ICN2012WP", "Nova", "A8s_V4"), (info.DriverChip, info.DecodeChip, info.Manufacturer, info.ProgramName));
        }

        [Fact]
        public void SaveLibRefusesAnExistingIdUnlessOverwritingAndMovesTheReport()
        {
            var cabinet = TestLib.Cabinet("Saved");
            // The report sits in the old library and is named in the cabinet. Saving is expected
            // to move it next to the id-keyed file as id plus .pdf and to update the cabinet's
            // report name to match.
            File.WriteAllText(Path.Combine(LibCommon.DefaultCabinetLibpath, "report.pdf"), "report");
            cabinet.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName = "report.pdf";
            Assert.True(TestLib.SaveCabinet(cabinet));
            string id = TestLib.Id(cabinet);
            Assert.True(File.Exists(ById(id)));
            Assert.True(File.Exists(Path.Combine(LibCommon.CabinetLibByIdPath, id + ".pdf")));
            Assert.Equal(id + ".pdf", cabinet.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName);

            // A second save of the same id is refused. Only the overwrite flag lets it through,
            // and the index still holds a single entry, now with the new model.
            Assert.False(TestLib.SaveCabinet(cabinet));
            cabinet.ConstData.CabinetConstructionInfo.PropertySet.Model = "CAB-600";
            Assert.True(TestLib.SaveCabinet(cabinet, true));
            Assert.Equal("CAB-600", Index.Single().CabinetType);
        }

        [Fact]
        public void EditLibKeepsOneEntryForNewContentAndForANewFileName()
        {
            var cabinet = TestLib.Cabinet("Edited");
            TestLib.SaveCabinet(cabinet);
            string id = TestLib.Id(cabinet);
            cabinet.ConstData.CabinetConstructionInfo.PropertySet.Model = "CAB-700";
            (cabinet.Program.Version, cabinet.Program.MCUVersion) = (null, "9.9");
            // A changed model and MCU version, with Version nulled, must replace the existing
            // entry; Single() fails if a second entry was added.
            Assert.True(CabinetLibProvider.EditLib(FileConvert.CabFileToCabinetLibInfo(cabinet), id, cabinet));
            Assert.Equal(("CAB-700", "9.9"), (Index.Single().CabinetType, Index.Single().MCUVersion));

            // An old name-keyed cabinet, edited, is filed under its id.
            var old = TestLib.Cabinet("OldName");
            old.CabinetConfigGuid = null;
            JsonFileOperation.SaveConfigFile(ByName("OldName"), old);
            CabinetLibProvider.LoadFileConfig();
            // Giving the old cabinet a guid before EditLib makes the edit file it under that id
            // and remove the name-keyed file. That leaves two entries in all, Edited and OldName.
            old.CabinetConfigGuid = Nova.DMLayer.Object.Helper.FileIdHelper.GenerateFileIDBytes();
            Assert.True(CabinetLibProvider.EditLib(FileConvert.CabFileToCabinetLibInfo(old), "OldName", old));
            Assert.False(File.Exists(ByName("OldName")));
            Assert.True(File.Exists(ById(TestLib.Id(old))));
            Assert.Equal(TestLib.Id(old), Index.Single(c => c.CabinetName == "OldName").FileID);
            Assert.Equal(2, Index.Count);

            // The report moves beside the id-keyed cabinet, from the old library or staying in the new one.
            var reported = TestLib.Cabinet("Rep");
            reported.CabinetConfigGuid = null;
            reported.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName = "Rep report.pdf";
            JsonFileOperation.SaveConfigFile(ByName("Rep"), reported);
            File.WriteAllText(Path.Combine(LibCommon.DefaultCabinetLibpath, "Rep report.pdf"), "report");
            CabinetLibProvider.LoadFileConfig();
            reported.CabinetConfigGuid = Nova.DMLayer.Object.Helper.FileIdHelper.GenerateFileIDBytes();
            // The report name expected once the report is moved: the new id plus .pdf.
            string report = TestLib.Id(reported) + ".pdf";
            Assert.True(CabinetLibProvider.EditLib(FileConvert.CabFileToCabinetLibInfo(reported), "Rep", reported));
            Assert.Equal(report, reported.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName);
            Assert.True(File.Exists(Path.Combine(LibCommon.CabinetLibByIdPath, report)));
            // Editing again, with the report already in the id folder, must still succeed and
            // leave the report in place.
            Assert.True(CabinetLibProvider.EditLib(FileConvert.CabFileToCabinetLibInfo(reported), "Rep", reported));
            Assert.True(File.Exists(Path.Combine(LibCommon.CabinetLibByIdPath, report)));
        }

        [Fact]
        public void DeleteLibRemovesTheCabinetAndRefusesAnUnknownOne()
        {
            var cabinet = TestLib.Cabinet("Deleted");
            TestLib.SaveCabinet(cabinet);
            // A report named by the id in the old library is expected to be deleted along with the
            // cabinet.
            string oldReport = Path.Combine(LibCommon.DefaultCabinetLibpath, TestLib.Id(cabinet) + ".pdf");
            File.WriteAllText(oldReport, "report");
            Assert.True(CabinetLibProvider.DeleteLib(new List<string> { TestLib.Id(cabinet) }));
            Assert.Empty(Index);
            Assert.False(File.Exists(ById(TestLib.Id(cabinet))) || File.Exists(oldReport));
            // An id that is not in the index makes DeleteLib return false.
            Assert.False(CabinetLibProvider.DeleteLib(new List<string> { "NotThere" }));
        }

        [Fact]
        public void ReadingCabinetsPrefersTheIdKeyedFile()
        {
            var cabinet = TestLib.Cabinet("Read");
            TestLib.SaveCabinet(cabinet);
            string id = TestLib.Id(cabinet);
            var stale = TestLib.Cabinet("Read");
            stale.ConstData.CabinetConstructionInfo.PropertySet.Model = "stale";
            // A stale copy in the old library, named by the id, lets the test tell which of the
            // two files a lookup reads.
            JsonFileOperation.SaveConfigFile(ByName(id), stale);

            ReceiverCard read = null;
            Assert.True(CabinetLibProvider.GetCabinetObject(id, ref read));
            Assert.Equal("CAB-500", read.ConstData.CabinetConstructionInfo.PropertySet.Model);
            // Once the id-keyed file is gone, lookup by id falls back to the old-library file.
            File.Delete(ById(id));
            Assert.True(CabinetLibProvider.GetCabinetObject(id, ref read));
            Assert.Equal("stale", read.ConstData.CabinetConstructionInfo.PropertySet.Model);

            // The path and byte overloads read the given file directly, and a missing path gives
            // false.
            Assert.Equal("Read", CabinetLibProvider.GetCabinet(ByName(id)).ConstData.CabinetConstructionInfo.FilePropertySet.Name);
            Assert.True(CabinetLibProvider.GetCabinetObject2(ByName(id), ref read));
            Assert.True(CabinetLibProvider.GetCabinetObject(File.ReadAllBytes(ByName(id)), ref read));
            Assert.Equal(4, read.ConstData.CabinetConstructionInfo.ModuleInfos.Length);
            Assert.False(CabinetLibProvider.GetCabinetObject2(ByName("missing"), ref read));
        }

        [Fact]
        public void NameAndIdChecks()
        {
            var cabinet = TestLib.Cabinet("Checked");
            TestLib.SaveCabinet(cabinet);
            var same = FileConvert.CabFileToCabinetLibInfo(cabinet);
            var other = FileConvert.CabFileToCabinetLibInfo(TestLib.Cabinet("Checked"));
            var free = FileConvert.CabFileToCabinetLibInfo(TestLib.Cabinet("Free"));

            // With the second argument true, any cabinet of the same name counts as a clash, even
            // the saved cabinet's own entry. Without it, only a cabinet with a different id
            // clashes.
            Assert.True(CabinetLibProvider.ExistSameNameCheck(same, true));
            Assert.True(CabinetLibProvider.ExistSameNameCheck(other, true));
            Assert.False(CabinetLibProvider.ExistSameNameCheck(free, true));
            Assert.False(CabinetLibProvider.ExistSameNameCheck(same));
            Assert.True(CabinetLibProvider.ExistSameNameCheck(other));

            // True only for the saved cabinet's own id; the fresh cabinet's id is not in the
            // index.
            Assert.True(CabinetLibProvider.ExistSameFileIDCheck(same));
            Assert.False(CabinetLibProvider.ExistSameFileIDCheck(other));
        }

        [Fact]
        public void IrregularCabinetsGetTheirHubMapping()
        {
            var cabinet = TestLib.Cabinet("Irregular");
            // A cabinet as TestLib builds it counts as consistent, and SetHubMapping gives it hub
            // addresses 1 to 8 and module JX indexes 0 to 3.
            Assert.True(CabinetLibProvider.IsJxConsistent(cabinet));
            CabinetLibProvider.SetHubMapping(ref cabinet);
            Assert.Equal(Enumerable.Range(1, 8), cabinet.VarData.HubMappingInfos.Select(h => h.CurrentAddress));
            Assert.Equal(new[] { 0, 1, 2, 3 }, cabinet.ConstData.CabinetConstructionInfo.ModuleInfos.Select(m => m.JXIndex));

            var mixed = TestLib.Cabinet("Mixed");
            // Setting one group's ConnectIndex to 5 breaks consistency, and SetHubMapping then
            // leaves HubMappingInfos null.
            mixed.ConstData.CabinetConstructionInfo.ModuleInfos[0].ModuleGroupInfoArr[1].ConnectIndex = 5;
            Assert.False(CabinetLibProvider.IsJxConsistent(mixed));
            CabinetLibProvider.SetHubMapping(ref mixed);
            Assert.Null(mixed.VarData.HubMappingInfos);

            TestLib.SaveCabinet(cabinet = TestLib.Cabinet("Irregular"));
            // With the irregular-cabinet flag on, reading a saved cabinet fills in its hub
            // mapping. The flag is global, so finally turns it off again.
            ConstValue.Instance.IsIrRegularCabinet = true;
            try
            {
                ReceiverCard read = null;
                Assert.True(CabinetLibProvider.GetCabinetObject(TestLib.Id(cabinet), ref read));
                Assert.Equal(8, read.VarData.HubMappingInfos.Count);

                var shared = TestLib.Cabinet("Shared");
                var modules = shared.ConstData.CabinetConstructionInfo.ModuleInfos;
                // Modules 2 and 3 get a different point string, so reading numbers the module
                // types by it: 0 for the first pair, 1 for the second.
                modules[2].ModulePointInfoStr = modules[3].ModulePointInfoStr = "other points";
                TestLib.SaveCabinet(shared);
                Assert.True(CabinetLibProvider.GetCabinetObject(TestLib.Id(shared), ref read));
                Assert.Equal(new[] { 0, 0, 1, 1 }, read.ConstData.CabinetConstructionInfo.ModuleInfos.Select(m => m.ModuleTypeId));
            }
            finally
            {
                ConstValue.Instance.IsIrRegularCabinet = false;
            }
        }

        [Fact]
        public void ImageQualityIsNeededByA8sAnd5GCards()
        {
            // The card name is matched after trimming: an A8s variant and CA50E need image
            // quality, while MRV336 does not.
            Assert.True(CabinetLibProvider.NeedImagequality(" A8s Pro "));
            Assert.True(CabinetLibProvider.NeedImagequality("CA50E"));
            Assert.False(CabinetLibProvider.NeedImagequality("MRV336"));

            var incomplete = TestLib.Cabinet("A8s cabinet");
            // The image-quality key can be an object or JSON text. An incomplete entry on the
            // default A8s card sets the state to NotComplete and returns a message, while a
            // complete one gives a null message.
            incomplete.ChipListImageQuality.Add(new CollectModelParent { IsComplete = false }, "data");
            CabinetLibProvider.SetCabFileState(incomplete, out string result);
            Assert.Equal(NcfPackageUtils.CabinetFileStatusNew.NotComplete, incomplete.ConstData.CabinetConstructionInfo.FilePropertySet.NewState);
            Assert.False(string.IsNullOrEmpty(result));

            var complete = TestLib.Cabinet("A8s complete");
            complete.ChipListImageQuality.Add("{\"IsComplete\":true}", "data");
            CabinetLibProvider.SetCabFileState(complete, out result);
            Assert.Null(result);

            // On a card that needs no image quality, the same incomplete entry gives no message
            // and the state Incomplete rather than NotComplete.
            var other = TestLib.Cabinet("Other card", "MRV336");
            other.ChipListImageQuality.Add(new CollectModelParent { IsComplete = false }, "data");
            CabinetLibProvider.SetCabFileState(other, out result);
            Assert.Null(result);
            Assert.Equal(NcfPackageUtils.CabinetFileStatusNew.Incomplete, other.ConstData.CabinetConstructionInfo.FilePropertySet.NewState);
        }
    }
}
