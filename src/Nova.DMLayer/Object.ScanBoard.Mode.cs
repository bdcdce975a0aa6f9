/*
 * Groups the receiver card's parameters as plain data for ReceiverCard. ConstData holds cabinet
 * construction, chip capability, flash topology and register groups, and VarData holds the display
 * settings and sizes. The other classes hold the scan-board options, control switches, temperature
 * calibration and per-mode brightness overdrive. Objects with an initialiser start at their
 * defaults, so JSON may leave them out; objects without one, and every array or list, stay null
 * until set.
 */
using System.Collections.Generic;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.DisplayParam;
using Nova.DMLayer.Object.ModuleFlash;
using Nova.DMLayer.Object.RegValue;

namespace Nova.DMLayer.Object.ScanBoard.Mode
{
    public class ConstData
    {
        /// <summary>
        /// Starts as a new instance, but its own ModuleInfos array is still null.
        /// </summary>
        public CabinetConstructionInfo CabinetConstructionInfo { get; set; } = new CabinetConstructionInfo();
        public CapabilityParam CapabilityParam { get; set; } = new CapabilityParam();
        /// <summary>
        /// Has no initialiser, so unlike the two properties above it is null when the JSON leaves
        /// it out.
        /// </summary>
        public ModuleFlashInfo ModuleFlashInfo { get; set; }
        /// <summary>
        /// ChipRegValuesToBytes packs such groups at 6 bytes each, writing red, green and blue as
        /// 16-bit little-endian values and leaving VRed out, so 2 groups give 12 bytes. It takes a
        /// List, so this array needs converting first.
        /// </summary>
        public RegValueGroup[] ChipRegisterGroups { get; set; }
    }

    public class VarData
    {
        /// <summary>
        /// Starts as a new DisplayParamInfo, whose gamma and RGB brightness objects are also
        /// created.
        /// </summary>
        public DisplayParamInfo DisplayParam { get; set; } = new DisplayParamInfo();
        public ushort PhysicalDataGroupCount { get; set; }
        public ushort LogicalDataGroupCount { get; set; }
        /// <summary>
        /// These are bytes, so module counts range from 0 to 255.
        /// </summary>
        public byte ModuleCols { get; set; }
        public byte ModuleRows { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int ModCascadeType { get; set; }
    }

    /// <summary>
    /// The driver chip's timing and capability values.
    /// </summary>
    public class CapabilityParam
    {
        public int MaxGamma { get; set; }
        public byte ICNumber { get; set; }
        public uint ShiftUnitCount { get; set; }
        public uint PointCountPerDriver { get; set; }
        public bool ChannelOutputEnable8081 { get; set; }
        public int ChannelCloseTime8081 { get; set; }
        public bool IsHighValid { get; set; }
        public int GrayDepth { get; set; }
        public int DclkHighRatio { get; set; }
        public int AddrExtendData { get; set; }
        public int GrayModeType { get; set; }
        public int RefNumPerVs { get; set; }
        public int BlankUintNumPerScan { get; set; }
        public int RowChangePoint { get; set; }
        public int GclkCountPerScan { get; set; }
        public int LightTimeRation { get; set; }
        public int TotalUnitCount { get; set; }
        public int LightTime { get; set; }
        public int DclkUnitCycle { get; set; }
        public int DclkPhase { get; set; }
        public int DclkHigh { get; set; }
        public int GclkUnitCycle { get; set; }
        public int GclkPhase { get; set; }
        public int GclkHigh { get; set; }
        public int SubFields { get; set; }
        /// <summary>
        /// Null until set, unlike the int and bool fields around it, which default to zero and
        /// false.
        /// </summary>
        public byte[] SubFieldPart { get; set; }
        public int TotalGclkUintCountPerScan { get; set; }
        public int LowAshCompensationOne { get; set; }
        public int LowAshCompensationTwo { get; set; }
        public bool IsOpenLowAshCompensation { get; set; }
        public int CtrlEndPoint { get; set; }
        public byte AddrExtend { get; set; }
        public int Mbi515xDhT { get; set; }
        public int AutoTotalUnitCount { get; set; }
        public int AutoTotalGclkUnitNumPerScan { get; set; }
        public int AutoRefNumPerVs { get; set; }
        public byte AutoGclkUnitCycle { get; set; }
        public int M1TranCount { get; set; }
        public int M2TranCount { get; set; }
        public int AutoLightTimePerSubFieldNew { get; set; }
        public bool MBI515xResetEn { get; set; }
        public byte Driver24BitEn { get; set; }
    }

