/*
 * Holds a cabinet's layout as plain data. CabinetConstructionInfo carries the module array and a
 * PropertySet that groups correction and function-flag settings; each ModuleInfo carries its
 * data-group wiring, point table and scan codes. Nested setting objects start as new instances, so
 * a JSON that leaves them out still gives objects at their defaults, while every array stays null
 * until set. GetDataGroupInCabinet is the only logic: it looks up which cabinet data group a
 * module's data group maps to.
 */
using Nova.DMLayer.Common;

namespace Nova.DMLayer.Object.CabinetConstruction
{
    /// <summary>
    /// A cabinet's modules and its cabinet-wide settings.
    /// </summary>
    public class CabinetConstructionInfo
    {
        public ModuleInfo[] ModuleInfos { get; set; }
        public PropertySet PropertySet { get; set; } = new PropertySet();
        public bool IsLargePayLoad { get; set; }
        public int LogicalDataGroupCount { get; set; }
        public int PhysicalDataGroupCount { get; set; }
        public int RealDataGroupCount { get; set; }
        public ushort ModuleDriverChipType { get; set; }
        public int ModuleScreenDriverType { get; set; }
        public int Width { get; set; }
    }

    public class ModuleInfo
    {
        /// <summary>
        /// A ModuleChipType number held as a ushort, so it can also carry a chip number that the
        /// enum does not name.
        /// </summary>
        public ushort DriverChipType { get; set; }
        public ModuleGroupInfo[] ModuleGroupInfoArr { get; set; }
        public ModulePointInfo[] ModulePointInfos { get; set; }
        public int OneChipDriverPointNum { get; set; }
        public DataGroupDriverChipNumPair[] DataGroupDriverChipNumPairArray { get; set; }
        public ModuleDataDirectionType DataDirectionType { get; set; }
        public int PixelCols { get; set; }
        public int PixelRows { get; set; }
        public int ScanType { get; set; }
        /// <summary>
        /// Its numeric value is the byte written to the card's OE polarity register: High is 0 and
        /// Low is 1.
        /// </summary>
        public ModuleOEPolarityType OePolarity { get; set; }
        public ModuleDecodeType DecodeChipType { get; set; }
        public int DataGroupCount { get; set; }
        public byte[] DataGroupSequence { get; set; }
        public int TotalPointInTable { get; set; }
        public ModuleScreenDriverType ScreenDriverType { get; set; }
        public byte[] ScanABCDCode { get; set; }
        public byte[] RgbCode { get; set; }
        public byte[] StartPositionOfDataGroup { get; set; }
        public byte[] SerialRGBCode { get; set; }
        public byte SerialColorNum { get; set; }
        public byte SerialDotsNumPerColor { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
    }

    /// <summary>
    /// One data group of a module and the cabinet data group it is wired to.
    /// </summary>
    public class ModuleGroupInfo
    {
        /// <summary>
        /// GetDataGroupInCabinet returns -1 when nothing matches, so a stored -1 cannot be told
        /// apart from a missing entry.
        /// </summary>
        public int DataGroupInCabinet { get; set; }
        public int DataGroupInModule { get; set; }
        public int ConnectIndex { get; set; }
        public int ConnectIndexOfRunLine { get; set; }

        /// <summary>
        /// The cabinet data group of the entry whose DataGroupInModule matches, -1 when none does.
        /// </summary>
        public static int GetDataGroupInCabinet(ModuleGroupInfo[] groupInfoArr, int dataGroupInModule)
        {
            // Scans in array order and returns at the first match, so with duplicate
            // DataGroupInModule values the earliest entry wins, and a null array throws in the
            // foreach. Example: with entries (module 0 → cabinet 3) and (module 1 → cabinet 5),
            // asking for 1 gives 5.
            foreach (ModuleGroupInfo groupInfo in groupInfoArr)
            {
                if (groupInfo.DataGroupInModule == dataGroupInModule)
                {
                    return groupInfo.DataGroupInCabinet;
                }
            }
            // Reached for an empty array or when nothing matches; with the example above, asking
            // for 2 gives -1.
            return -1;
        }
    }

    public class ModulePointInfo
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int DataGroupIndex { get; set; }
        public int ScanIndex { get; set; }
        public int PositionIndex { get; set; }
    }

    public class DataGroupDriverChipNumPair
    {
        public int DriverChipNum { get; set; }
    }

    public class PropertySet
    {
        public FourthCorrectParameter FourthCorrectParameter { get; set; } = new FourthCorrectParameter();
        public FunctionFlagPropertySet FunctionFlagPropertySet { get; set; } = new FunctionFlagPropertySet();
    }

    public class FourthCorrectParameter
    {
        public bool ChromaCorrectEn { get; set; }
        public bool BrightnessEn { get; set; }
        public bool GrayCorrectEn { get; set; }
        public bool LowGrayCorrectEn { get; set; }
        public bool EdgeCorrectionSwitch { get; set; }
        /// <summary>
        /// Also starts as a new instance, with Enable false and every threshold and coefficient
        /// zero.
        /// </summary>
        public CorrectionThreshold CorrectionThreshold { get; set; } = new CorrectionThreshold();
    }

    public class CorrectionThreshold
    {
        public bool Enable { get; set; }
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public float RCoef { get; set; }
        public float GCoef { get; set; }
        public float BCoef { get; set; }
        public float VCoef { get; set; }
    }

    public class FunctionFlagPropertySet
    {
        public bool IsGalnoTix { get; set; }
        public int SwitchState { get; set; }
        public int SpeedLevel { get; set; }
        public float StartFan { get; set; }
        public float StopFan { get; set; }
        public bool CaAfterglowSwitch { get; set; }
        public bool CaAfterglowPolarity { get; set; }
        public bool IndicatorLightSwitch { get; set; }
        public int PictureStatus { get; set; }
        public int NoDviPictureStatus { get; set; }
        public bool BrightnessSlowRiseSwitch { get; set; }
        public int EMCIndex { get; set; }
        public bool LowLatencyEn { get; set; }
    }
}
