// Stand-in for the maker's Common.* assemblies (logging, settings, global parameters, image-quality model,
// public enums and models), which no registry serves.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Nova.DMLayer.Object.ScanBoard;

namespace Common.Log
{
    public enum ErrLevel { Debug, Info, Error, SeriousError }

    public enum PathEnum { System, ExceptionPath, LibManage, Brightness }

    public class MsgInfo
    {
        public string Content { get; set; }
    }

    /// <summary>Writes a line to standard error; never throws.</summary>
    public static class LogHelper
    {
        public static void WriteLog(MsgInfo info)
        {
            Write("Info", "", info?.Content);
        }

        public static void WriteLog(string source, string message, ErrLevel level)
        {
            Write(level.ToString(), source, message);
        }

        public static void WriteLog(string source, Exception exception, ErrLevel level, PathEnum path)
        {
            Write(level.ToString(), source, exception?.ToString());
        }

        private static void Write(string level, string source, string message)
        {
            try
            {
                Console.Error.WriteLine("[{0}] {1} {2}", level, source, message);
            }
            catch (Exception)
            {
            }
        }
    }
}

namespace Common.Params
{
    public class ConstValue
    {
        public static ConstValue Instance { get; } = new ConstValue();

        /// <summary>Whether the tool works on irregular cabinets.</summary>
        public bool IsIrRegularCabinet { get; set; }
    }
}

namespace Common.Model
{
    public static class GlobalParams
    {
        /// <summary>Set when cabinets are imported for another program rather than into the library.</summary>
        public static bool ImportFromOther { get; set; }

        public static List<ReceiverCard> cabinetFiles { get; set; } = new List<ReceiverCard>();
    }
}

namespace Common.Model.Config
{
    internal static class Anchor { }
}

namespace Common.ImageQuality.CommonData
{
    public class CollectModelParent
    {
        public bool? IsComplete { get; set; }

        /// <summary>Its JSON: the form a key of ReceiverCard.ChipListImageQuality takes in a file.</summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}

namespace Common.Public.Enums
{
    public enum MessengerToken { ImportCabinetFile }

    /// <summary>Default is invented: no import problem.</summary>
    public enum ImportType { Default = 0, isNotIrRegual, isNotHb75Special }
}

namespace Common.Public.Models
{
    public class TreeViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<TreeViewModel> Children { get; set; } = new List<TreeViewModel>();
    }
}
