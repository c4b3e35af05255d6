/*
 * Turns cabinet (ReceiverCard) and module (LEDModuleObject) library files into the list-item
 * models of the library and into the package BaseInfo structure. The string overloads deserialize
 * JSON through ToObject and pass the object to the object overloads. Those overloads read a
 * cabinet's base properties through GetCabinetInfo and return null whenever the properties are
 * unavailable. Driver and decode chip codes become display names through lookups in the chip
 * tables of ArrayChipMarker.Instance, with enum names used when no entry matches. A module's
 * driving mode becomes a localized label through GetScreenDriverType. All members are static and
 * the class keeps no state of its own.
 */
using PDLayer.LibManage.Models;
using LangStrResource;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetPropertySet;
using Nova.DMLayer.Object.Helper;
using Nova.DMLayer.Object.Module;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ChipCommon.Model;

namespace PDLayer.LibManage
{
    /// <summary>文件转换Convert
    /// 
    /// </summary>
    public class FileConvert
    {
        #region CabinetFile to LibraryModel

        /// <summary>箱体库json文件转换为列表项
        /// 
        /// </summary>
        /// <param name="json">json文件转化的字符串</param> 
        /// <returns>箱体文件的列表项</returns>
        public static CabinetLibInfo CabFileToCabinetLibInfo(string json)
        {
            // A null json string yields a null ReceiverCard, which GetCabinetInfo turns into a
            // null result instead of an exception.
            ReceiverCard fileObject = ToObject<ReceiverCard>(json);
            return CabFileToCabinetLibInfo(fileObject);
        }
        /// <summary>模组库json文件转换为列表项
        /// 
        /// </summary>
        /// <param name="json">json文件转化的字符串</param>
        /// <returns>模组文件的列表项</returns>
        public static ModuleLibInfo ModFileToModuleLibInfo(string json)
        {
            // A null json string gives a null module object, and the object overload then returns
            // null.
            LEDModuleObject fileObject = ToObject<LEDModuleObject>(json);
            return ModFileToModuleLibInfo(fileObject);
        }
        /// <summary>箱体文件格式转换为列表项
        /// 
        /// </summary>
        /// <param name="fileObject">箱体文件对象</param>  
        /// <returns>箱体文件的列表项</returns>
        public static CabinetLibInfo CabFileToCabinetLibInfo(ReceiverCard fileObject)
        {
            // A non-null result implies that fileObject, ConstData and CabinetConstructionInfo are
            // all non-null, which the unguarded ConstData accesses further down rely on.
            CabinetBasePropertySet cabinetProperty = GetCabinetInfo(fileObject);
            if (cabinetProperty != null)
            {
                CabinetLibInfo cabinetLibInfo = new CabinetLibInfo();
                cabinetLibInfo.CabinetName = cabinetProperty.Name;
                cabinetLibInfo.ModifyTime = cabinetProperty.ModifiedTime;
                cabinetLibInfo.CabinetType = cabinetProperty.Model;
                cabinetLibInfo.State = cabinetProperty.Status;
                cabinetLibInfo.NewState = cabinetProperty.NewState;
                // Chip names are looked up by code together with the type-pro value, so one chip
                // code can map to different names depending on that value.
                cabinetLibInfo.DecodeChip = ConvertDecodeChip(cabinetProperty.DecType, cabinetProperty.DecodeTypePro);
                cabinetLibInfo.Manufacturer = fileObject.ConstData.FactoryInfo.Manufacture;
                cabinetLibInfo.FolderId = fileObject.ConstData.FactoryInfo.FolderId;
                if (fileObject.Program != null)
                {
                    cabinetLibInfo.ProgramName = fileObject.Program.ProgramName;
                    cabinetLibInfo.Version = fileObject.Program.Version;
                    // Any missing link in the Program, IniInfo and basicInfo chain leaves an empty
                    // string rather than null.
                    cabinetLibInfo.ReceiveCardType = fileObject?.Program?.IniInfo?.basicInfo?.type ?? "";
                }
                cabinetLibInfo.DriverChip = ConvertDrivierChip(cabinetProperty.DriverChipType, cabinetProperty.DriverTypePro);

                // The pixel size from VarData takes precedence, and the property set's pixel size
                // is used only when VarData is absent.
                if (fileObject.VarData != null)
                {
                    cabinetLibInfo.Height = (int)fileObject.VarData.Height;
                    cabinetLibInfo.Width = (int)fileObject.VarData.Width;
                }
                else
                {
                    cabinetLibInfo.Height = cabinetProperty.HeightPixel;
                    cabinetLibInfo.Width = cabinetProperty.WidthPixel;
                }
                // ScanType is narrowed to byte for the list item.
                cabinetLibInfo.ScanCount = (byte)cabinetProperty.ScanType;
                cabinetLibInfo.AmendmentNum = cabinetProperty.AmendmentNum;

                cabinetLibInfo.NCPPublishNum = fileObject.ConstData.CabinetConstructionInfo.FilePropertySet.NCPPublishNum;

                // FileID is filled only when the GUID array exists and has at least one byte;
                // otherwise it keeps the model's default.
                if (fileObject.CabinetConfigGuid?.Any() == true)
                {
                    cabinetLibInfo.FileID = FileIdHelper.ToHexStrFromByte(fileObject.CabinetConfigGuid);
                }

                cabinetLibInfo.IsIrRegular = fileObject.Scanboard02Info.IsIrRegularNew;
                cabinetLibInfo.ModuleNumber = fileObject.ConstData.CabinetConstructionInfo.ModuleInfos.Count();
                // The data-group total takes the first module's DataGroupCount for every module
                // and needs at least one module: 4 modules with a first-module count of 2 give 8.
                cabinetLibInfo.DataGroupNumber = fileObject.ConstData.CabinetConstructionInfo.ModuleInfos.Count() * fileObject.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataGroupCount;
                return cabinetLibInfo;
            }
            else
            {
                return null;
            }
        }
        /// <summary>传入接收卡生成PackageLibrary的结构体
        /// 
        /// </summary>
        /// <param name="fileObject"></param>
        /// <returns></returns>
        public static NcfPackageUtils.BaseInfo CabFileToDimensions(ReceiverCard fileObject, List<CabinetFile> cabinetFiles)
        {
            // Matches entries of cabinetFiles to this cabinet by CabinetName against the property
            // set's Name to take their release state.
            CabinetBasePropertySet cabinetProperty = GetCabinetInfo(fileObject);
            if (cabinetProperty != null)
            {
                NcfPackageUtils.BaseInfo baseInfo = new NcfPackageUtils.BaseInfo();
                baseInfo.name = cabinetProperty.Name;
                // The loop does not stop at the first match, so when several entries share the
                // name the last one sets Status and NewStatus; with no match both keep their
                // defaults.
                foreach (var cabinetFile in cabinetFiles)
                {
                    if (baseInfo.name == cabinetFile.CabinetName)
                    {
                        // The Description text is kept only for states other than the three below,
                        // which are overwritten with fixed English names; for example, Released
                        // becomes "Released".
                        baseInfo.Status = cabinetFile.NewState.Description();
                        if (cabinetFile.NewState == NcfPackageUtils.CabinetFileStatusNew.Incomplete)
                        {
                            baseInfo.Status = "Incomplete";
                        }
                        else if (cabinetFile.NewState == NcfPackageUtils.CabinetFileStatusNew.PendingRelease)
                        {
                            baseInfo.Status = "PendingRelease";
                        }
                        else if (cabinetFile.NewState == NcfPackageUtils.CabinetFileStatusNew.Released)
                        {
                            baseInfo.Status = "Released";
                        }
                        baseInfo.NewStatus = cabinetFile.NewState;
                    }
                }
                baseInfo.icType = ConvertDrivierChip(cabinetProperty.DriverChipType, cabinetProperty.DriverTypePro);
                var chipMarker = ArrayChipMarker.Instance;
                var assignableChipInfo = chipMarker.GetDecodeChipInfo();
                // Unlike ConvertDecodeChip, this looks only in GetDecodeChipInfo and uses
                // ChipName; when no entry matches both code and type-pro, the enum name is used.
                var find = assignableChipInfo.Find(p => (int)cabinetProperty.DecType == p.ChipCode && p.DecodeTypePro == cabinetProperty.DecodeTypePro);
                baseInfo.decodeType = find == null ? cabinetProperty.DecType.ToString() : find.ChipName;
                baseInfo.physicalProperies = new NcfPackageUtils.PhysicalProperies();
                baseInfo.physicalProperies.shape = "rectangle";
                baseInfo.physicalProperies.shapeOrientation = "symmetric";
                baseInfo.physicalProperies.dimensions = new NcfPackageUtils.Dimensions();
                // width and height come from the property set's pixel counts, while
                // horizontalPixels and verticalPixels prefer VarData and fall back to those same
                // counts.
                baseInfo.physicalProperies.dimensions.width = cabinetProperty.WidthPixel;
                baseInfo.physicalProperies.dimensions.height = cabinetProperty.HeightPixel;
                baseInfo.physicalProperies.dimensions.horizontalPixels = (int)(fileObject.VarData?.Width ?? cabinetProperty.WidthPixel);
                baseInfo.physicalProperies.dimensions.verticalPixels = (int)(fileObject.VarData?.Height ?? cabinetProperty.HeightPixel);
                // Module column and row counts are 0 when VarData is missing.
                baseInfo.physicalProperies.dimensions.horizontalLDMs = (int)(fileObject.VarData?.ModuleCols ?? 0);
                baseInfo.physicalProperies.dimensions.verticalLDMs = (int)(fileObject.VarData?.ModuleRows ?? 0);
                // PointSpacing is nullable, and without a value the string "0.001" is written.
                baseInfo.physicalProperies.dimensions.PointInterval = fileObject.ConstData.CabinetConstructionInfo.PropertySet.PointSpacing.HasValue ? fileObject.ConstData.CabinetConstructionInfo.PropertySet.PointSpacing.ToString() : "0.001";
                baseInfo.maxFrameRate = fileObject.ConstData.CabinetConstructionInfo.VsFreMax.ToString();
                baseInfo.luminance = fileObject.ConstData.CabinetConstructionInfo.Luminance.ToString();
                // FreqVersion is converted to int and raised by one, so a missing value gives 1
                // and a stored 2 gives 3.
                baseInfo.FreVerionEnum = (int)(fileObject.FreqVersion ?? 0) + 1;
                baseInfo.CabinetConfigGuid = fileObject.CabinetConfigGuid;
                baseInfo.GuidEnabled = fileObject.GuidEnabled;
                baseInfo.ClientOrderNo = fileObject.ConstData.CabinetConstructionInfo.FilePropertySet.ClientOrderNo;
                return baseInfo;
            }
            else
            {
                return null;
            }
        }
        /// <summary>模组文件格式转换为列表项
        /// 
        /// </summary>
        /// <param name="fileObject">模组文件对象</param>  
        /// <returns>模组文件的列表项</returns>
        public static ModuleLibInfo ModFileToModuleLibInfo(LEDModuleObject fileObject)
        {
            // A null module object yields null.
            if (fileObject != null)
            {
                ModuleLibInfo moduleLibInfo = new ModuleLibInfo();
                moduleLibInfo.DecodeChip = ConvertDecodeChip(fileObject.DecType, fileObject.DecodeTypePro);
                moduleLibInfo.DriverChip = ConvertDrivierChip(fileObject.DriverChipType, fileObject.DriverTypePro);
                moduleLibInfo.Height = fileObject.PixelRows;
                moduleLibInfo.Width = fileObject.PixelCols;
                moduleLibInfo.ScanCount = (byte)fileObject.ScanType;
                moduleLibInfo.ModuleName = fileObject.Name;
                moduleLibInfo.FolderID = fileObject.FolderID;
                moduleLibInfo.State = fileObject.Status;
                moduleLibInfo.ModifyTime = fileObject.ModifyTime;
                // DataGroupCount is stored as text here, unlike the numeric fields around it.
                moduleLibInfo.DataGroupCount = fileObject.DataGroup.ToString();
                // The localized label is computed from ScreenDriverType, SerialColorNum and
                // SerialDotsNumPerColor, which are also copied unchanged below.
                moduleLibInfo.ModuleScreenDriverType = GetScreenDriverType(fileObject);
                moduleLibInfo.DriverChipType = fileObject.DriverChipType;
                moduleLibInfo.DriverTypePro = fileObject.DriverTypePro;
                moduleLibInfo.DecodeChipType = fileObject.DecType;
                moduleLibInfo.DecodeTypePro = fileObject.DecodeTypePro;
                moduleLibInfo.ScreenDriverType = fileObject.ScreenDriverType;
                moduleLibInfo.SerialColorNum = fileObject.SerialColorNum;
                moduleLibInfo.SerialDotsNumPerColor = fileObject.SerialDotsNumPerColor;
                return moduleLibInfo;
            }
            else
            {
                return null;
            }
        }
        /// <summary>获取箱体信息
        /// 
        /// </summary>
        /// <param name="fileObject">输入文件对象</param>
        /// <returns>CabinetBasePropertySet 箱体信息类型</returns>
        public static CabinetBasePropertySet GetCabinetInfo(ReceiverCard fileObject)
        {
            // Each link is checked so a partly filled object yields null instead of throwing; both
            // converters above turn that null into a null result.
            if (fileObject != null && fileObject.ConstData != null && fileObject.ConstData.CabinetConstructionInfo != null)
            {
                return fileObject.ConstData.CabinetConstructionInfo.GetBasePropertySet();
            }
            return null;
        }
        #endregion
        #region Json Convert Object
        /// <summary>将数据对象转换为json
        /// 
        /// </summary>
        /// <param name="obj">数据对象</param>
        /// <returns>json文件转化的字符串</returns>
        public static string ToJson(Object obj)
        {
            // Uses Newtonsoft's default settings, the same ones ToObject uses for reading.
            return JsonConvert.SerializeObject(obj);
        }
        /// <summary>将字符串转换为数据对象
        /// 
        /// </summary>
        /// <typeparam name="T">数据对象类型</typeparam>
        /// <param name="json">json文件转化的字符串</param> 
        /// <returns>数据对象</returns>
        public static T ToObject<T>(String json)
        {
            // A null string returns default(T), which is null for reference types, so callers must
            // handle a null result.
            if (json != null)
                return JsonConvert.DeserializeObject<T>(json);
            else
                return default(T);
        }
        #endregion

