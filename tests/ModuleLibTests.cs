/*
 * Exercises the module library through ModuleLibProvider and LibAccessor: saving, overwriting,
 * renaming, deleting, name checks, and exporting and importing packages from files or buffers.
 * Each test starts from an emptied library, saves modules built by TestLib.Module, then checks
 * both the in-memory index MFileInfo.LibList and the .module2 files in TestLib.ModuleFolder. Some
 * tests clear the index and call LoadFileConfig to show that what is listed matches what was
 * written to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Module;
using PDLayer.LibManage.Provider;
using Xunit;

namespace PDLayer.LibManage.Tests
{
    public class ModuleLibTests
    {
        public ModuleLibTests()
        {
            // xUnit builds a new instance for each test, so every test starts with no saved
            // modules.
            TestLib.EmptyModules();
        }

        [Fact]
        public void LoadFileConfigRebuildsTheIndexFromTheFiles()
        {
            Assert.True(ModuleLibProvider.SaveLib(TestLib.Module("A")));
            Assert.True(ModuleLibProvider.SaveLib(TestLib.Module("B")));
            // C is written straight into the folder without going through the provider, so only a
            // rescan can list it.
            JsonFileOperation.SaveConfigFile(Path.Combine(TestLib.ModuleFolder, "C.module2"), TestLib.Module("C"));
            // B is removed from disk while still in the index, so the rebuilt index must drop it.
            File.Delete(Path.Combine(TestLib.ModuleFolder, "B.module2"));

            ModuleLibProvider.LoadFileConfig();
            Assert.Equal(new[] { "A", "C" }, TestLib.ModuleNames());
        }

        [Fact]
        public void SaveLibNewOverwriteAndFromASourceFile()
        {
            var module = TestLib.Module("P10");
            Assert.True(ModuleLibProvider.SaveLib(module));
            // A second module with an existing name is refused unless the overwrite flag is set.
            Assert.False(ModuleLibProvider.SaveLib(TestLib.Module("P10")));

            module.PixelCols = 128;
            Assert.True(ModuleLibProvider.SaveLib(module, true));
            // The index entry's Width follows the module's PixelCols, which is 128 after the
            // overwrite.
            Assert.Equal(128, ModuleLibProvider.MFileInfo.LibList.Single().Width);

            string source = TestLib.TempFile("Source.module2");
            JsonFileOperation.SaveConfigFile(source, TestLib.Module("FromFile"));
            Assert.True(ModuleLibProvider.SaveLib(source));
            Assert.False(ModuleLibProvider.SaveLib(source));
            Assert.True(ModuleLibProvider.SaveLib(source, true));

            var info = FileConvert.ModFileToModuleLibInfo(TestLib.Module("Generic"));
            Assert.True(ModuleLibProvider.SaveLib(info, TestLib.Module("Generic")));
            Assert.False(ModuleLibProvider.SaveLib(info, TestLib.Module("Generic")));
            // SynLib does not refuse the taken name Generic; the next check shows that it stored
            // the module as Generic_1.
            Assert.True(ModuleLibProvider.SynLib(TestLib.Module("Generic")));
            Assert.True(File.Exists(Path.Combine(TestLib.ModuleFolder, "Generic_1.module2")));
            Assert.Equal(new[] { "FromFile", "Generic", "Generic_1", "P10" }, TestLib.ModuleNames());
            // Emptying the index and rescanning gives the same four names, so every successful
            // save above also wrote a file.
            ModuleLibProvider.MFileInfo.LibList.Clear();
            ModuleLibProvider.LoadFileConfig();
            Assert.Equal(new[] { "FromFile", "Generic", "Generic_1", "P10" }, TestLib.ModuleNames());
        }

        [Fact]
        public void SaveLibAndReturnFailedSavesAsNumberedNamesOrOverwrites()
        {
            ModuleLibProvider.SaveLib(TestLib.Module("M"));
            // listname is static and keeps names from earlier calls, so it is emptied before
            // checking which names this call renamed.
            ModuleLibProvider.listname.Clear();
            // With overwrite false and M already saved, the two new M modules become M_1 and M_2,
            // and listname records only those renamed ones.
            var failed = ModuleLibProvider.SaveLibAndReturnFailed(new List<LEDModuleObject> { TestLib.Module("M"), TestLib.Module("M") }, false);
            Assert.Empty(failed);
            Assert.Equal(new[] { "M", "M_1", "M_2" }, TestLib.ModuleNames());
            Assert.Equal(new[] { "M_1", "M_2" }, ModuleLibProvider.listname);

            var changed = TestLib.Module("M");
            changed.PixelRows = 16;
            // With overwrite true the existing M is replaced rather than numbered, so the count
            // stays at 3 and the Height of 16 comes from PixelRows.
            Assert.Empty(ModuleLibProvider.SaveLibAndReturnFailed(new List<LEDModuleObject> { changed }, true));
            Assert.Equal(3, ModuleLibProvider.MFileInfo.LibList.Count);
            Assert.Equal(16, ModuleLibProvider.MFileInfo.LibList.Single(m => m.ModuleName == "M").Height);
            // A name containing a slash cannot be saved, and it comes back in the returned failed
            // list.
            Assert.Equal(new[] { "bad/name" }, ModuleLibProvider.SaveLibAndReturnFailed(new List<LEDModuleObject> { TestLib.Module("bad/name") }, true));
        }

        [Fact]
        public void EditLibChangesContentAndRenames()
        {
            ModuleLibProvider.SaveLib(TestLib.Module("Old"));
            var edited = TestLib.Module("Old");
            edited.PixelCols = 32;
            Assert.True(ModuleLibProvider.EditLib(FileConvert.ModFileToModuleLibInfo(edited), "Old", edited));
            Assert.Equal(32, ModuleLibProvider.MFileInfo.LibList.Single().Width);

            edited.Name = "New";
            // With a new name both the entry and the file move: Old.module2 is gone and the
            // content loads back under New.
            Assert.True(ModuleLibProvider.EditLib(FileConvert.ModFileToModuleLibInfo(edited), "Old", edited));
            Assert.Equal(new[] { "New" }, TestLib.ModuleNames());
            Assert.False(File.Exists(Path.Combine(TestLib.ModuleFolder, "Old.module2")));
            LEDModuleObject loaded = null;
            Assert.True(ModuleLibProvider.GetLEDModuleInfo("New", ref loaded));
            Assert.Equal(32, loaded.PixelCols);
        }

        [Fact]
        public void DeleteLibRemovesFileAndEntry()
        {
            ModuleLibProvider.SaveLib(TestLib.Module("Gone"));
            ModuleLibProvider.SaveLib(TestLib.Module("Kept"));
            Assert.True(ModuleLibProvider.DeleteLib(new List<string> { "Gone" }));
            Assert.Equal(new[] { "Kept" }, TestLib.ModuleNames());
            Assert.False(File.Exists(Path.Combine(TestLib.ModuleFolder, "Gone.module2")));
            // Deleting a name that is no longer present returns false.
            Assert.False(ModuleLibProvider.DeleteLib(new List<string> { "Gone" }));
        }

        [Fact]
        public void NameChecks()
        {
            // True from ExistSameNameCheck means the name is rejected; a blank name or one with a
            // colon is refused with error text even when the library is empty.
            Assert.True(ModuleLibProvider.ExistSameNameCheck(" ", out string error));
            Assert.NotEmpty(error);
            Assert.True(ModuleLibProvider.ExistSameNameCheck("a:b", out error));
            Assert.False(ModuleLibProvider.ExistSameNameCheck("Free", out error));
            Assert.Empty(error);

            ModuleLibProvider.SaveLib(TestLib.Module("Taken"));
            Assert.True(ModuleLibProvider.ExistSameNameCheck("Taken", out error));
            // The overload taking an index entry and a current name leaves that name out of the
            // clash check, so editing a module under its own name passes.
            Assert.False(ModuleLibProvider.ExistSameNameCheck(FileConvert.ModFileToModuleLibInfo(TestLib.Module("Taken")), out error, "Taken"));
            // IsRepeate compares names without case, so TAKEN matches the saved Taken.
            Assert.True(ModuleLibProvider.IsRepeate(TestLib.Module("TAKEN")));
            Assert.False(ModuleLibProvider.IsRepeate(TestLib.Module("Other")));

            LEDModuleObject loaded = null;
            Assert.True(ModuleLibProvider.GetLEDModuleInfo("Taken", ref loaded));
            Assert.Equal("Taken", loaded.Name);
            Assert.False(ModuleLibProvider.GetLEDModuleInfo("Missing", ref loaded));
        }

        [Fact]
        public void ExportLibWritesAModulesPackage()
        {
            ModuleLibProvider.SaveLib(TestLib.Module("E1"));
            ModuleLibProvider.SaveLib(TestLib.Module("E2"));
            string package = TestLib.TempFile("out.modules");
            // Export fails when any requested name is not in the library.
            Assert.False(ModuleLibProvider.ExportLib(new List<string> { "E1", "Missing" }, package));
            Assert.True(ModuleLibProvider.ExportLib(new List<string> { "E1", "E2" }, package));
            using (var zip = ZipFile.OpenRead(package))
            {
                // A package is a zip with one name.module2 entry per module; the names are sorted
                // so the check does not depend on entry order.
                Assert.Equal(new[] { "E1.module2", "E2.module2" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
            }
        }

        /// <summary>
        /// Saves each named module, exports them all into one temporary .modules package and
        /// returns its path, leaving the modules in the library.
        /// </summary>
        private static string Package(params string[] names)
        {
            foreach (var name in names)
            {
                ModuleLibProvider.SaveLib(TestLib.Module(name));
            }
            string package = TestLib.TempFile("pack.modules");
            ModuleLibProvider.ExportLib(names.ToList(), package);
            return package;
        }

        [Fact]
        public void ImportPackageRefusesADuplicate()
        {
            string package = Package("I1", "I2");
            // The whole package is refused while its names already exist, and the error text names
            // I1.
            Assert.False(ModuleLibProvider.ImportLib(package, out List<LEDModuleObject> files, out string error));
            Assert.Contains("I1", error);

            ModuleLibProvider.DeleteLib(new List<string> { "I1", "I2" });
            Assert.True(ModuleLibProvider.ImportLib(package, out files, out error));
            Assert.Equal(2, files.Count);
            Assert.Equal(new[] { "I1", "I2" }, TestLib.ModuleNames());
        }

        [Fact]
        public void ImportReadsPackagesAndLctModulesWithoutSaving()
        {
            string package = Package("R1");
            ModuleLibProvider.DeleteLib(new List<string> { "R1" });
            // This overload only reads: it hands back the modules together with error and success
            // counts, and the final check shows the library is still empty.
            Assert.True(ModuleLibProvider.ImportLib(package, out List<LEDModuleObject> files, out int errors, out int successes));
            Assert.Equal(("R1", 0, 1), (files.Single().Name, errors, successes));

            Assert.True(ModuleLibProvider.ImportLib(TestLib.LctModuleFile(TestLib.Module("Lct")), out files, out errors, out successes));
            Assert.Equal(("Lct", 0, 1), (files.Single().Name, errors, successes));
            string single = TestLib.TempFile("Single.module2");
            JsonFileOperation.SaveConfigFile(single, TestLib.Module("Single"));
            Assert.True(ModuleLibProvider.ImportLib(single, out files, out errors, out successes));
            Assert.Equal(("Single", 0, 1), (files.Single().Name, errors, successes));
            // A module built with chip code 999 counts as one error and yields no module, while
            // the call still returns true.
            Assert.True(ModuleLibProvider.ImportLib(TestLib.LctModuleFile(TestLib.Module("Unknown", chipCode: 999)), out files, out errors, out successes));
            Assert.Equal((0, 1, 0), (files.Count, errors, successes));
            Assert.Empty(TestLib.ModuleNames());

            // Each module refused before the broken one counts too.
            var irregular = TestLib.Module("Irregular");
            irregular.IregularCaculate = true;
            byte[] json = Encoding.UTF8.GetBytes(FileConvert.ToJson(irregular));
            var entries = Enumerable.Range(1, 9).ToDictionary(i => "I" + i + ".module2", i => json);
            // Nine entries share one module with IregularCaculate set, and one more entry holds
            // broken JSON.
            entries.Add("Bad.module2", Encoding.UTF8.GetBytes("{broken"));
            string mixed = TestLib.TempFile("mixed.modules");
            File.WriteAllBytes(mixed, TestLib.Zip(entries));
            Assert.False(ModuleLibProvider.ImportLib(mixed, out files, out errors, out successes));
            // The expected count is the files listed in LibCommon.TempFolder before Bad.module2
            // plus the broken one, so it depends on the order in which Directory.GetFiles returns
            // the extracted entries.
            Assert.Equal(Directory.GetFiles(LibCommon.TempFolder).TakeWhile(f => !f.EndsWith("Bad.module2")).Count() + 1, errors);
        }

        [Fact]
        public void ImportSavesNewModulesAndHandsBackDuplicates()
        {
            // This overload saves: it returns how many modules were newly added, here 1, and hands
            // back in the list those whose name already existed.
            Assert.Equal(1, ModuleLibProvider.ImportLib(TestLib.LctModuleFile(TestLib.Module("L1")), out List<LEDModuleObject> same, out int errors));
            Assert.Empty(same);

            string package = Package("S1", "S2");
            ModuleLibProvider.DeleteLib(new List<string> { "S2" });
            // Only S2 is missing, so one module is saved with FolderID folder-1, while S1 comes
            // back as a duplicate.
            Assert.Equal(1, ModuleLibProvider.ImportLib(package, out same, out errors, "folder-1"));
            Assert.Equal("S1", same.Single().Name);
            Assert.Equal("folder-1", ModuleLibProvider.MFileInfo.LibList.Single(m => m.ModuleName == "S2").FolderID);

            Assert.Equal(0, ModuleLibProvider.ImportLib(TestLib.LctModuleFile(TestLib.Module("L1")), out same, out errors));
            Assert.Equal("L1", same.Single().Name);
            // With chip code 999 nothing is saved and one error is counted.
            Assert.Equal(0, ModuleLibProvider.ImportLib(TestLib.LctModuleFile(TestLib.Module("L2", chipCode: 999)), out same, out errors));
            Assert.Equal(1, errors);
        }

        [Fact]
        public void ImportFromABuffer()
        {
            string package = Package("B1");
            ModuleLibProvider.DeleteLib(new List<string> { "B1" });
            // The buffer overload takes a file name with the bytes; the same package saves B1 once
            // and then hands it back as a duplicate.
            Assert.Equal(1, ModuleLibProvider.ImportLib("pack.modules", File.ReadAllBytes(package), out List<LEDModuleObject> same, out int errors));
            Assert.Equal(0, ModuleLibProvider.ImportLib("pack.modules", File.ReadAllBytes(package), out same, out errors));
            Assert.Equal("B1", same.Single().Name);

            string lct = TestLib.LctModuleFile(TestLib.Module("B2"));
            Assert.Equal(1, ModuleLibProvider.ImportLib("B2.module", File.ReadAllBytes(lct), out same, out errors));
            Assert.Equal(new[] { "B1", "B2" }, TestLib.ModuleNames());

            // Three bytes that form neither a package nor a module file save nothing and count one
            // error under either extension.
            Assert.Equal(0, ModuleLibProvider.ImportLib("broken.modules", new byte[] { 1, 2, 3 }, out same, out errors));
            Assert.Equal(1, errors);
            Assert.Equal(0, ModuleLibProvider.ImportLib("broken.module", new byte[] { 1, 2, 3 }, out same, out errors));
            Assert.Equal(1, errors);
        }

        [Fact]
        public void GetModulesInfoListsFinishedModulesOldestFirst()
        {
            // Saved newest first, so the expected order cannot come from insertion order.
            ModuleLibProvider.SaveLib(TestLib.Module("Finished2024", status: ModuleStatusType.Debug_Finished_TestPass, modified: new DateTime(2024, 1, 1)));
            ModuleLibProvider.SaveLib(TestLib.Module("Finished2020", status: ModuleStatusType.Debug_Finished_TestPass, modified: new DateTime(2020, 1, 1)));
            ModuleLibProvider.SaveLib(TestLib.Module("Draft", status: ModuleStatusType.Incomplete));
            // Only modules with status Debug_Finished_TestPass are listed, oldest modification
            // date first, so the Incomplete Draft is left out.
            Assert.True(LibAccessor.GetModulesInfo(out List<LEDModuleObject> modules));
            Assert.Equal(new[] { "Finished2020", "Finished2024" }, modules.Select(m => m.Name));
        }

        [Fact]
        public void InitDemoLibSystemCopiesTheDemoModule()
        {
            // As a program does: its library configuration is in use before the demo is installed.
            TestLib.InFreshDomain(() => { LibFileConfig.GetInstance(); LibAccessor.InitDemoLibSystem(); });
            Assert.True(File.Exists(Path.Combine(LibCommon.DefaultModuleLibpath, "P10 Demo.module2")));
            // Rebuilds this test's index from the folder that the demo file was copied into before
            // its name is checked.
            ModuleLibProvider.LoadFileConfig();
            Assert.Equal(new[] { "P10 Demo" }, TestLib.ModuleNames());
        }

        [Fact]
        public void ClerAllLibFileEmptiesTheLibraryAndCaches()
        {
            ModuleLibProvider.SaveLib(TestLib.Module("X"));
            Assert.True(LibAccessor.ClerAllLibFile());
            // The whole default library folder is removed, not only its files.
            Assert.False(Directory.Exists(LibCommon.Defaultpath));
            Assert.Empty(TestLib.ModuleNames());
            // The cabinet index may be null after clearing, so null is treated as an empty list.
            Assert.Empty(CabinetLibProvider.CFileInfo.LibList ?? new List<CabinetLibInfo>());
            TestLib.EnsureFolders();
        }
    }
}
