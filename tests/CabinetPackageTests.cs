/*
 * Tests of packing cabinets into .zlp and .ncf files and of importing .ncp and .ncf packages back
 * into the library. Each test starts from TestLib.EmptyCabinets and builds packages with
 * TestLib.CabinetPackage or TestLib.Zip. It then checks the counts CabinetLibProvider returns, the
 * names it hands back as already present or failed, and the index and files it writes to the
 * library, scan-file and NcpTemp folders. The import type and same-name flag are passed by ref, so
 * each test sets them before calling. The irregular-cabinet flag is global and is reset in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Common.Params;
using Common.Public.Enums;
using GalaSoft.MvvmLight.Messaging;
using Nova.DMLayer.Object.ScanBoard;
using PDLayer.LibManage.Models;
using PDLayer.LibManage.Provider;
using Xunit;

namespace PDLayer.LibManage.Tests
{
    public class CabinetPackageTests
    {
        /// <summary>
        /// Runs before each test, because xUnit makes a new instance for every test.
        /// </summary>
        public CabinetPackageTests()
        {
            TestLib.EmptyCabinets();
        }

        private static List<CabinetLibInfo> Index => CabinetLibProvider.CFileInfo.LibList;

        /// <summary>Old name-keyed cabinets.</summary>
        private static void OldCabinets(params string[] names)
        {
            // Saves each name as an old name-keyed cabinet, then reloads once so that all of them
            // appear in the index.
            foreach (var name in names)
            {
                JsonFileOperation.SaveConfigFile(Path.Combine(LibCommon.DefaultCabinetLibpath, name + LibCommon.CabinetExtension), TestLib.Cabinet(name));
            }
            CabinetLibProvider.LoadFileConfig();
        }

        [Fact]
        public void ExportLibWritesAZlpPackageOfSavedCabinetsThatImportsBack()
        {
            var wall = TestLib.Cabinet("Wall-P3.9");
            var floor = TestLib.Cabinet("Floor-P2.6");
            floor.ConstData.CabinetConstructionInfo.PropertySet.Model = "CAB-260";
            TestLib.SaveCabinet(wall);
            TestLib.SaveCabinet(floor);
            var ids = new List<string> { TestLib.Id(wall), TestLib.Id(floor) };
            string zlp = TestLib.TempFile("out.zlp");
            // A single unknown id makes the whole export fail.
            Assert.False(CabinetLibProvider.ExportLib(new List<string> { ids[0], "Missing" }, zlp));
            Assert.True(CabinetLibProvider.ExportLib(ids, zlp));
            // GetNcfFilesNum reads the cabinet count back from the .zlp without importing it.
            Assert.Equal(2, CabinetLibProvider.GetNcfFilesNum(zlp, false).FileNum);

            TestLib.EmptyCabinets();
            var type = ImportType.Default;
            bool same = true;
            // After the library is emptied, import restores both cabinets with their ids, names
            // and models.
            Assert.Equal(2, CabinetLibProvider.ImportNcfFiles("", zlp, false, out var sameName, out _, ref type, ref same));
            Assert.Equal("CAB-260", Index.Single(c => c.FileID == ids[1]).CabinetType);
            Assert.Equal("Wall-P3.9", Index.Single(c => c.FileID == ids[0]).CabinetName);
            // Importing the same package again adds nothing, and both files come back in sameName
            // as id plus the cabinet extension.
            Assert.Equal(0, CabinetLibProvider.ImportNcfFiles("", zlp, false, out sameName, out _, ref type, ref same));
            Assert.Equal(ids.Select(id => id + LibCommon.CabinetExtension).OrderBy(n => n), sameName.Select(s => s.Item1).OrderBy(n => n));
        }

        [Fact]
        public void ExportNcfWritesOneCabinetPerInnerZip()
        {
            // Two old name-keyed cabinets whose names share a prefix are exported with one saved
            // by id, and ImportNcf must give back exactly those three keys.
            OldCabinets("Pfx-P10", "Pfx-P10-Outdoor");
            var saved = TestLib.Cabinet("Stage-P4.8");
            TestLib.SaveCabinet(saved);
            string ncf = TestLib.TempFile("out.ncf");
            // An export of nothing but unknown keys returns false.
            Assert.False(CabinetLibProvider.ExportNcf(new List<string> { "Missing" }, ncf));
            Assert.True(CabinetLibProvider.ExportNcf(new List<string> { "Pfx-P10", "Pfx-P10-Outdoor", TestLib.Id(saved) }, ncf));
            Assert.Equal(3, CabinetLibProvider.GetNcfFilesNum(ncf, false).FileNum);
            Assert.True(CabinetLibProvider.ImportNcf(ncf, false, out var cabinets, out _));
            Assert.Equal(new[] { "Pfx-P10", "Pfx-P10-Outdoor", TestLib.Id(saved) }.OrderBy(n => n), cabinets.Keys.OrderBy(k => k));
        }

        [Fact]
        public void GetNcfFilesNumReadsTheDescriptionAndCountsCabinets()
        {
            string ncp = TestLib.CabinetPackage("pack.ncp", TestLib.Cabinet("C1"), TestLib.Cabinet("C2"));
            // With the second argument true, the package description is read and PublishingType is
            // 1; false leaves it 0.
            var file = CabinetLibProvider.GetNcfFilesNum(ncp, true);
            Assert.Equal(("pack.ncp", "pack", "1.0", "2025-06-01", "R2", "Nova", "2"), (file.PackageFullName, file.PackageName, file.Version, file.PublishingTime, file.Issue, file.CompanyName, file.Note));
            Assert.Equal((2, 1), (file.FileNum, file.PublishingType));
            Assert.Equal(0, CabinetLibProvider.GetNcfFilesNum(ncp, false).PublishingType);

            // A manifest holding only a format version gives that version, 2, as the Note and
            // nothing else. ImportNcf of it succeeds with no cabinets and a null pack name.
            byte[] bare = TestLib.Zip(new Dictionary<string, byte[]> { { "manifest.json", Encoding.UTF8.GetBytes("{\"formatVersion\":2}") } });
            file = CabinetLibProvider.GetNcfFilesNum("bare.ncp", bare, true);
            Assert.Equal(("2", null, 0), (file.Note, file.Version, file.FileNum));
            string barePath = TestLib.TempFile("bare.ncp");
            File.WriteAllBytes(barePath, bare);
            Assert.True(CabinetLibProvider.ImportNcf(barePath, true, out var cabinets, out string packName));
            Assert.Empty(cabinets);
            Assert.Null(packName);
        }

        [Fact]
        public void ImportNcfFilesSavesNewCabinetsAndProgramsAndHandsBackTheSameOnes()
        {
            var received = new List<Tuple<CabinetLibInfo, ReceiverCard>>();
            // Collects the message that import sends for each cabinet, so the test can check the
            // name that was sent.
            Messenger.Default.Register<Tuple<CabinetLibInfo, ReceiverCard>>(this, MessengerToken.ImportCabinetFile, received.Add);
            var cabinet = TestLib.Cabinet("Imported");
            string ncp = TestLib.CabinetPackage("one.ncp", cabinet);
            var type = ImportType.Default;
            bool same = true;

            // A first import with a folder id files the cabinet under that id and takes its card
            // type from the program. It also unpacks the program A8s_V4 into the scan-file folder,
            // listed with MCU version 1.2.
            Assert.Equal(1, CabinetLibProvider.ImportNcfFiles("folder-9", ncp, true, out var sameName, out _, ref type, ref same));
            Assert.Empty(sameName);
            var entry = Index.Single();
            Assert.Equal(("Imported", TestLib.Id(cabinet), "folder-9", "A8s"), (entry.CabinetName, entry.FileID, entry.FolderId, entry.ReceiveCardType));
            Assert.True(File.Exists(Path.Combine(LibCommon.ScanFilePath, "A8s_V4.zip")));
            Assert.Contains(ScanProvider.Operation.GetInstance().fileOp.ScanFiles, p => p.FileName == "A8s_V4" && p.MCUVersion == "1.2");
            Assert.Equal("Imported", received.Single(m => m.Item1.FileID == entry.FileID).Item1.CabinetName);

            // A second import adds nothing and hands the file back by name.
            Assert.Equal(0, CabinetLibProvider.ImportNcfFiles("", ncp, true, out sameName, out _, ref type, ref same));
            Assert.Equal("Imported.rcfgx2", sameName.Single().Item1);
            // Both calls return an empty failure list. With true no entry is added, while false
            // adds a second Imported entry.
            Assert.Empty(CabinetLibProvider.ImportCabinetFiles(sameName, true));
            Assert.Single(Index);
            Assert.Empty(CabinetLibProvider.ImportCabinetFiles(sameName, false));
            Assert.Equal(2, Index.Count(c => c.CabinetName == "Imported"));

            var noProgram = TestLib.Cabinet("NoProgram");
            noProgram.Program = null;
            // A cabinet without a program and with null program bytes comes back as a failure.
            var failing = new List<Tuple<string, byte[], byte[]>> { Tuple.Create("NoProgram.rcfgx2", Encoding.UTF8.GetBytes(FileConvert.ToJson(noProgram)), (byte[])null) };
            Assert.Equal(new[] { "NoProgram.rcfgx2" }, CabinetLibProvider.ImportCabinetFiles(failing, true));
        }

        [Fact]
        public void CabinetsInAFolderOfTheirZipAreImportedIntoTheLibraryFolders()
        {
            // Cabinets kept in a folder inside their zip still import, and the report packed with
            // them lands in the old library folder.
            string ncp = TestLib.CabinetPackage("deep.ncp", "cabinets/", new[] { TestLib.Cabinet("Deep") });
            var type = ImportType.Default;
            bool same = true;
            Assert.Equal(1, CabinetLibProvider.ImportNcfFiles("", ncp, true, out _, out _, ref type, ref same));
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(LibCommon.DefaultCabinetLibpath, "Deep-report.xlsx")));
            Assert.True(CabinetLibProvider.ImportNcf(ncp, true, out var cabinets, out _));
            Assert.Equal("Deep", cabinets.Keys.Single());
            // ImportNcf writes the cabinet to the top of NcpTemp, not into the zip's inner folder.
            Assert.True(File.Exists(Path.Combine(LibCommon.NcpTempFolder, "Deep.rcfgx2")));
        }

        [Fact]
        public void ImportNcfFilesRefusesAnIrregularCabinetAndReadsAnEmptyPackage()
        {
            var irregular = TestLib.Cabinet("Irregular");
            irregular.Scanboard02Info.IsIrRegularNew = true;
            var type = ImportType.Default;
            bool same = true;
            // With the irregular flag off, an irregular cabinet is refused: nothing is imported
            // and the type becomes isNotIrRegual.
            Assert.Equal(0, CabinetLibProvider.ImportNcfFiles("", TestLib.CabinetPackage("irr.ncp", irregular), true, out var sameName, out _, ref type, ref same));
            Assert.Equal(ImportType.isNotIrRegual, type);
            Assert.Empty(Index);

            ConstValue.Instance.IsIrRegularCabinet = true;
            try
            {
                // The type is reset first because it is passed by ref and still holds the earlier
                // refusal.
                type = ImportType.Default;
                Assert.Equal(1, CabinetLibProvider.ImportNcfFiles("", TestLib.CabinetPackage("irr.ncp", irregular), true, out sameName, out _, ref type, ref same));
                Assert.Equal(ImportType.Default, type);
                Assert.True(Index.Single().IsIrRegular);
            }
            finally
            {
                ConstValue.Instance.IsIrRegularCabinet = false;
            }

            string empty = TestLib.TempFile("empty.ncp");
            File.WriteAllBytes(empty, TestLib.Zip(new Dictionary<string, byte[]>()));
            // An empty zip imports nothing and reports a single same-name entry whose name is
            // empty.
            Assert.Equal(0, CabinetLibProvider.ImportNcfFiles("", empty, true, out sameName, out _, ref type, ref same));
            Assert.Equal(string.Empty, sameName.Single().Item1);

            var broken = new Dictionary<string, byte[]>
            {
                { "manifest.json", Encoding.UTF8.GetBytes("{\"formatVersion\":2,\"cabinetPackage\":{\"files\":[{\"type\":\"cabinetConfig\",\"file\":\"Bad.zip\"}]}}") },
                { "Bad.zip", TestLib.Zip(new Dictionary<string, byte[]> { { "Bad.rcfgx2", Encoding.UTF8.GetBytes("{broken") } }) },
            };
            // The manifest names an inner zip whose cabinet JSON is broken. The dictionary
            // overload imports nothing and reports that file in ListImportFiled.
            var importParams = new CabinetImportParams();
            Assert.Equal(0, CabinetLibProvider.ImportNcfFiles(broken, true, ref importParams, ref type, ref same));
            Assert.Equal("Bad.rcfgx2", importParams.ListImportFiled.Single());
        }

        [Fact]
        public void ImportNcfPutsTheCabinetsIntoTheNcpTempFolder()
        {
            string ncp = TestLib.CabinetPackage("temp.ncp", TestLib.Cabinet("T1"), TestLib.Cabinet("T2"));
            // ImportNcf only unpacks into NcpTemp and names the pack, so the index stays empty.
            Assert.True(CabinetLibProvider.ImportNcf(ncp, true, out var cabinets, out string packName));
            Assert.Equal("Pack", packName);
            Assert.Equal(new[] { "T1", "T2" }, cabinets.Keys.OrderBy(k => k));
            Assert.True(File.Exists(Path.Combine(LibCommon.NcpTempFolder, "T1.rcfgx2")));
            Assert.Equal("T2", CabinetLibProvider.GetCabinet(Path.Combine(LibCommon.NcpTempFolder, "T2.rcfgx2")).ConstData.CabinetConstructionInfo.FilePropertySet.Name);
            Assert.Empty(Index);

            // A folder where T1.rcfgx2 would be written makes the unpack fail, so ImportNcf
            // returns false. The folder is removed in finally so it does not block later tests.
            string blocked = Path.Combine(LibCommon.NcpTempFolder, "T1.rcfgx2");
            File.Delete(blocked);
            Directory.CreateDirectory(blocked);
            try
            {
                Assert.False(CabinetLibProvider.ImportNcf(ncp, true, out cabinets, out _));
            }
            finally
            {
                Directory.Delete(blocked);
            }
        }
    }
}