    public class Scanboard02Info
    {
        public bool IsIrRegular { get; set; }
        public int ScreenDriveType { get; set; }
        public int LineBias { get; set; }
        public bool ABCDRollOver { get; set; }
        public bool ISSymmetricalOutputMode { get; set; }
        public byte[] BadPointData { get; set; }
        /// <summary>
        /// The six config register arrays are separate, and each is null until set.
        /// </summary>
        public ushort[] FirstConfigRegister { get; set; }
        public ushort[] SecondConfigRegister { get; set; }
        public ushort[] ThirdConfigRegister { get; set; }
        public ushort[] ForthConfigRegister { get; set; }
        public ushort[] FifthConfigRegister { get; set; }
        public ushort[] SixthConfigRegister { get; set; }
        public byte RotationDegree { get; set; }
        public bool GroupExchangeEn { get; set; }
        public byte ScanSequenceAdjustEn { get; set; }
        public bool IsStarSwipPoint { get; set; }
        public bool TranEnCntValid { get; set; }
        public byte RegCfgMode { get; set; }
        public byte DriverDclkMode { get; set; }
        public byte LEDCheckCfgNum { get; set; }
        public byte FistLineGclkAdjustPara { get; set; }
    }

    public class ControlParam
    {
        /// <summary>
        /// ReceiverCard.ControlParam and FunctionConfigHelper.ControlParam each start with their
        /// own new instance, so changing one leaves the other as it was unless one is assigned to
        /// the other.
        /// </summary>
        public bool IOExtendEnable { get; set; }
        /// <summary>
        /// Starts as a new instance, with both function bytes zero.
        /// </summary>
        public IOExtendConfig IOExtendConfig { get; set; } = new IOExtendConfig();
    }

    public class IOExtendConfig
    {
        public byte FunOne { get; set; }
        public byte FunTwo { get; set; }
    }

    /// <summary>
    /// Temperature calibration; Data is a zip archive whose first entry is the table.
    /// </summary>
    public class TempCalibrationInfo
    {
        public byte ThermaCalEn { get; set; }
        public bool IsSwitchEnable { get; set; }
        /// <summary>
        /// ZipUtils.DecompressionData gives the entries in archive order; null or empty Data gives
        /// no entries, and so no table.
        /// </summary>
        public byte[] Data { get; set; }
        public byte ThermaCalBlendPara { get; set; }
    }

    /// <summary>
    /// Temperature calibration of the newer cards; Data is a zip archive whose first entry is the
    /// table.
    /// </summary>
    public class TemperatureCalibrationInfoNew
    {
        /// <summary>
        /// Uses the same zip layout as TempCalibrationInfo.Data. ReceiverCard gives this whole
        /// object no initialiser, so it is null unless the JSON supplies it.
        /// </summary>
        public byte[] Data { get; set; }
        public int BlendMode { get; set; }
        public int InStaWidthBit { get; set; }
        public int InStaHeightBit { get; set; }
        public int InScaleRatio { get; set; }
        public int InMaxDiff { get; set; }
        public int InHeatBalanceParaR { get; set; }
        public int InHeatBalanceParaG { get; set; }
        public int InHeatBalanceParaB { get; set; }
        public int InTempChangeRate0 { get; set; }
        public int InTempChangeRate1 { get; set; }
        public int InTempChangeRate2 { get; set; }
        public int InTempChangeRate3 { get; set; }
        public int InTempChangeRateBitbase { get; set; }
        public int InDeltaTempPara { get; set; }
        public int InTempChangeRatePoit { get; set; }
        public int InAplVarMin { get; set; }
        public int InTempIncManualSet { get; set; }
        public int InHeatBalanceTempBase { get; set; }
        public int InLumLossRatioByTempR { get; set; }
        public int InLumLossRatioByTempG { get; set; }
        public int InLumLossRatioByTempB { get; set; }
        public int InLumColorCompCoefDataR { get; set; }
        public int InLumColorCompCoefDataG { get; set; }
        public int InLumColorCompCoefDataB { get; set; }
        public int InLumLossRatio { get; set; }
        public int InCfgFixedTbase { get; set; }
        public bool AutoMode { get; set; }
        public int[] InDivisionLutRdData { get; set; }
        public bool IsSwitch { get; set; }
        public byte ThermaCalBlendPara { get; set; }
    }

    /// <summary>
    /// ReceiverCard leaves this null by default, and its list is null too, so both need checking
    /// before indexing by mode.
    /// </summary>
    public class MutiModeBrightnessOverDive
    {
        /// <summary>
        /// One entry per mode, in the order of the card's ChipList.
        /// </summary>
        public List<ModeBrightnessOverDive> BrightnessOverDiveList { get; set; }
    }

    public class ModeBrightnessOverDive
    {
        /// <summary>
        /// Starts as a new instance, so a mode entry has overdrive off and a current of zero unless
        /// set.
        /// </summary>
        public BrightnessOverDive BrightnessOverDive { get; set; } = new BrightnessOverDive();
    }

    public class BrightnessOverDive
    {
        public bool IsBrightnessOverDive { get; set; }
        public int BrightnessCur { get; set; }
    }
}