        /// <summary>
        /// The code and type-pro are first converted through ConvertGroupChipId, and the first chip
        /// table entry matching both converted values supplies the display name.
        /// </summary>
        public static string ConvertDrivierChip(ModuleChipType chipType, int driverTypePro)
        {
            var chipMarker = ArrayChipMarker.Instance;
            var driveChips = chipMarker.GetChipInfo();
            // driverTypePro is narrowed to byte, keeping only its low eight bits, so 256 is
            // treated as 0.
            ModuleChipType.ConvertGroupChipId(chipType.ChipCode, (byte)driverTypePro, out var newChipCode, out var newType);
            foreach (var chip in driveChips)
            {
                if (chip.ChipCode == newChipCode && chip.DriverTypePro == newType)
                {
                    return chip.ChipDisplayName;
                }
            }
            // Without a table match, the chip is cast to OldModuleChipType and that enum's member
            // name is returned; Enum.GetName gives null when no member has the value.
            return Enum.GetName(typeof(OldModuleChipType), (OldModuleChipType)chipType);
        }

        /// <summary>
        /// Searches all decode chips, not only the assignable ones, and takes ChipConvertName from
        /// the first entry matching both the numeric code and decodeTypePro.
        /// </summary>
        public static string ConvertDecodeChip(ModuleDecodeType DecType, int decodeTypePro)
        {
            var chipMarker = ArrayChipMarker.Instance;
            var decodeChips = chipMarker.GetAllDecodeChipInfo();
            var chipName = decodeChips.Find(p => (int)DecType == p.ChipCode && p.DecodeTypePro == decodeTypePro)?.ChipConvertName;
            // A missing entry or an empty converted name falls back to the enum's ToString, which
            // gives the member name or, for an undefined value, its number.
            if (string.IsNullOrEmpty(chipName))
            {
                return DecType.ToString();
            }
            return chipName;
        }

