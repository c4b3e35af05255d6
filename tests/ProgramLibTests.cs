/*
 * Exercises the program library's scan-folder operation end to end. Each test starts from the
 * singleton that TestLib.EmptyPrograms has emptied and reloaded. It then writes .ini/.zip pairs or
 * .image archives into real folders, reloads or imports, and checks the listed programs, the saved
 * configuration and the files left on disk. The cases cover loading, ini version parsing, import,
 * saving raw entries, export with re-import, and deletion with renumbering.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using PDLayer.LibManage.ScanProvider;
using Xunit;

namespace PDLayer.LibManage.Tests
{
    public class ProgramLibTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test method, so this runs before every test
        /// and each one begins with an empty Scan folder and no saved config.
        /// </summary>
        private readonly Operation operation = TestLib.EmptyPrograms();

        /// <summary>
        /// Read through the operation on every access, so after a Reload it gives whatever list the
        /// operation then holds.
        /// </summary>
        private List<ProgramInfo.Entity.ProgramFile> Programs => operation.fileOp.ScanFiles;

        /// <summary>
        /// Full path of a file placed directly in the library's Scan folder.
        /// </summary>
        private static string Scan(string file) => Path.Combine(LibCommon.ScanFilePath, file);

        [Fact]
        public void LoadingFindsCompleteProgramsAndKeepsTheSavedConfig()
        {
            // Only P1 has both its .ini and its .zip, since Lone.ini has no zip and Only.zip has
            // no ini, so the reload is expected to list just P1. Its MCU 7.7 and the default FPGA
            // 3.4 come from the zip's Config.xml.
            TestLib.ScanProgram("P1", mcu: "7.7");
            File.WriteAllBytes(Scan("Lone.ini"), TestLib.ProgramIni());
            File.WriteAllBytes(Scan("Only.zip"), TestLib.ProgramZip());
            // The reload is expected to delete this unrelated file and to take the selection in
            // cfg.xml as the marked program.
            File.WriteAllText(Scan("junk.dat"), "junk");
            File.WriteAllText(Scan("cfg.xml"), "<update><select>P1</select></update>");
            // Snapshot of the folder tree config, so the test can check that the reload leaves its
            // text unchanged.
            string folderTree = File.ReadAllText(LibCommon.ScanFileFolderConfigPath);

            operation.Reload();
            var program = Programs.Single();
            Assert.Equal(("P1", "7.7", "3.4", "A8s", "4.6.0.0"), (program.FileName, program.MCUVersion, program.FPGAVersion, program.FileModel, program.Version));
            Assert.Equal("P1", operation.GetMarkProgram());
            Assert.False(File.Exists(Scan("junk.dat")));
            Assert.Equal(folderTree, File.ReadAllText(LibCommon.ScanFileFolderConfigPath));
            // A newly found program is expected to land in the first child folder of the tree.
            Assert.Equal(program.FolderId, operation.FolderOp.Folders.Children[0].Id);

            // In-memory edits must survive a save and reload, which shows the scan config is read
            // back rather than rebuilt from the folder.
            program.FolderId = "folder-2";
            program.Remark = "kept";
            operation.UpdateScanFileConfigFile();
            operation.Reload();
            Assert.Equal(("folder-2", "kept"), (Programs.Single().FolderId, Programs.Single().Remark));

            // GetPrograms maps scanned entities to display rows: the name without and with .zip, a
            // 1-based number, and the MCU version.
            var shown = operation.GetPrograms(Programs).Single();
            Assert.Equal(("P1", "P1.zip", 1, "7.7"), (shown.ProgramName, shown.ProgramNameWithExtension, shown.Number, shown.MCUVersion));

            TestLib.ScanProgram("P2");
            // With the saved config corrupted, the reload is expected to scan the folder again and
            // list both programs instead of failing.
            File.WriteAllText(LibCommon.ScanFileConfigPath, "<broken/>");
            operation.Reload();
            // Sorted so the assertion does not depend on scan order.
            Assert.Equal(new[] { "P1", "P2" }, Programs.Select(p => p.FileName).OrderBy(n => n));
        }

        [Fact]
        public void VersionRulesOfTheIni()
        {
            // Local helper that writes an ini with the given fields to a fresh temp file and
            // returns the parsed data version.
            string Version(string version, string dataVersion, string type = "A8s", string file = "x.ini")
            {
                string ini = TestLib.TempFile(file);
                File.WriteAllBytes(ini, TestLib.ProgramIni(type, dataVersion, version));
                return IniOperation.GetIniInfo(ini).data.dataVersion;
            }
            Assert.Equal("4.6.0.7", Version("V1.0.0", "V4.6.0.007_beta"));
            Assert.Equal("4.6.a.ff", Version("V2.0.0", "V4.6.10.255"));
            Assert.Equal("1.2.3", Version("V2.0.0", "V1.2.3"));
            Assert.Equal("4.6.0.1", Version("V1.0.0", "V1.2.3", file: "A8s_V4.6.0.1.ini"));

            // A CA50 type is expected to be reported as CA50E.
            string ca50 = TestLib.TempFile("ca.ini");
            File.WriteAllBytes(ca50, TestLib.ProgramIni("CA50"));
            Assert.Equal("CA50E", IniOperation.GetIniInfo(ca50).basicInfo.type);
        }

        [Fact]
        public void ImprotTakesImagesAndRefusesRepeatsAndBrokenOnes()
        {
            // The image holds Img.ini and Img.zip. Import is expected to unpack both into the Scan
            // folder, mention one file in its message, and list the program with the zip's MCU
            // version.
            string image = TestLib.Image("Img");
            Assert.True(operation.Improt(new[] { image }, out string message));
            Assert.Contains("1", message);
            Assert.True(File.Exists(Scan("Img.zip")) && File.Exists(Scan("Img.ini")));
            Assert.Equal("1.2", Programs.Single(p => p.FileName == "Img").MCUVersion);

            // JudgeImportFile returns true for a program already in the library and gives the name
            // found inside the image.
            Assert.True(operation.JudgeImportFile(image, out string realName));
            Assert.Equal("Img", realName);
            // With canExsit false, importing an existing program again is refused and a message
            // explains why.
            Assert.False(operation.Improt(new[] { image }, out message, canExsit: false));
            Assert.NotEmpty(message);
            // An extra entry next to the ini/zip pair does not stop the image from being
            // recognised as Img.
            string extra = TestLib.TempFile("Extra.image");
            File.WriteAllBytes(extra, TestLib.Zip(new Dictionary<string, byte[]> { { "Img.ini", TestLib.ProgramIni() }, { "Img.zip", TestLib.ProgramZip() }, { "readme.txt", new byte[] { 1 } } }));
            Assert.True(operation.JudgeImportFile(extra, out realName));
            Assert.Equal("Img", realName);

            // An image without its .zip fails to import. The message still counts one file, and
            // nothing named Half is listed.
            Assert.False(operation.Improt(new[] { TestLib.Image("Half", withZip: false) }, out message));
            Assert.Contains("1", message);
            Assert.DoesNotContain(Programs, p => p.FileName == "Half");
        }

        [Fact]
        public void ImprotTakesAZipWhoseIniWaitsInTheImportFolder()
        {
            // An .ini waiting in a subfolder of the import folder gives the name for a bare zip
            // uploaded afterwards.
            string waiting = Path.Combine(ApplicationConstants.PROGRAM_IMPORT_FOLDER, "upload");
            Directory.CreateDirectory(waiting);
            File.WriteAllBytes(Path.Combine(waiting, "FromZip.ini"), TestLib.ProgramIni());
            string zip = TestLib.TempFile("upload.zip");
            File.WriteAllBytes(zip, TestLib.ProgramZip());

            // The program is not in the library yet, so JudgeImportFile returns false, but it
            // still resolves the name FromZip from the waiting ini.
            Assert.False(operation.JudgeImportFile(zip, out string realName));
            Assert.Equal("FromZip", realName);
            // Import stores the zip under the ini's name, not as upload.zip.
            Assert.True(operation.Improt(new[] { zip }, out _));
            Assert.True(File.Exists(Scan("FromZip.zip")));
            Assert.Contains(Programs, p => p.FileName == "FromZip");
        }

        [Fact]
        public void SaveProgramDataWritesOnlyNewFiles()
        {
            // An existing Old.ini that the "{}" entry must not overwrite.
            File.WriteAllBytes(Scan("Old.ini"), TestLib.ProgramIni());
            var data = new Dictionary<string, byte[]>
            {
                { "New.ini", TestLib.ProgramIni() }, { "New.zip", TestLib.ProgramZip() },
                { "Old.ini", Encoding.UTF8.GetBytes("{}") }, { "programs/Deep.ini", TestLib.ProgramIni() },
            };
            // New names in the set are reported as written. The nested programs/Deep.ini lands
            // flat in the Scan folder as Deep.ini. Old.ini already exists, so it is reported as
            // skipped and keeps its content.
            operation.SaveProgramData(data, new HashSet<string> { "New.ini", "Old.ini", "programs/Deep.ini" }, LibCommon.ScanFilePath, out var written, out var skipped);
            Assert.Equal(new[] { "New.ini", "programs/Deep.ini" }, written);
            Assert.True(File.Exists(Scan("Deep.ini")));
            Assert.Equal(new[] { "Old.ini" }, skipped);
            Assert.NotEqual("{}", File.ReadAllText(Scan("Old.ini")));
            // After saving, only New is expected in the scanned list.
            Assert.Equal("New", Programs.Single().FileName);
        }

        [Fact]
        public void ExportFileWritesAnImageThatImprotTakesBack()
        {
            // ExportFile packs an existing program into an .image. It returns false for a program
            // whose files do not exist.
            TestLib.ScanProgram("Exp");
            operation.Reload();
            string image = TestLib.TempFile("Exp.image");
            Assert.True(operation.ExportFile(Programs.Single(), image));
            Assert.False(operation.ExportFile(new ProgramInfo.Entity.ProgramFile { FileName = "none", FilePath = "none.zip", FileIniPath = "none.ini" }, image + "2"));

            // Deleting the program's files and then importing the exported image brings the
            // program back, which checks the round trip.
            operation.DeleteFile(new List<string> { Scan("Exp.ini"), Scan("Exp.zip") });
            Assert.True(operation.Improt(new[] { image }, out _));
            Assert.Equal("Exp", Programs.Single().FileName);
        }

        [Fact]
        public void DeleteFileRemovesTheProgramAndRenumbers()
        {
            // After the reload the two programs get numbers 1 and 2. Which name gets which depends
            // on scan order, so the test looks them up by number.
            TestLib.ScanProgram("D1");
            TestLib.ScanProgram("D2");
            operation.Reload();
            var first = Programs.Single(p => p.Number == 1);
            string kept = Programs.Single(p => p.Number == 2).FileName;

            // Deleting number 1's files is expected to remove them from disk and renumber the
            // remaining program to 1.
            Assert.True(operation.DeleteFile(new List<string> { first.FileIniPath, first.FilePath }));
            Assert.False(File.Exists(first.FilePath));
            Assert.Equal((kept, 1), (Programs.Single().FileName, Programs.Single().Number));
        }
    }
}
