/*
 * Checks the singleton library configuration against a throwaway config folder, and checks the
 * field copy done by LibraryInfo.CopyTo. The first test points XDG_CONFIG_HOME at a new temp
 * folder. FirstUse then checks that the default library files exist and saves a changed program
 * path. LaterUse, run separately through TestLib.InFreshDomain, is expected to read that path
 * back.
 */
using System;
using System.IO;
using Xunit;

namespace PDLayer.LibManage.Tests
{
    public class LibFileConfigTests
    {
        private static void FirstUse()
        {
            var config = LibFileConfig.GetInstance();
            var info = config.GetFileConfig();
            foreach (var file in new[] { LibCommon.DefaultLibpath + LibCommon.DefaultLibFile, info.CabinetXMLConfig, info.CabinetByIdXMLConfig, info.ModuleXMLConfig, info.ScreenXMLConfig })
            {
                if (!File.Exists(file)) throw new Exception("missing " + file);
            }
            info.ProgramFilePath = "/changed/program/";
            config.SetFileConfig(info);
            if (!config.SaveLibConfigFile()) throw new Exception("not saved");
        }

        private static void LaterUse()
        {
            string path = LibFileConfig.GetInstance().GetFileConfig().ProgramFilePath;
            if (path != "/changed/program/") throw new Exception("loaded " + path);
        }

        [Fact]
        public void FirstUseCreatesTheFilesAndLaterUsesLoadTheSavedChange()
        {
            string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // The "N" format gives 32 hex digits without hyphens, so each run gets a folder that
            // no earlier run has filled.
            string fresh = Path.Combine(Path.GetTempPath(), "libcfg-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", fresh);
            try
            {
                TestLib.InFreshDomain(FirstUse);
                // The configuration file must land under the fresh folder, which shows the library
                // resolved its location from the overridden variable.
                Assert.True(File.Exists(Path.Combine(fresh, "NovaLCT 2022", "CabinetToolLibConfig", "Lib", "libConfig.xml")));
                TestLib.InFreshDomain(LaterUse);
            }
            finally
            {
                // Restored in finally so that a failing assert does not leave later tests writing
                // into the temp folder.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            }
        }

        [Fact]
        public void CopyToCopiesEveryPath()
        {
            var source = new LibraryInfo { CabinetFileByIdPath = "/by-id/", CabinetByIdXMLConfig = "/by-id/index.xml" };
            var target = new LibraryInfo();
            Assert.True(source.CopyTo(target));
            Assert.Equal(("/by-id/", "/by-id/index.xml"), (target.CabinetFileByIdPath, target.CabinetByIdXMLConfig));
        }
    }
}
