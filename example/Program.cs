// Saves a module named on the command line into the local module library and lists the library.
using System;
using System.Collections.Generic;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Module;
using PDLayer.LibManage;
using PDLayer.LibManage.Provider;

internal static class Example
{
    private static int Main(string[] args)
    {
        // Exactly one argument, the module name, is required; any other count prints usage and
        // exits with code 2.
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Example.exe <module name>");
            return 2;
        }
        // Called before saving or listing, so the provider has its configuration loaded first.
        ModuleLibProvider.LoadFileConfig();
        var module = new LEDModuleObject
        {
            Name = args[0],
            PixelCols = 64,
            PixelRows = 32,
            ScanType = ModuleScanType.Scan_16,
            DataGroup = 2,
            DriverChipType = new ModuleChipType { ChipCode = 20 },
            ModifyTime = DateTime.Now,
        };
        // A failed save is only reported on stderr; the library is still listed and the exit code
        // stays 0.
        if (!ModuleLibProvider.SaveLib(module))
        {
            Console.Error.WriteLine("not saved: " + args[0]);
        }
        // A null LibList is treated as empty, so nothing is printed.
        foreach (var info in ModuleLibProvider.MFileInfo.LibList ?? new List<ModuleLibInfo>())
        {
            Console.WriteLine("{0}\t{1}x{2}\t{3}\t{4} scan", info.ModuleName, info.Width, info.Height, info.DriverChip, info.ScanCount);
        }
        return 0;
    }
}
