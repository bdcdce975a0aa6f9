/*
 * Declares the command set for a receiver card and the small types it uses. SmartSetMode and
 * KillMode select options for SetSmartMode and SetKillMode, and ScanBoardSendParams pairs a
 * parameter block with its card address and timings. All methods except SendFixVlaue and
 * SaveCommand return a PackageResult, where 0 is success.
 */
using System;
using System.Collections.Generic;
using Nova.DMLayer.Common;
using ProtocalLibComomon;
using SI.ControllerMode.Equipment;

namespace ScanBoardAccessor.CommonMode
{
    /// <summary>
    /// The commands a caller sends to the receiver card.
    /// </summary>
    public interface IParamCommand
    {
        void SendFixVlaue(float data);
        PackageResult SendNomalBright(float brightPercent);
        PackageResult SendGamma(double gammaValue, bool inCabinet);
        PackageResult SendTestFrame(byte testValue);
        /// <summary>
        /// A call with one argument binds to the overload above, because C# prefers the candidate
        /// that needs no omitted optional arguments; pass a list or flag to reach this one.
        /// </summary>
        PackageResult SendTestFrame(byte testValue, List<AbstractEquipment> listEquip = null, bool isBroad = false);
        PackageResult SendNomalTestFrame();
        /// <summary>
        /// Likewise, a call with no arguments goes to the parameterless SendNomalTestFrame above.
        /// </summary>
        PackageResult SendNomalTestFrame(List<AbstractEquipment> listEquip = null, bool isBroad = false);
        PackageResult SendBlackTestFrame(bool isBlack);
        PackageResult SendLockTestFrame(bool isLock);
        PackageResult SendFrequency(int frequency);
        /// <summary>
        /// The defaults match those of IDataAccessor.SendData: public device, no equipment list and
        /// no broadcast.
        /// </summary>
        PackageResult SendScanBord(bool isNCP = false, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false);
        /// <summary>
        /// clientTimeout defaults to 30000, the same as in IDataAccessor.SendData.
        /// </summary>
        PackageResult Set18BitGammaTable(Tuple<byte[], byte[], byte[], byte[], byte[], byte[]> gammaTable, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000);
        void SaveCommand(string filename = "");
        PackageResult SetMutiModeData(bool isNCP = false, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false);
        PackageResult SendFrequencyData(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false);
        PackageResult UpdateState();
        PackageResult UpdateGamma(float gamma = 2.35F, int gammatype = 3);
        PackageResult SendScanBordSmartParam(bool isSmart, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false);
        PackageResult SetSmartMode(SmartSetMode smartMode);
        /// <summary>
        /// The enum's numeric value is the byte that the OE polarity register takes.
        /// </summary>
        PackageResult SetOEPority(ModuleOEPolarityType OEPority);
        PackageResult SetKillMode(KillMode killMode);
        PackageResult SetSerialRGBCode(byte data);
        PackageResult SetConcurrentRGBCode(byte data);
        PackageResult SetDataGroupInModule(byte dataGroup);
        PackageResult ReloadScanParamFromSpiFlash();
        PackageResult SetDataGroupSequenceInModule(byte[] dataGroupSequence);
        PackageResult SetRowsCtrlByDataGroupInModule(byte[] rowsCtrlByDataGroup);
        PackageResult SetStartPositionOfDataGroupInModule(byte[] startPositionOfDataGroup);
        PackageResult SeModuleDataDirectionType(ModuleDataDirectionType dataDirectionType);
        PackageResult SetModulePointTable(byte[] data);
        PackageResult SetSmartModeGenerateLineTable();
        PackageResult SendParamBeforeDistribute(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false);
        PackageResult SolidParam(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, byte[] data = null);
        PackageResult SendCustomGamma(int[] gammaValue);
    }

    public enum SmartSetMode
    {
        Normal,
        Smart
    }

    public enum KillMode
    {
        OpenKill,
        CloseKill
    }

    /// <summary>
    /// One parameter block and the card address it goes to.
    /// </summary>
    public class ScanBoardSendParams
    {
        /// <summary>
        /// Carries the same five items as a Block: data, a 32-bit address and three millisecond
        /// times. There is no length field, so a block's size is ParamsData's length.
        /// </summary>
        public byte[] ParamsData { get; set; }
        public uint ScanBdAddr { get; set; }
        public int DelayMillisecond { get; set; }
        public int OverMillisecond { get; set; }
        public int AfterOverMillisecond { get; set; }
    }
}
