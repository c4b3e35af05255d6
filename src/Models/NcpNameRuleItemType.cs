/*
 * Lists the items a name rule for Ncp exports can be built from, such as cabinet data and export
 * date.
 */
namespace PDLayer.LibManage.Models
{
    public enum NcpNameRuleItemType
    {
        Manufacturer,

        CabinetName,

        CabinetSize,

        ResolutionRatio,

        ClientOrderNo,

        RevisionNo,

        DriverIC,

        ScanCount,

        ViewRefreshRate,

        GrayScale,

        MaxFrameRate,

        PeakBrightness,

        ExportNcpDate
    }
}