        public static string GetScreenDriverType(LEDModuleObject lEDModuleObject)
        {
            // A null module and every driver type other than AdjacentSerial get the
            // parallel-driver label.
            if (lEDModuleObject == null)
            {
                return LangStrResource.ModeBase.GetLangStrEx("并行驱动", "Module_ConcurrentDriver_Str");
            }
            else if (lEDModuleObject.ScreenDriverType == ModuleScreenDriverType.AdjacentSerial)//邻点串行
            {
                // Only three serial colors with 1, 8, 12 or 16 dots per color get their own label;
                // for example, 3 colors with 8 dots selects the 8-point text.
                if (lEDModuleObject.SerialColorNum == 3 && lEDModuleObject.SerialDotsNumPerColor == 1)//3色1位
                {
                    return LangStrResource.ModeBase.GetLangStrEx("三色1点串行", "Module_threeColor1Point_Str");
                }
                else if (lEDModuleObject.SerialColorNum == 3 && lEDModuleObject.SerialDotsNumPerColor == 8)//3色8位
                {
                    return LangStrResource.ModeBase.GetLangStrEx("三色8点串行", "Module_threeColor8Point_Str");
                }
                else if (lEDModuleObject.SerialColorNum == 3 && lEDModuleObject.SerialDotsNumPerColor == 12)//3色12位
                {
                    return LangStrResource.ModeBase.GetLangStrEx("三色12点串行", "Module_threeColor12Point_Str");
                }
                else if (lEDModuleObject.SerialColorNum == 3 && lEDModuleObject.SerialDotsNumPerColor == 16)//3色16位
                {
                    return LangStrResource.ModeBase.GetLangStrEx("三色16点串行", "Module_threeColor16Point_Str");
                }
                else
                {
                    // Any other adjacent-serial combination, such as 4 colors or 3 colors with 2
                    // dots, falls back to the 1-point label.
                    return LangStrResource.ModeBase.GetLangStrEx("三色1点串行", "Module_threeColor1Point_Str");
                }
            }
            else
            {
                return LangStrResource.ModeBase.GetLangStrEx("并行驱动", "Module_ConcurrentDriver_Str");
            }
        }
    }
}
