/*
 * Classifies program files by kind, with Unknown as the zero default.
 */
namespace PDLayer.LibManage.Models
{
    public enum ProgramFileEnum
    {
        Unknown = 0,

        Image,

        Ini,

        Zip,

        Config_Xml,  

        FPGA_Dat,

        MCU_Dat,

        MCU_NDA_Dat,

        FONT_Dat,

        TABLE_Dat,

        FUNCTION_Dat
    }
}
