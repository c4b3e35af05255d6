/*
 * Covers the smaller helpers of the library. These are the temp file stores of the test and
 * calibration providers, FileConvert's module, chip, dimension and driver-type texts, the path and
 * state helpers of ModuleFile, and reading and updating zipped screen files. They also include
 * encrypted XML configuration and the UpdateNotificationCenter observer lists. Each test builds
 * its input, often with TestLib, and checks results against fixed values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Nova.DMLayer.Common;
using Nova.SampleFrameWork.Utilities;
using PDLayer.LibManage.FileOperation;
using PDLayer.LibManage.Models;
using PDLayer.LibManage.Provider;
using Xunit;

namespace PDLayer.LibManage.Tests
{
    public class OtherPartsTests
    {
        [Fact]
        public void TempFilesAreSavedAndClearedPerProvider()
        {
            // Each entry pairs a provider's save and clear methods with the folder it is expected
            // to write into.
            var providers = new (Func<byte[], string, string> save, Action clear, string folder)[]
            {
                (BasicTestProvider.SaveTempFile, BasicTestProvider.ClearTempFiles, LibCommon.BASICTESTS_TEMP),
                (CalibrationAccessLinearProvider.SaveTempFile, CalibrationAccessLinearProvider.ClearTempFiles, LibCommon.CALIBRATIONLINEAR_TEMP),
                (CalibrationAccessColorCouplingProvider.SaveTempFile, CalibrationAccessColorCouplingProvider.ClearTempFiles, LibCommon.CALIBRATIONCOLORCOUPLING_TEMP),
            };
            foreach (var provider in providers)
            {
                string path = provider.save(new byte[] { 1, 2 }, "report.pdf");
                // Whatever extension is passed, the saved file is named with .xlsx.
                Assert.Equal("report.xlsx", Path.GetFileName(path));
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(path));
            }
            providers[0].clear();
            Assert.Empty(Directory.GetFiles(LibCommon.BASICTESTS_TEMP));
            // Clearing one provider leaves the other providers' folders untouched.
            Assert.NotEmpty(Directory.GetFiles(LibCommon.CALIBRATIONLINEAR_TEMP));
            providers[1].clear();
            providers[2].clear();
            Assert.Empty(Directory.GetFiles(LibCommon.CALIBRATIONLINEAR_TEMP));
            Assert.Empty(Directory.GetFiles(LibCommon.CALIBRATIONCOLORCOUPLING_TEMP));
        }

        [Fact]
        public void FileConvertOfModulesChipsAndDimensions()
        {
            // The cast selects the module overload, which returns null for a null module.
            Assert.Null(FileConvert.ModFileToModuleLibInfo((Nova.DMLayer.Object.Module.LEDModuleObject)null));
            Assert.Equal("M", FileConvert.ModFileToModuleLibInfo(FileConvert.ToJson(TestLib.Module("M"))).ModuleName);

            Assert.Equal("MBI5153", FileConvert.ConvertDrivierChip(new ModuleChipType { ChipCode = 20 }, 0));
            Assert.Equal("ICN2038S", FileConvert.ConvertDrivierChip(new ModuleChipType { ChipCode = 60 }, 2));
            Assert.Equal("MBI5030", FileConvert.ConvertDrivierChip(new ModuleChipType { ChipCode = 2 }, 0));
            Assert.Equal("RT5957", FileConvert.ConvertDecodeChip((ModuleDecodeType)1, 3));
            // A decode type with no listed name falls back to its number as text.
            Assert.Equal("7", FileConvert.ConvertDecodeChip((ModuleDecodeType)7, 0));

            var cabinet = TestLib.Cabinet("Dim");
            var listed = new List<CabinetFile> { new CabinetFile { CabinetName = "Dim", NewState = NcfPackageUtils.CabinetFileStatusNew.Released } };
            var baseInfo = FileConvert.CabFileToDimensions(cabinet, listed);
            // The status text comes from the matching CabinetFile in the list, here Released.
            Assert.Equal(("Dim", "Released", "MBI5153", "ICN2012"), (baseInfo.name, baseInfo.Status, baseInfo.icType, baseInfo.decodeType));
            var size = baseInfo.physicalProperies.dimensions;
            Assert.Equal((128, 64, 2, 2, "3.9"), (size.horizontalPixels, size.verticalPixels, size.horizontalLDMs, size.verticalLDMs, size.PointInterval));
            listed[0].NewState = NcfPackageUtils.CabinetFileStatusNew.NotComplete;
            cabinet.ConstData.CabinetConstructionInfo.PropertySet.DecodeTypePro = 3;
            baseInfo = FileConvert.CabFileToDimensions(cabinet, listed);
            // The NotComplete state gives its own status text, and a DecodeTypePro of 3 gives 1 as
            // the decode type.
            Assert.Equal(("半成品", "1"), (baseInfo.Status, baseInfo.decodeType));
            cabinet.VarData = null;
            size = FileConvert.CabFileToDimensions(cabinet, listed).physicalProperies.dimensions;
            // With VarData null the pixel counts are kept but both module counts drop to 0.
            Assert.Equal((128, 64, 0, 0), (size.horizontalPixels, size.verticalPixels, size.horizontalLDMs, size.verticalLDMs));
            cabinet.ConstData.CabinetConstructionInfo = null;
            // Without construction info no result can be built, so null is returned.
            Assert.Null(FileConvert.CabFileToDimensions(cabinet, listed));
        }

        [Fact]
        public void ScreenDriverTypeText()
        {
            string Text(ModuleScreenDriverType type, byte colors, byte dots)
            {
                var module = TestLib.Module("S");
                (module.ScreenDriverType, module.SerialColorNum, module.SerialDotsNumPerColor) = (type, colors, dots);
                return FileConvert.GetScreenDriverType(module);
            }
            // A null module gets the same text as the Default driver type.
            Assert.Equal("并行驱动", FileConvert.GetScreenDriverType(null));
            Assert.Equal("并行驱动", Text(ModuleScreenDriverType.Default, 3, 8));
            Assert.Equal("三色8点串行", Text(ModuleScreenDriverType.AdjacentSerial, 3, 8));
            Assert.Equal("三色12点串行", Text(ModuleScreenDriverType.AdjacentSerial, 3, 12));
            Assert.Equal("三色16点串行", Text(ModuleScreenDriverType.AdjacentSerial, 3, 16));
            // Three colors with 8, 12 or 16 dots put that dot count in the text, while two colors
            // with 8 dots are expected to give the 1-dot text.
            Assert.Equal("三色1点串行", Text(ModuleScreenDriverType.AdjacentSerial, 2, 8));
        }

        [Fact]
        public void FileBaseHelpers()
        {
            var file = new ModuleFile();
            // Width and height are the parts of a text such as 128x64 before and after the x.
            Assert.Equal((128, 64), (file.GetWidth("128x64"), file.GetHeight("128x64")));
            Assert.Equal(LibCommon.DefaultModuleLibpath + "M.module2", file.GetFullPath("M", 1));
            Assert.Equal(LibCommon.DefaultCabinetLibpath + "C.rcfgx2", file.GetFullPath("C", 2));
            // Type 1 maps to the module folder with .module2, type 2 to the cabinet folder with
            // .rcfgx2, and 0 returns the name unchanged.
            Assert.Equal("X", file.GetFullPath("X", 0));
            Assert.Equal(ModuleStatusType.Incomplete, file.GetState("草稿"));
            Assert.Equal(ModuleStatusType.Completed, file.GetState("完成"));
            Assert.Equal(CabinetPropertySet.CabinetFileStatus.Testing, file.GetCabState("Testing"));
            // A cabinet state text that is not recognised maps to PMtest.
            Assert.Equal(CabinetPropertySet.CabinetFileStatus.PMtest, file.GetCabState("other"));
        }

        [Fact]
        public void ScreenFilesAreReadAndUpdated()
        {
            string screen = TestLib.TempFile("wall.cdscr");
            var info = new SCRInfo { Id = "s1", Name = "Wall", Width = 1920, Height = 1080, CabinetCount = 12 };
            File.WriteAllBytes(screen, TestLib.Zip(new Dictionary<string, byte[]>
            {
                { "screeninfo.json", Encoding.UTF8.GetBytes(FileConvert.ToJson(info)) },
                { "layout.bin", new byte[] { 9 } },
            }));
            SCRInfo read = null;
            // The screen file is a zip, and its screeninfo.json entry is what gets read.
            Assert.True(JsonFileOperation.LoadScreenConfigFile(screen, ref read));
            Assert.Equal(("Wall", 1920, 12), (read.Name, read.Width, read.CabinetCount));

            read.Name = "Lobby";
            Assert.True(JsonFileOperation.SaveScreenFile(screen, read));
            SCRInfo again = null;
            JsonFileOperation.LoadScreenConfigFile(screen, ref again);
            Assert.Equal("Lobby", again.Name);
            read.Width = 3840;
            JsonFileOperation.UpdateScreen(screen, read);
            JsonFileOperation.LoadScreenConfigFile(screen, ref again);
            Assert.Equal(3840, again.Width);
            // Saving and updating rewrite only the info entry; layout.bin is still in the zip
            // afterwards.
            Assert.Contains("layout.bin", ZipUtils.DecompressionData(File.ReadAllBytes(screen)).Keys);
            Assert.False(JsonFileOperation.LoadScreenConfigFile(TestLib.TempFile("missing.cdscr"), ref again));
            File.WriteAllBytes(screen, TestLib.Zip(new Dictionary<string, byte[]> { { "screeninfo.json", Encoding.UTF8.GetBytes("{broken") } }));
            // A missing file or an info entry that is not valid JSON makes loading return false.
            Assert.False(JsonFileOperation.LoadScreenConfigFile(screen, ref again));
        }

        [Fact]
        public void XmlOperationEncSavesEncryptedAndLoadsBack()
        {
            string file = TestLib.TempFile("secret.xml");
            var info = new LibraryInfo { ProgramFilePath = "/secret/" };
            Assert.True(XmlOperationEnc.SaveConfigFile(file, info));
            // The saved file does not parse as XML, so its content is stored encrypted.
            Assert.Throws<XmlException>(() => new XmlDocument().Load(file));
            LibraryInfo read = null;
            Assert.True(XmlOperationEnc.LoadConfigFile(file, ref read));
            Assert.Equal("/secret/", read.ProgramFilePath);

            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            // Bytes that do not decrypt to the configuration make loading return false.
            Assert.False(XmlOperationEnc.LoadConfigFile(file, ref read));
        }

        [Fact]
        public void TheMessageCentrePushesToItsObservers()
        {
            var center = UpdateNotificationCenter.MessageCenter;
            // Registering null and pushing before any real observer must not throw, and that
            // earlier push does not reach the observers added later.
            center.RegistedObserversFromMessageCenter(null);
            center.PushMessageInCenter(this, new ChangeControllerMessage());

            var messages = new List<(object, UpdateMessage)>();
            object notified = null;
            // There are two observer lists: one gets the sender and message, the other gets only
            // the sender.
            center.RegistedObserversFromMessageCenter((sender, message) => messages.Add((sender, message)));
            center.RegistedObservers(sender => notified = sender);
            var change = new ChangeControllerMessage { Status = true, TypeInfo = LibraryType.Cabinet };
            UpdateNotificationCenter.MessageCenter.PushMessageInCenter(this, change);
            UpdateNotificationCenter.MessageCenter.PushMessageInCenter("new library");
            // The message push reaches only the first list, exactly once.
            Assert.Equal((this, change), ((object, ChangeControllerMessage))messages.Single());
            // The push with only a sender reaches the second list, which gets the string itself.
            Assert.Equal("new library", notified);
        }
    }
}
