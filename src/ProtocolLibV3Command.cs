/*
 * Builds third-generation protocol register writes for LED receiving and scan boards and delivers
 * them through an IDataAccessor; the writes cover brightness, gamma tables, test frames, display
 * timing, temperature correction and whole parameter batches. Each write built here goes through
 * SendPackage, which appends to binPackAge while isSaveFile is true and otherwise sends at once.
 * The batch methods set isSaveFile, clear binPackAge, queue a sequence of writes, log it with
 * SaveCommand and then clear isSaveFile. They then deliver the queue, either as one bin page over
 * the network or package by package with a connection check before and after. Card data is read
 * from the shared receiver card, and inside a batch the helpers run in the order SetNcpSpace,
 * SetStep1, SetDecodeParam, SetStep2.
 */
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.DisplayParam;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using Nova.SILayer.HardwareWrapper;
using Nova.SILayer.InternalObject;
using PDLayer.Bin;
using ProtocalLibComomon;
using ProtocalLibComomon.Logic;
using ScanBoardAccessor.CommonMode;
using ScanBoardAccessor.Opration;
using SI.ControllerMode;
using SI.ControllerMode.Equipment;
using SI.ControllerNetworkLayer;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using ChipCommon.Interfaces;
using ControllerLib;
using ThirdGenProtocolLib;
using Nova.DMLayer.Common;

namespace ScanBoardAccessor
{
    /// <summary>
    /// The queue and the queue flag are instance fields shared by every method, so one batch must
    /// finish on an instance before another starts there.
    /// </summary>
    public class ProtocolLibV3Command : IParamCommand
    {
        /// <summary>
        /// Written only by SendFixVlaue and read by SendThermal: a positive value goes into bytes
        /// 1–2 of the temperature table, truncated to an integer and split into low and high bytes.
        /// For example, 300.7 becomes 300 (0x12C), giving 0x2C, 0x01. Zero or a negative value
        /// selects the default 0x78, 0x00 instead.
        /// </summary>
        public float FixValue { get; set; }
        /// <summary>
        /// Resolved on every access from the shared constant-value singleton, so each read sees
        /// whichever card is current at that moment. Only SendGamma, SendScanBordSmartParam and
        /// SendParamBeforeDistribute test it for null before use.
        /// </summary>
        public ReceiverCard card => CommonConstValue.Instance.ReceiverCardInstance;
        public bool IsSaveCMD
        {
            get
            {
                try
                {
                    // Read from the application settings on every access. A missing key makes
                    // ToString throw, and text that is not a boolean makes Parse throw; both are
                    // caught, so command logging is off unless the key parses to true.
                    return bool.Parse(ConfigurationManager.AppSettings["SaveCommand"].ToString());
                }
                catch
                {
                    return false;
                }
            }
        }
        public string CommandFile
        {
            get
            {
                // Directory that SaveCommand writes its logs into; SaveCommand creates it when it
                // does not exist.
                return Common.Params.ConstPathValue.CMDFilePath;
            }
        }

        public int CommandDataLength
        {
            get
            {
                try
                {
                    // Longest payload, in bytes, that SaveCommand prints as hex. A missing or
                    // non-numeric setting falls back to 256.
                    return int.Parse(ConfigurationManager.AppSettings["CommandDataLength"].ToString());
                }
                catch
                {
                    return 256;
                }
            }
        }

        /// <summary>
        /// Only stores the value. It has an effect the next time SendThermal builds the temperature
        /// table.
        /// </summary>
        public void SendFixVlaue(float data)
        {
            FixValue = data;
        }
        /// <summary>
        /// 发送亮度
        /// </summary>
        public PackageResult SendNomalBright(float brightPercent)
        {
            // Converts the percentage to a 12-bit value. For example, 50 gives 50*4095/100 =
            // 2047.5, which truncates to 2047 (0x7FF). The high eight bits (0x7F) go to
            // 0x02000001, and the low four bits, moved into the high nibble (0xF0), go to
            // 0x020001E6.
            var resultBright = (uint)(brightPercent * 4095 / 100.0);
            // The result of this first write is discarded; the method returns only the result of
            // the second write. During a batch both writes are queued rather than sent.
            SendPackage(GetPackage(new[] { (byte)((resultBright >> 4) & 0xFF) }, 0x02000001, 0, 0), true, clientTimeout: 2000);
            // Updates the software model between the two writes, so the model holds the new
            // percentage whatever the hardware writes return.
            SetCardBrightness(brightPercent);
            return SendPackage(GetPackage(new[] { (byte)((resultBright << 4) & 0xF0) }, 0x020001E6, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 发送gama表
        /// </summary>
        public PackageResult SendGamma(double gammaValue, bool inCabinet)
        {
            // Stops before SendGammaInfo, which reads the card's capability and display data.
            if (card == null)
            {
                return PackageResult.ParameterException;
            }

            // Uses a fixed 2000 ms client timeout for every write SendGammaInfo issues.
            return SendGammaInfo(gammaValue, inCabinet, 2000);
        }

        /// <summary>
        /// 发送测试帧
        /// </summary>
        /// <param name="testValue">0 ，8，9，10：测试图 255：开黑屏 12：锁屏 13：开充电</param>
        public PackageResult SendTestFrame(byte testValue)
        {
            // Uses the same register and payload as the overload below, but always targets the
            // public device with no equipment list.
            return SendPackage(GetPackage(new[] { testValue }, 0x02000101, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 发送测试帧
        /// </summary>
        /// <param name="testValue">0 ，8，9，10：测试图 255：开黑屏 12：锁屏 13：开充电</param>
        public PackageResult SendTestFrame(byte testValue, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Passes false for the public-device flag, so the equipment list and the broadcast
            // flag choose where the frame goes.
            return SendPackage(GetPackage(new[] { testValue }, 0x02000101, 0, 0), false, listEquipment: listEquip, isBroadcast: isBroad, clientTimeout: 2000);
        }

        public PackageResult SendNomalTestFrame()
        {
            // The payload is one zero byte, so this call is the same as SendTestFrame(0).
            return SendPackage(GetPackage(new byte[1], 0x02000101, 0, 0), true, clientTimeout: 2000);
        }

        public PackageResult SendNomalTestFrame(List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return SendPackage(GetPackage(new byte[1], 0x02000101, 0, 0), false, listEquipment: listEquip, isBroadcast: isBroad, clientTimeout: 2000);
        }

        /// <summary>
        /// 发送黑屏帧
        /// </summary>
        /// <param name="isBlack"></param>
        public PackageResult SendBlackTestFrame(bool isBlack)
        {
            // Writes 0xFF when isBlack is true and a single zero byte otherwise. SetKillMode
            // writes the same two values to this same register.
            if (isBlack)
            { return SendPackage(GetPackage(new byte[1] { 0xFF }, 0x02000100, 0, 0), true, clientTimeout: 2000); }
            else
            { return SendPackage(GetPackage(new byte[1], 0x02000100, 0, 0), true, clientTimeout: 2000); }
        }
        /// <summary>
        /// 发送锁屏帧
        /// </summary>
        /// <param name="isLock"></param>
        public PackageResult SendLockTestFrame(bool isLock)
        {
            // Uses the same 0xFF-or-zero pattern as SendBlackTestFrame, on register 0x02000102.
            if (isLock)
            { return SendPackage(GetPackage(new byte[1] { 0xFF }, 0x02000102, 0, 0), true, clientTimeout: 2000); }
            else
            { return SendPackage(GetPackage(new byte[1], 0x02000102, 0, 0), true, clientTimeout: 2000); }
        }

        /// <summary>
        /// 发送显示频率
        /// </summary>
        public PackageResult SendFrequency(int frequency)
        {
            // Divides the frequency by 8 and rounds with Math.Round's default to-even rule. For
            // example, 60 gives 7.5, which rounds to 8, while 100 gives 12.5, which rounds to 12
            // rather than 13.
            var value = (int)Math.Round(frequency / 8.0f, 0);
            // BitConverter uses machine byte order, which is little-endian on common platforms, so
            // scanData carries the low three bytes low byte first. Any bits above 24 are dropped.
            var data = BitConverter.GetBytes(value);

            var scanData = new byte[3];
            scanData[0] = data[0];
            scanData[1] = data[1];
            scanData[2] = data[2];

            // The result of this preparatory 0x05 write is not checked; only the data write below
            // decides whether the trigger is sent.
            SendPackage(GetPackage(new byte[1] { 0x05 }, 0x0200010C, 0, 0), true, clientTimeout: 2000);
            var result = SendPackage(GetPackage(scanData, 0x0200010D, 0, 0), true, clientTimeout: 2000);

            // During a batch SendPackage returns General, so this test fails and the trigger write
            // is never queued. It is sent only when the data write returned Success directly.
            if (result == PackageResult.Success)
            {
                // Waits 20 ms between the data write and the zero written to 0x010000C1.
                Thread.Sleep(20);
                return SendPackage(GetPackage(new byte[1] { 0 }, 0x010000C1, 0, 0), true, clientTimeout: 2000);
            }

            return result;
        }

        /// <summary>
        /// 发送数据到扫描板
        /// </summary>
        public PackageResult SendScanBord(bool isNCP = false, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // From here on, SendPackage only queues. Clearing the queue keeps packages from an
            // earlier batch from being delivered again.
            isSaveFile = true;
            binPackAge.Clear();
            // Opens the batch with a zero byte to 0x010000C6 and a 50 ms sleep; the batch closes
            // with 0x01 to the same register just before delivery.
            SendPackage(GetPackage(new byte[1], 0x010000C6, 50, 0), isPublicD, listEquip, isBroad);

            // Both casts yield null when the selected chip does not implement the interface, and
            // the step helpers check for null. SelectChipModelIndex must be a valid index into
            // ChipList or the indexing throws.
            var chip = card.ChipList[card.SelectChipModelIndex] as IChipCommon;
            var chip2 = card.ChipList[card.SelectChipModelIndex] as ICommunication2;
            // Zeroes both brightness registers before the parameters are queued; SendNomalBright
            // near the end of the batch queues the card's real brightness again.
            SendPackage(GetPackage(new byte[1] { 0x00 }, 0x02000001, 0, 0), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(new byte[1] { 0x00 }, 0x020001E6, 0, 0), isPublicD, listEquip, isBroad);

            SendPackage(GetPackage(new byte[2] { 0x00, 0x40 }, 0x020004A2, 0, 0), isPublicD, listEquip, isBroad);

            #region 发送参数

            // Parameter data for the current card is prepared through the ScanBoardOperate
            // singleton. The loop below replays ScanBoardRecordNoSendParamsList from the accessor
            // singleton.
            var paramsList = NormalSingleton<ScanBoardOperate>.Instance.GetAllScanDBSendData(card);
            NormalSingleton<ScanBoardOperate>.Instance.ScanDBSendPackageList(paramsList);

            // When the list is null, the lifted comparison with a null Count is false, so the loop
            // queues nothing. Each entry keeps its own address, delay, timeout and after-timeout
            // values.
            for (var i = 0; i < NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList?.Count; i++)
            {
                this.SendPackage(this.GetPackage(NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ParamsData, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ScanBdAddr, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].DelayMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].OverMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);
            }

            #region HighBitDepth 灰阶数组版本（仅对12比特和14比特有效）

            // Only with high-bit-depth support are the gamma packages from FormateVonversion
            // appended. A null package list is skipped without error.
            if (Common.Params.ConstFunctionList.Instance.IsSupportHighBitDepth)
            {
                Dictionary<TBSGamma.GammaSource, List<Dictionary<bool, int[]>>> gammaDict = TBSGamma.GammaCommon.Instance.GetGammaTable();
                List<PackageRequestV3> packages = FormateVonversion(gammaDict);

                if (packages != null)
                {
                    foreach (PackageRequestV3 item in packages)
                    {
                        // Queued like every other write in this method, so the target arguments
                        // given here are not used; delivery later uses the method's own isPublicD,
                        // listEquip and isBroad.
                        SendPackage(item, true);
                    }
                }
            }
            #endregion
            //ncp空间
            SetNcpSpace(isPublicD, listEquip, isBroad);
            // The step helpers must run in this order; SetStep1 and SetStep2 together bracket the
            // chip's bin blocks and the decode-chip blocks between them.
            SetStep1(chip, chip2, isPublicD, listEquip, isBroad);
            SetDecodeParam(chip);
            SetStep2(chip, isPublicD, listEquip, isBroad);
            #endregion

            #region 发送使能

            // 判断箱体分组
            NormalSingleton<ReceiverCardOperate>.Instance.GetRealPhysicalGroup(out var typeBuffer, card.ConstData.CabinetConstructionInfo);
            // typeBuffer comes from GetRealPhysicalGroup for the cabinet construction info and is
            // written in full to 0x24000000 with a 100 ms sleep.
            SendPackage(GetPackage(typeBuffer.ToArray(), 0x24000000, 100), isPublicD, listEquip, isBroad);

            // Replays BigDataNoSendParamsList in the same way as the earlier record list; a null
            // list queues nothing.
            for (var i = 0; i < NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList?.Count; i++)
            {
                this.SendPackage(this.GetPackage(NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].ParamsData, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].ScanBdAddr, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].DelayMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].OverMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);
            }
            #endregion
            #region 温度校正
            // A card without TempCalibrationInfo starts from an enable byte of 0.
            var thermalEnable = card.TempCalibrationInfo?.ThermaCalEn ?? 0;

            if (card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true)
            {
                // Sets bit 1 of the enable byte. For example, 0x51 becomes 0x53; on the other
                // branch, masking with 0xFD turns 0x53 back into 0x51 and leaves all other bits
                // unchanged.
                thermalEnable = (byte)(0x02 | thermalEnable);
            }
            else
            {
                thermalEnable = (byte)(0xfd & thermalEnable);
            }

            // The packed temperature data is queued only when the switch is enabled and the
            // compressed data is present and not empty.
            if (card.TempCalibrationInfo != null && card.TempCalibrationInfo.IsSwitchEnable && card.TempCalibrationInfo.Data != null && card.TempCalibrationInfo.Data.Length != 0)
            {
                var temperatureCalibrationInfo = card.TempCalibrationInfo;

                // Only the Value of the first decompressed entry is used below; any further
                // entries are ignored.
                var obj = ZipUtils.DecompressionData(temperatureCalibrationInfo.Data); 


                if (obj.Count > 0)
                {
                    // Writes the enable byte and the blend parameter first, then the data block
                    // sits between 0x05 and 0x00 written to 0x01000075.
                    SendPackage(GetPackage(new byte[1] { thermalEnable }, 0x020001F9, 100), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[1] { temperatureCalibrationInfo.ThermaCalBlendPara }, 0x020001FA, 100), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[1] { 0x05 }, 0x01000075, 100), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(obj.ElementAt(0).Value, 0x2C000000, 100), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[4] { 0x05, 0x01, 0x00, 0x00 }, 0x3D000032), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[1] { 0x00 }, 0x01000075, 100), isPublicD, listEquip, isBroad);
                }

                // 发送主模块上保存温度校正数据
                if (isSaveFile && isNCP)
                {
                    // Estimates a sleep time from the pixel count using integer division. For
                    // 1024x512, 8388608/65535 = 128, times 380 gives 48640; 8388608/255 = 32896,
                    // times 0.3 gives 9868; (48640+9868)/4 = 14627 ms. A 256x128 card yields 914,
                    // which is raised to 1000.
                    var time = ((int)(card.VarData.Width * card.VarData.Height * 16u / 65535u * 380u) + (int)(card.VarData.Width * card.VarData.Height * 16u / 255u * 0.3)) / 4;
                    if (time < 1000)
                    {
                        time = 1000;
                    }

                    // The upper bound is 100000 ms.
                    if (time > 100000)
                    {
                        time = 100000;
                    }

                    // The clamped time becomes the sleep of this zero write to 0x010000A8,
                    // together with a 3000 ms timeout.
                    SendPackage(GetPackage(new byte[1] { 0 }, 0x010000A8, time, 3000), isPublicD, listEquip, isBroad);
                }
            }
                

            // Queues the new-format temperature data, when it exists, after the older data above.
            SendThermal(isPublicD, listEquip, isBroad);

            // Fan and switch settings are queued only when the whole chain down to
            // FunctionFlagPropertySet is non-null.
            if (card != null && card.ConstData != null && card.ConstData.CabinetConstructionInfo != null && card.ConstData.CabinetConstructionInfo.PropertySet != null && card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet != null)
            {
                if (card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.IsGalnoTix)
                {
                    // Maps SwitchState 0, 1 and 2 to 0x05, 0x01 and 0x08. Any other value writes
                    // nothing to 0x0200018F.
                    switch (card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.SwitchState)
                    {
                        case 0:
                            {
                                SendPackage(GetPackage(new[] { (byte)0x05 }, 0x0200018F, 0), isPublicD, listEquip, isBroad);
                            }
                            break;
                        case 1:
                            {
                                SendPackage(GetPackage(new[] { (byte)0x01 }, 0x0200018F, 0), isPublicD, listEquip, isBroad);
                            }
                            break;
                        case 2:
                            {
                                SendPackage(GetPackage(new[] { (byte)0x08 }, 0x0200018F, 0), isPublicD, listEquip, isBroad);
                            }
                            break;
                    }

                    // Queues SpeedLevel, then StartFan and StopFan, with each fan value doubled
                    // before it is cast to one byte.
                    SendPackage(GetPackage(new[] { (byte)card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.SpeedLevel }, 0x02000105, 0), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new[] { (byte)(card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StartFan * 2) }, 0x0200019E, 0), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new[] { (byte)(card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StopFan * 2) }, 0x0200019F, 0), isPublicD, listEquip, isBroad);
                }
                else
                {
                    // Without IsGalnoTix, a two-byte payload goes to 0x0200049F: StopFan cast to a
                    // byte, followed by the byte that FloatHelper.DecimalToByte returns for the
                    // same value.
                    SendPackage(GetPackage(new[] { (byte)card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StopFan,
                                Commom.Helper.FloatHelper.DecimalToByte(card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StopFan)

                            }, 0x0200049F, 0), isPublicD, listEquip, isBroad);
                }
            }

            // LowGrayCorrectEn chooses 0x05 or zero for both 0x0200049E and 0x010000C7. Both
            // branches end with 0x01 written to 0x01000090 and a 2000 ms sleep.
            if (card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true)
            {
                SendPackage(GetPackage(new[] { (byte)5 }, 0x0200049E, 0), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new[] { (byte)0x05 }, 0x010000C7, 100), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new[] { (byte)0x01 }, 0x01000090, 2000), isPublicD, listEquip, isBroad);
            }
            else
            {
                SendPackage(GetPackage(new byte[1], 0x0200049E, 0), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1], 0x010000C7, 100), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new[] { (byte)0x01 }, 0x01000090, 2000), isPublicD, listEquip, isBroad);
            }

            #endregion
            // The enable byte is written again here with no delay, after SendThermal may have
            // written its own value to 0x020001F9, so this enable byte is the last one the batch
            // holds.
            SendPackage(GetPackage(new byte[1] { thermalEnable }, 0x020001F9, 0), isPublicD, listEquip, isBroad);
            #region 发送亮度，行时间补偿，色彩校正帧，动态校正，GAMMA
            // Queues the real brightness again after the zeroing at the start of the batch.
            // SetCardBrightness still updates the software model at once, even though the writes
            // are only queued.
            SendNomalBright(card.VarData.DisplayParam.BrightPercent);

            // isSaveFile is always true here, so this block runs for NCP batches. It is framed by
            // writes of 0x03 first, then 0x05 and then zero to 0x01000011, each with a 10000 ms
            // timeout and a 1000 ms after-timeout.
            if (isSaveFile && isNCP)//发送所有模式Xbit参数
            {
                SendPackage(GetPackage(new byte[1] { 0x03 }, 0x01000011, 0, 10000, 1000), isPublicD, listEquip, isBroad);

                if (card.ChipListImageQuality?.Count > 0)
                {
                    Dictionary<Common.ImageQuality.CommonData.CollectModelParent, Common.ImageQuality.CommonData.ImageEngineCollectInfo> dict = ImageQuiltyHelper.GetConfigByJson(card);
                    // Reads each key's ModeName property by reflection and compares it with the
                    // selected mode's name. Keys without that property short-circuit to null and
                    // never match. When nothing matches, FirstOrDefault returns a pair whose Value
                    // is null, which the next test catches.
                    var keyValuePair = dict.FirstOrDefault(x => x.Key.GetType().GetProperty("ModeName")?.GetValue(x.Key).ToString() == card.Modes[card.SelectChipModelIndex]);

                    if (keyValuePair.Value != null)
                    {
                        if (keyValuePair.Value?.ImageQualityConfig?.IsO22bit == true)
                        {
                            // Each 32-bit table entry is split into two 16-bit halves, each stored
                            // low byte first. For example, 0x00123456 puts 0x56, 0x34 into rBuffer
                            // and 0x12, 0x00 into gbBuffer.
                            var gammaArray = GammaOperate.Get22BitGammaTable(card.ConstData.CapabilityParam.IsHighValid, card.ConstData.CapabilityParam.MaxGamma, card.ConstData.CapabilityParam.GrayDepth);

                            if (gammaArray != null)
                            {
                                byte[] rBuffer = new byte[gammaArray.Length * 2];
                                byte[] gbBuffer = new byte[gammaArray.Length * 2];

                                for (int i = 0; i < gammaArray.Length; i++)
                                {
                                    rBuffer[i * 2] = (byte)gammaArray[i];
                                    rBuffer[i * 2 + 1] = (byte)(gammaArray[i] >> 8);

                                    gbBuffer[i * 2] = (byte)(gammaArray[i] >> 16);
                                    gbBuffer[i * 2 + 1] = (byte)(gammaArray[i] >> 24);
                                }

                                // The low-half buffer fills the first three slots and the
                                // high-half buffer fills the last three, one slot for each of the
                                // six gamma addresses.
                                Tuple<byte[], byte[], byte[], byte[], byte[], byte[]> gammaTable = new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(rBuffer, rBuffer, rBuffer, gbBuffer, gbBuffer, gbBuffer);

                                // Queued like the rest of the batch; Set18BitGammaTable skips only
                                // empty slots.
                                Set18BitGammaTable(gammaTable, isPublicD, listEquip, isBroad);

                                // The 22-bit branch queues 0x03 to 0x02000172 and 101 to
                                // 0x010000A7; the other branch queues zero and 100 to the same
                                // registers.
                                SendPackage(GetPackage(new byte[1] { 0x12 }, 0x02000025, 0), isPublicD, listEquip, isBroad);
                                SendPackage(GetPackage(new[] { (byte)0x03 }, 0x02000172, 0), isPublicD, listEquip, isBroad);
                                SendPackage(GetPackage(new[] { (byte)101 }, 0x010000A7, 200), isPublicD, listEquip, isBroad);
                            }
                        }
                        else
                        {
                            SendPackage(GetPackage(new byte[1], 0x02000172, 0), isPublicD, listEquip, isBroad);
                            SendPackage(GetPackage(new[] { (byte)100 }, 0x010000A7, 200), isPublicD, listEquip, isBroad);
                        }
                    }           
                }

                SendPackage(GetPackage(new byte[1] { 0x05 }, 0x01000011, 0, 10000, 1000), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1], 0x01000011, 0, 10000, 1000), isPublicD, listEquip, isBroad);
            }
            #endregion

            // Closes the batch with 0x01 to 0x010000C6, matching the opening write of zero.
            SendPackage(GetPackage(new byte[1] { 0x01 }, 0x010000C6, 0), isPublicD, listEquip, isBroad);
            // Logs the finished queue to the default file before anything is delivered.
            SaveCommand();
            var result = PackageResult.General;

            // For NCP the queue is not delivered here. It stays in binPackAge until the next batch
            // clears it, and the method reports Success.
            if (isNCP)
            {
                isSaveFile = false;
                return PackageResult.Success;
            }

            // Over a network connection the whole queue is packed into one bin page by BinOperate
            // and sent as a single package with address 0.
            if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Network)
            {
                var bin = new BinOperate().GetBinPage(binPackAge);
                // Clearing the flag first makes every later SendPackage call, such as those made
                // from UpdateGamma paths, send directly instead of queueing.
                isSaveFile = false;
                result = dataAccessor.SendBinData(GetPackage(bin, 0x00, 0, 0), isPublicD, listEquip, isBroad);

                // Any result other than the enum's zero value returns at once, which skips the
                // cabinet state update and the gamma update.
                if (result != 0)
                {
                    return result;
                }              
                UpdateState();

                // The gamma URL update is sent only when the card does not use a custom gamma,
                // using the value held by SendScanBoardParameters.
                if (card.VarData.DisplayParam.Gamma.IsCustomGamma == false)
                {
                    UpdateGamma(SendScanBoardParameters.Instance.GammaValue);
                }
            }
            else
            {
                isSaveFile = false;
                // Checks the connection before the first package, so a disconnected device gets
                // nothing and the method returns ComDisConnected.
                if (!IsConnected(isPublicD, listEquip, ref result))
                {
                    return PackageResult.ComDisConnected;
                }

                // Sends the queued packages in order with the accessor's default timeout and stops
                // at the first non-zero result, which then becomes the method's result.
                foreach (var item in binPackAge)
                {
                    result = dataAccessor.SendData(item, isPublicD, listEquip, isBroad);

                    if (result != 0)
                    {
                        break;
                    }
                }

                // A second connection check after sending overrides any send result with
                // ComDisConnected.
                if (!IsConnected(isPublicD, listEquip, ref result))
                {
                    return PackageResult.ComDisConnected;
                }
            }
            return result;
        }

        public PackageResult Set18BitGammaTable(Tuple<byte[], byte[], byte[], byte[], byte[], byte[]> gammaTable, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000)
        {
            // A null tuple is refused. Each of the six items is sent only when it is non-empty, to
            // 0x2A000000 plus 0x000, 0x200, 0x400, 0x800, 0xA00 or 0xC00. The individual results
            // are not checked, so any non-null tuple returns Success.
            if (gammaTable is null)
            {
                return PackageResult.ParameterException;
            }

            if (gammaTable.Item1 != null && gammaTable.Item1.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item1, 0x2A000000), true, listEquipment, isBroadcast, 2000);
            }

            if (gammaTable.Item2 != null && gammaTable.Item2.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item2, 0x2A000200), true, listEquipment, isBroadcast, 2000);
            }

            if (gammaTable.Item3 != null && gammaTable.Item3.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item3, 0x2A000400), true, listEquipment, isBroadcast, 2000);
            }

            if (gammaTable.Item4 != null && gammaTable.Item4.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item4, 0x2A000800), true, listEquipment, isBroadcast, 2000);
            }

            if (gammaTable.Item5 != null && gammaTable.Item5.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item5, 0x2A000A00), true, listEquipment, isBroadcast, 2000);
            }

            if (gammaTable.Item6 != null && gammaTable.Item6.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item6, 0x2A000C00), true, listEquipment, isBroadcast, 2000);
            }

            return PackageResult.Success;
        }

        /// <summary>
        /// 判断是否连接
        /// </summary>
        /// <param name="isPublicD"></param>
        /// <param name="listEquip"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private static bool IsConnected(bool isPublicD, List<AbstractEquipment> listEquip, ref PackageResult res)
        {
            // Checks the default scanner first. For a non-public device the result is replaced by
            // the state of the first equipment in the list, or by a check with a null equipment
            // when the list is null.
            var result = NormalSingleton<PollingScannerLogic>.Instance.CheckOneScannerState();

            if (!isPublicD)
            {
                result = NormalSingleton<PollingScannerLogic>.Instance.CheckOneScannerState(equipment: listEquip?[0]);
            }

            if (!result)
            {
                // res is changed only on failure, so a connected check leaves the caller's current
                // result untouched.
                res = PackageResult.ComDisConnected;
            }

            return result;
        }
        /// <summary>
        /// 保存指令到文件
        /// </summary>
        /// <param name="filename">文件名</param>
        public void SaveCommand(string filename = "")
        {
            // Logging happens only when the SaveCommand setting is true, and any I/O exception
            // inside is swallowed.
            if (IsSaveCMD)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(filename))
                    {
                        // An empty name logs to CommandThree.txt. Other names are combined with
                        // CommandFile, so, as with any Path.Combine call, a rooted name replaces
                        // the directory.
                        filename = Path.Combine(CommandFile, "CommandThree.txt");
                    }
                    else
                    {
                        filename = Path.Combine(CommandFile, filename);
                    }
                    if (!Directory.Exists(CommandFile))
                    {
                        Directory.CreateDirectory(CommandFile);
                    }
                    if (!File.Exists(filename)) //不存在，
                    {
                        using (FileStream fs = File.Create(filename))
                        {
                        } //将FileStream对象直接放到using语句中，这样using执行完后，会自动释放build文件对象。
                    }
                    // Each batch is appended to the log as a header with the time and the package
                    // count, one line per package, and an end marker.
                    File.AppendAllText(filename, $"时间：{DateTime.Now.ToString()}，指令总数：{binPackAge.Count}\r\n\r\n");

                    string dataStr = "";

                    foreach (PackageRequestV3 item in binPackAge)
                    {
                        dataStr = "";
                        // Payloads longer than CommandDataLength are logged with empty Data. With
                        // the default of 256, a 512-byte block shows only its address, length and
                        // timings.
                        if (item.DataThree.Length <= CommandDataLength)
                        {
                            dataStr = string.Join(" ", item.DataThree.Select(r => r.ToString("x2")).ToList());
                        }

                        // Address and length are printed in uppercase hex; the three timing values
                        // are printed in decimal.
                        File.AppendAllText(filename, $"Addr:{item.ScanboardAddr.ToString("x").ToUpper()}\tData.length:{item.DataThree.Length.ToString("x").ToUpper()}\tSleepTime:{item.SleepTime}\tOverTime:{item.Timeout}\tAfterOverTime:{item.AfterTimeout}\tData:{dataStr}\n");
                    }



                    File.AppendAllText(filename, $"指令完结\r\n");
                }
                catch
                { }
            }

        }

        /// <summary>
        /// 发送组态数据
        /// </summary>
        /// <returns></returns>
        public PackageResult SetMutiModeData(bool isNCP = false, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Queues a reduced batch. When isNCP is true, the brightness zeroing and
            // SendNomalBright are left out. The target arguments are not passed to the step
            // helpers, which does not matter while their writes are only queued.
            isSaveFile = true;
            binPackAge.Clear();
            var result = SendPackage(GetPackage(new byte[1], 0x010000C6, 50, 0), isPublicD, listEquip, isBroad);
            if (!isSaveFile && result != 0)
            {
                return result;
            }
            var chip = card.ChipList[card.SelectChipModelIndex] as IChipCommon;
            var chip2 = card.ChipList[card.SelectChipModelIndex] as ICommunication2;
            if (!isNCP)
            {
                SendPackage(GetPackage(new byte[1] { 0x00 }, 0x02000001, 0, 0), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1] { 0x00 }, 0x020001E6, 0, 0), isPublicD, listEquip, isBroad);
            }

            #region 发送参数

            // isNCP is forwarded to parameter preparation. The replay loop below leaves out
            // AfterOverMillisecond, so these packages get an after-timeout of 0.
            var paramsList = NormalSingleton<ScanBoardOperate>.Instance.GetAllScanDBSendData(card, isNCP);
            NormalSingleton<ScanBoardOperate>.Instance.ScanDBSendPackageList(paramsList, false, true);

            for (var i = 0; i < NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList?.Count; i++)
            {
                this.SendPackage(this.GetPackage(NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ParamsData, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ScanBdAddr, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].DelayMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].OverMillisecond), isPublicD, listEquip, isBroad);
            }
            #endregion

            SetNcpSpace();
            SetStep1(chip, chip2);
            SetDecodeParam(chip);
            SetStep2(chip);

            if (!isNCP)
            {
                SendNomalBright(card.VarData.DisplayParam.BrightPercent);
            }

            // The closing write sleeps 50 ms here, whereas SendScanBord closes with no sleep.
            SendPackage(GetPackage(new byte[1] { 0x01 }, 0x010000C6, 50), isPublicD, listEquip, isBroad);
            // Logs to Mode_Three.txt so the mode batch does not mix with the default log.
            SaveCommand("Mode_Three.txt");

            if (isNCP)
            {
                isSaveFile = false;
                return PackageResult.Success;
            }
            if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Network)
            {
                var bin = new BinOperate().GetBinPage(binPackAge);
                isSaveFile = false;
                // The bin-page result is not checked before the fixed 2000 ms wait and the cabinet
                // state update; it is still what the method returns.
                result = dataAccessor.SendBinData(GetPackage(bin, 0x00, 0, 0), isPublicD, listEquip, isBroad);
                Thread.Sleep(2000);
                UpdateState();
            }
            else
            {
                isSaveFile = false;
                if (!IsConnected(isPublicD, listEquip, ref result))
                {
                    return PackageResult.ComDisConnected;
                }

                foreach (var item in binPackAge)
                {
                    result = dataAccessor.SendData(item, isPublicD, listEquip, isBroad);

                    if (result != 0)
                    {
                        break;
                    }

                }
                if (!IsConnected(isPublicD, listEquip, ref result))
                {
                    return PackageResult.ComDisConnected;
                }
            }
            return result;
        }

        /// <summary>
        /// 发送时序数据
        /// </summary>
        /// <returns></returns>
        public PackageResult SendFrequencyData(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            isSaveFile = true;
            binPackAge.Clear();
            // The selected chip must implement IChipCommon, because its ChipPlugin is read without
            // a null check.
            var chip = card.ChipList[card.SelectChipModelIndex] as IChipCommon;
            var chip2 = card.ChipList[card.SelectChipModelIndex] as ICommunication2;
            // Frequency-capable chips queue only the step 1 and step 2 writes, with no 0x010000C6
            // framing.
            if (chip.ChipPlugin.IsSupportFrequency)
            {
                SetStep1(chip, chip2);
                SetStep2(chip);
            }
            else
            {
                // Other chips reset their parameters for frequency transfer, and the full mode
                // batch is then built and sent instead.
                chip.InitParam(ChipCommon.Enums.TransferState.Freq);
                // SetMutiModeData builds, logs and sends its own batch, so its result is returned.
                return this.SetMutiModeData(false, isPublicD, listEquip, isBroad);
            }
            // Logs to Freq_Three.txt before delivery.
            SaveCommand("Freq_Three.txt");
            PackageResult result = PackageResult.General;
            if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Network)
            {
                var bin = new BinOperate().GetBinPage(binPackAge);
                isSaveFile = false;
                result = dataAccessor.SendBinData(GetPackage(bin, 0x00, 0, 0), isPublicD, listEquip, isBroad);
                UpdateState();
                return result;
            }
            else
            {
                isSaveFile = false;
                if (!IsConnected(isPublicD, listEquip, ref result))
                {
                    return PackageResult.ComDisConnected;
                }

                foreach (var item in binPackAge)
                {
                    // Unlike the other batches, the first failed package returns at once and skips
                    // the closing connection check.
                    result = dataAccessor.SendData(item, isPublicD, listEquip, isBroad);
                    if (result != 0)
                    {
                        isSaveFile = false;
                        return result;
                    }
                }
                if (!IsConnected(isPublicD, listEquip, ref result))
                {
                    return PackageResult.ComDisConnected;
                }

                // Reports Success after every package has been sent and the device is still
                // connected, rather than returning the last send result.
                return PackageResult.Success;
            }
        }

        /// <summary>
        /// 更新GAMMA表
        /// </summary>
        /// <param name="gammaValue">Gamma值</param>
        private PackageResult SendGammaInfo(double gammaValue, bool inCabinet, int clientTimeout = 30000)
        {
            // Any exception thrown while building or sending is caught and reported as
            // PackageResult.Exception.
            try
            {
                if (inCabinet)
                {
                    // 16 + 6 Bit Gamma
                    if (Common.Params.ConstFunctionList.Instance.IsSupportHighBitDepth)
                    {
                        // The high-bit-depth path sends the FormateVonversion packages one by one
                        // with the given timeout. A null list gives DataException, and the first
                        // result that is not Success gives UnCertainty.
                        Dictionary<TBSGamma.GammaSource, List<Dictionary<bool, int[]>>> gammaDict = TBSGamma.GammaCommon.Instance.GetGammaTable();
                        List<PackageRequestV3> packages = FormateVonversion(gammaDict);

                        if (packages is null)
                        {
                            return PackageResult.DataException;
                        }

                        foreach (PackageRequestV3 item in packages)
                        {
                            if (SendPackage(item, true, clientTimeout: clientTimeout) != PackageResult.Success) return PackageResult.UnCertainty;
                        }

                        return PackageResult.Success;
                    }
                    else
                    {
                        // Rounding to two decimals limits the flag test below to the hundredths
                        // digit.
                        gammaValue = Math.Round(gammaValue, 2);

                        // 8 Bit Gamma
                        if (Common.ImageQuality.CommonData.ON_OFF_State.Instance.IsXbitEN == false)
                        { 
                            // The same 8-bit GammaInfo object is assigned to all three colour
                            // channels and sent, converted by TwoToByte(2), to 0x05000000.
                            var gammaInfo = GammaOperate.GettGammaTable(card, gammaValue, SourceBitDepth.GrayDepth8);

                            if (card?.VarData?.DisplayParam?.Gamma != null)
                            {
                                card.VarData.DisplayParam.Gamma.RGammaInfo = gammaInfo;
                                card.VarData.DisplayParam.Gamma.GGammaInfo = gammaInfo;
                                card.VarData.DisplayParam.Gamma.BGammaInfo = gammaInfo;
                            }

                            SendPackage(GetPackage(gammaInfo.TwoToByte(2), 0x05000000, 0, 0), true, clientTimeout: clientTimeout);
                        }
                        // 22 Bit Gamma
                        else
                        {
                            // The packing matches the 22-bit path in SendScanBord, but here the
                            // writes go out directly with this method's timeout. A null or empty
                            // table returns DataException before the gamma value is stored.
                            var gammaArray = GammaOperate.Get22BitGammaTable(card.ConstData.CapabilityParam.IsHighValid, card.ConstData.CapabilityParam.MaxGamma, card.ConstData.CapabilityParam.GrayDepth);

                            if (gammaArray != null && gammaArray.Length > 0)
                            {
                                if (card?.VarData?.DisplayParam?.Gamma != null)
                                {
                                    // Each channel gets its own GammaInfo object, but all three
                                    // share the same gammaArray instance.
                                    card.VarData.DisplayParam.Gamma.RGammaInfo = new GammaInfo() { Value = (float)gammaValue, GammaTable = gammaArray };
                                    card.VarData.DisplayParam.Gamma.GGammaInfo = new GammaInfo() { Value = (float)gammaValue, GammaTable = gammaArray };
                                    card.VarData.DisplayParam.Gamma.BGammaInfo = new GammaInfo() { Value = (float)gammaValue, GammaTable = gammaArray };
                                }

                                byte[] rBuffer = new byte[gammaArray.Length * 2];
                                byte[] gbBuffer = new byte[gammaArray.Length * 2];

                                for (int i = 0; i < gammaArray.Length; i++)
                                {
                                    rBuffer[i * 2] = (byte)gammaArray[i];
                                    rBuffer[i * 2 + 1] = (byte)(gammaArray[i] >> 8);

                                    gbBuffer[i * 2] = (byte)(gammaArray[i] >> 16);
                                    gbBuffer[i * 2 + 1] = (byte)(gammaArray[i] >> 24);
                                }

                                Tuple<byte[], byte[], byte[], byte[], byte[], byte[]> gammaTable = new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(rBuffer, rBuffer, rBuffer, gbBuffer, gbBuffer, gbBuffer);

                                // Uses the same six addresses as Set18BitGammaTable; calling that
                                // method would instead force its 2000 ms timeout.
                                if (gammaTable.Item1 != null && gammaTable.Item1.Length != 0)
                                {
                                    SendPackage(GetPackage(gammaTable.Item1, 0x2A000000), true, clientTimeout: clientTimeout);
                                }

                                if (gammaTable.Item2 != null && gammaTable.Item2.Length != 0)
                                {
                                    SendPackage(GetPackage(gammaTable.Item2, 0x2A000200), true, clientTimeout: clientTimeout);
                                }

                                if (gammaTable.Item3 != null && gammaTable.Item3.Length != 0)
                                {
                                    SendPackage(GetPackage(gammaTable.Item3, 0x2A000400), true, clientTimeout: clientTimeout);
                                }

                                if (gammaTable.Item4 != null && gammaTable.Item4.Length != 0)
                                {
                                    SendPackage(GetPackage(gammaTable.Item4, 0x2A000800), true, clientTimeout: clientTimeout);
                                }

                                if (gammaTable.Item5 != null && gammaTable.Item5.Length != 0)
                                {
                                    SendPackage(GetPackage(gammaTable.Item5, 0x2A000A00), true, clientTimeout: clientTimeout);
                                }

                                if (gammaTable.Item6 != null && gammaTable.Item6.Length != 0)
                                {
                                    SendPackage(GetPackage(gammaTable.Item6, 0x2A000C00), true, clientTimeout: clientTimeout);
                                }
                            }
                            else
                            {
                                return PackageResult.DataException;
                            }
                        }

                        // Stores the value only in the red channel's GammaInfo, and any failure
                        // there is swallowed.
                        SetCardGammaValue(gammaValue);

                        var gammaData = new byte[1];
                        // Encodes the gamma value in tenths: 2.2 gives 22 (0x16), and 2.35 gives
                        // 23 with bit 0x40 set, so 0x57 is sent.
                        gammaData[0] = (byte)(gammaValue * 10);

                        // The 0.5 check reads the hundredths digit: 2.26 gives a fraction of 0.6
                        // and sets the flag; 2.24 gives 0.4 and does not.
                        if ((gammaValue * 10 - (byte)(gammaValue * 10)) >= 0.5)
                        {
                            gammaData[0] |= 0x40;
                        }

                        // The display-parameter write is the last write, and its result is the
                        // method's result.
                        return SendPackage(GetPackage(gammaData, ScanBoardOperate.DisplayParamAddress, 0, 0), true, clientTimeout: clientTimeout);
                    }
                }
                else
                {
                    return PackageResult.DataException;
                }
            }
            catch
            {
                return PackageResult.Exception;
            }
        }

        /// <summary>
        /// Converts gamma tables into fifteen PackageRequestV3 writes without sending them. A null
        /// dictionary returns null.
        /// </summary>
        public List<PackageRequestV3> FormateVonversion(Dictionary<TBSGamma.GammaSource, List<Dictionary<bool, int[]>>> gammaTable)
        {
            int len = 4;
            List<byte[]> ggammaList = new List<byte[]>();
            List<PackageRequestV3> packageRequests = new List<PackageRequestV3>();

            if (gammaTable is null)
            {
                return null;
            }

            foreach (var item in gammaTable)
            {
                List<Dictionary<bool, int[]>> gammalist = item.Value;

                foreach (var gamma in gammalist)
                {
                    // Takes the table stored under key true when it exists, and the one under key
                    // false otherwise, then packs it as 4 bytes per entry with a 24-bit shift.
                    gamma.TryGetValue(gamma.ContainsKey(true), out int[] gamma18Bit);
                    ggammaList.Add(GammaT(gamma18Bit, len, 0, 24));
                }
            }

            // The first five packed tables, in the order the dictionary and its lists enumerate,
            // map to the five address groups below. Fewer than five tables make the indexing
            // throw.
            byte[][] by = ggammaList.ToArray();

            // 发送数据包
            packageRequests.Add(new PackageRequestV3() { DataThree = by[0], ScanboardAddr = 0x33500000u, SleepTime = 5 });
            // Each table is written to three addresses, with a 0x400 stride for the first two
            // groups and a 0x1000 stride for the last three, each with a 5 ms sleep.
            packageRequests.Add(new PackageRequestV3() { DataThree = by[0], ScanboardAddr = 0x33500400u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[0], ScanboardAddr = 0x33500800u, SleepTime = 5 });

            packageRequests.Add(new PackageRequestV3() { DataThree = by[1], ScanboardAddr = 0x33000000u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[1], ScanboardAddr = 0x33000400u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[1], ScanboardAddr = 0x33000800u, SleepTime = 5 });

            packageRequests.Add(new PackageRequestV3() { DataThree = by[2], ScanboardAddr = 0x33600000u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[2], ScanboardAddr = 0x33601000u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[2], ScanboardAddr = 0x33602000u, SleepTime = 5 });

            packageRequests.Add(new PackageRequestV3() { DataThree = by[3], ScanboardAddr = 0x33100000u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[3], ScanboardAddr = 0x33101000u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[3], ScanboardAddr = 0x33102000u, SleepTime = 5 });

            packageRequests.Add(new PackageRequestV3() { DataThree = by[4], ScanboardAddr = 0x33200000u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[4], ScanboardAddr = 0x33201000u, SleepTime = 5 });
            packageRequests.Add(new PackageRequestV3() { DataThree = by[4], ScanboardAddr = 0x33202000u, SleepTime = 5 });

            return packageRequests;
        }

        /// <summary>
        /// Shifts each value left by 32 minus bitDepth to top-align it, optionally shifts it right
        /// arithmetically by 16 when sign is 1, then writes len bytes low byte first. For example,
        /// with len 4 and bitDepth 24, 0x123456 becomes 0x12345600, giving the bytes 00 56 34 12.
        /// </summary>
        public byte[] GammaT(int[] arr, int len, int sign = 0, int bitDepth = 0)
        {
            byte[] data = new byte[arr.Length * len];

            int index = 0;

            foreach (var item in arr)
            {
                int a = item;

                int shiftInt = (bitDepth == 0) ? 0 : (32 - bitDepth);
                a <<= shiftInt;

                int shiftBit = (sign == 1) ? 16 : 0;
                a >>= shiftBit;

                for (int i = 0; i < len; i++)
                {
                    // Because the shift is arithmetic, a len greater than 4 fills the extra bytes
                    // with copies of the sign bit.
                    data[index++] = ((byte)a);
                    a >>= 8;
                }
            }

            return data;
        }

        /// <summary>
        /// Builds the two 8-bit gamma packages without sending them, although it still updates the
        /// card's gamma model. When inCabinet is false it returns an empty list.
        /// </summary>
        private List<PackageRequestV3> GetGammaPackages(double gammaValue, bool inCabinet, int clientTimeout = 30000)
        {
            List<PackageRequestV3> packages = new List<PackageRequestV3>();

            if (inCabinet)
            {
                gammaValue = Math.Round(gammaValue, 2);

                var gammaInfo = GammaOperate.GettGammaTable(card, gammaValue, SourceBitDepth.GrayDepth8, is10Bits: false);

                if (card?.VarData?.DisplayParam?.Gamma != null)
                {
                    card.VarData.DisplayParam.Gamma.RGammaInfo = gammaInfo;
                    card.VarData.DisplayParam.Gamma.GGammaInfo = gammaInfo;
                    card.VarData.DisplayParam.Gamma.BGammaInfo = gammaInfo;
                }

                packages.Add(GetPackage(gammaInfo.TwoToByte(2), 0x05000000, 0, 0));
                SetCardGammaValue(gammaValue);
                var gammaData = new byte[1];
                gammaData[0] = (byte)(gammaValue * 10);

                if ((gammaValue * 10 - (byte)(gammaValue * 10)) >= 0.5)
                {
                    gammaData[0] |= 0x40;
                }

                packages.Add(GetPackage(gammaData, ScanBoardOperate.DisplayParamAddress, 0, 0));
            }

            return packages;
        }

        /// <summary>
        /// Captured once when the instance is constructed, so a later change to
        /// SendScanBoardParameters.Instance.Accessor does not reach this instance.
        /// </summary>
        public IDataAccessor dataAccessor = SendScanBoardParameters.Instance.Accessor;
        /// <summary>
        /// Queue filled by SendPackage while isSaveFile is true; each batch method clears it before
        /// it starts queueing.
        /// </summary>
        public List<PackageRequestV3> binPackAge = new List<PackageRequestV3>();
        /// <summary>
        /// Switches SendPackage between queueing and direct sending; each batch sets it at the
        /// start and clears it before delivery.
        /// </summary>
        public bool isSaveFile = false;

        public byte[] RGBdata = new byte[4];

        /// <summary>
        /// 发送ncp参数
        /// </summary>
        private void SetNcpSpace(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Refreshes the card's soft data first. NcpSpace is then converted separately for each
            // of the four extracted blocks, which are written to the four 0x0600xxxx registers
            // below.
            CovertOperate.UpdateCardSoft(card);
            var cabinet = CovertOperate.GetCabnietData(CovertOperate.ConvertSpacetoData(card.NcpSpace));
            var common = CovertOperate.CommonData(CovertOperate.ConvertSpacetoData(card.NcpSpace));
            var utf = CovertOperate.UTFData(CovertOperate.ConvertSpacetoData(card.NcpSpace));
            var brightness = CovertOperate.GetBrightnessInfo(CovertOperate.ConvertSpacetoData(card.NcpSpace));
            SendPackage(GetPackage(cabinet, 0x06000200), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(common, 0x060003FF), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(utf, 0x060003CA), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(brightness, 0x060003CC), isPublicD, listEquip, isBroad);

            // Defaults to two zero bytes. When brightness overdrive is enabled for the selected
            // mode, BrightnessCur is sent low byte first; for example, 0x0123 gives 0x23, 0x01.
            var data = new byte[2];

            // The index check makes sure the overdrive list has an entry for the selected mode
            // before that entry is read.
            if (card.MutiModeBrightnessOverDive != null && card.MutiModeBrightnessOverDive.BrightnessOverDiveList != null && card.SelectChipModelIndex < card.MutiModeBrightnessOverDive.BrightnessOverDiveList.Count)
            {
                var bod = card.MutiModeBrightnessOverDive.BrightnessOverDiveList[card.SelectChipModelIndex].BrightnessOverDive;
                if (bod.IsBrightnessOverDive)
                {
                    data = new byte[] { (byte)(bod.BrightnessCur & 0xff), (byte)(bod.BrightnessCur >> 8 & 0xff) };
                }
            }

            SendPackage(GetPackage(data, 0x060003FD), isPublicD, listEquip, isBroad);
        }

        /// <summary>
        /// 发送温度校正
        /// </summary>
        private void SendThermal(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            /*********如果温度校正为空则返回***************/
            if (card.TemperatureCalibrationInfoNew != null)
            {
                var temperatureCalibrationInfo = card.TemperatureCalibrationInfoNew;

                // Only the first decompressed entry is written, between 0x05 and 0x00 written to
                // 0x01000075. That framing is queued even when decompression yields nothing.
                var obj = ZipUtils.DecompressionData(temperatureCalibrationInfo.Data);

                SendPackage(GetPackage(new byte[1] { 0x05 }, 0x01000075), isPublicD, listEquip, isBroad);
                if (obj.Count > 0)
                {
                    SendPackage(GetPackage(obj.ElementAt(0).Value, 0x2C000000), isPublicD, listEquip, isBroad);
                }
                SendPackage(GetPackage(new byte[1] { 0x00 }, 0x01000075), isPublicD, listEquip, isBroad);
                // A 70-byte table with every field packed low byte first; bytes that are not
                // assigned, such as 32–42 and 57–61, stay zero.
                var tempCal = new byte[70];

                // BlendMode 0, 2 and 1 map to 0xC8, 0x8A and 0x88. Any other mode leaves byte 0 at
                // zero.
                if (temperatureCalibrationInfo.BlendMode == 0)
                    tempCal[0] = 0xC8;
                if (temperatureCalibrationInfo.BlendMode == 2)
                    tempCal[0] = 0x8A;
                if (temperatureCalibrationInfo.BlendMode == 1)
                    tempCal[0] = 0x88;

                if (FixValue > 0)
                {
                    tempCal[1] = (byte)((uint)FixValue & 0xff);
                    tempCal[2] = (byte)((uint)FixValue >> 8 & 0xff);
                }
                else
                {
                    tempCal[1] = 0x78;//2022-1-17 修正值由20改为120，修正扫描板不补偿数据的BUG
                    tempCal[2] = 0x00;
                }

                // Width bits fill the low nibble and height bits the high nibble, so each is
                // expected to fit in four bits.
                tempCal[3] = (byte)(temperatureCalibrationInfo.InStaWidthBit | (temperatureCalibrationInfo.InStaHeightBit << 4));
                tempCal[4] = (byte)(temperatureCalibrationInfo.InScaleRatio & 0xff);
                tempCal[5] = (byte)(temperatureCalibrationInfo.InScaleRatio >> 8 & 0xff);
                tempCal[6] = (byte)temperatureCalibrationInfo.InMaxDiff;
                tempCal[7] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceParaR & 0xff);
                tempCal[8] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceParaR >> 8 & 0xff);
                tempCal[9] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceParaG & 0xff);
                tempCal[10] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceParaG >> 8 & 0xff);
                tempCal[11] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceParaB & 0xff);
                tempCal[12] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceParaB >> 8 & 0xff);
                tempCal[13] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate0 & 0xff);
                tempCal[14] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate0 >> 8 & 0xff);
                tempCal[15] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate1 & 0xff);
                tempCal[16] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate1 >> 8 & 0xff);
                tempCal[17] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate2 & 0xff);
                tempCal[18] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate2 >> 8 & 0xff);
                tempCal[19] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate3 & 0xff);
                tempCal[20] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRate3 >> 8 & 0xff);
                tempCal[21] = (byte)(uint)(temperatureCalibrationInfo.InTempChangeRateBitbase);
                tempCal[22] = (byte)((uint)temperatureCalibrationInfo.InDeltaTempPara & 0xff);
                tempCal[23] = (byte)((uint)temperatureCalibrationInfo.InDeltaTempPara >> 8 & 0xff);
                tempCal[24] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRatePoit & 0xff);
                tempCal[25] = (byte)((uint)temperatureCalibrationInfo.InTempChangeRatePoit >> 8 & 0xff);
                tempCal[26] = (byte)temperatureCalibrationInfo.InAplVarMin;
                tempCal[27] = (byte)((uint)temperatureCalibrationInfo.InTempIncManualSet & 0xff);
                tempCal[28] = (byte)((uint)temperatureCalibrationInfo.InTempIncManualSet >> 8 & 0xff);
                tempCal[29] = 0x08;//temperatureCalibrationInfo.InTempChangeRatePoit会导致一次性校正出现问题，这里统一修改为0x08
                tempCal[30] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceTempBase & 0xff);
                tempCal[31] = (byte)((uint)temperatureCalibrationInfo.InHeatBalanceTempBase >> 8 & 0xff);
                //luma补偿
                tempCal[43] = (byte)(temperatureCalibrationInfo.InLumLossRatioByTempR & 0xff);
                tempCal[44] = (byte)((uint)temperatureCalibrationInfo.InLumLossRatioByTempR >> 8 & 0xff);
                tempCal[45] = (byte)(temperatureCalibrationInfo.InLumLossRatioByTempG & 0xff);
                tempCal[46] = (byte)((uint)temperatureCalibrationInfo.InLumLossRatioByTempG >> 8 & 0xff);
                tempCal[47] = (byte)(temperatureCalibrationInfo.InLumLossRatioByTempB & 0xff);
                tempCal[48] = (byte)((uint)temperatureCalibrationInfo.InLumLossRatioByTempB >> 8 & 0xff);
                tempCal[49] = (byte)(temperatureCalibrationInfo.InLumColorCompCoefDataR & 0xff);
                tempCal[50] = (byte)((uint)temperatureCalibrationInfo.InLumColorCompCoefDataR >> 8 & 0xff);
                tempCal[51] = (byte)(temperatureCalibrationInfo.InLumColorCompCoefDataG & 0xff);
                tempCal[52] = (byte)((uint)temperatureCalibrationInfo.InLumColorCompCoefDataG >> 8 & 0xff);
                tempCal[53] = (byte)(temperatureCalibrationInfo.InLumColorCompCoefDataB & 0xff);
                tempCal[54] = (byte)((uint)temperatureCalibrationInfo.InLumColorCompCoefDataB >> 8 & 0xff);
                tempCal[55] = (byte)(temperatureCalibrationInfo.InLumLossRatio & 0xff);
                tempCal[56] = (byte)((uint)temperatureCalibrationInfo.InLumLossRatio >> 8 & 0xff);
                // Bytes 62–67 repeat the R, G and B heat-balance values already stored in bytes
                // 7–12.
                tempCal[62] = tempCal[7];
                tempCal[63] = tempCal[8];
                tempCal[64] = tempCal[9];
                tempCal[65] = tempCal[10];
                tempCal[66] = tempCal[11];
                tempCal[67] = tempCal[12];
                //固定点度
                tempCal[68] = (byte)(temperatureCalibrationInfo.InCfgFixedTbase & 0xff);
                tempCal[69] = (byte)(temperatureCalibrationInfo.InCfgFixedTbase >> 8 & 0xff);
                // 两点测温发送方式更改：数据区 0x00 点测温发送方式更改：其他指令
                SendPackage(GetPackage(new byte[1] { (temperatureCalibrationInfo.AutoMode ? (byte)0x01 : (byte)0x02) }, 0x06000353), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1] { 0x05 }, 0x0600034E), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(tempCal, 0x45000200), isPublicD, listEquip, isBroad);

                // 512 bytes hold 256 entries of 16 bits each, written low byte first. Entries are
                // truncated to ushort, and more than 256 entries would overrun the buffer.
                var lutBuffer = new byte[512];
                for (int i = 0; i < temperatureCalibrationInfo.InDivisionLutRdData.Length; i++)
                {
                    var t = BitConverter.GetBytes((ushort)temperatureCalibrationInfo.InDivisionLutRdData[i]);
                    t.CopyTo(lutBuffer, i * 2);
                }
                SendPackage(GetPackage(lutBuffer, 0x45000000), isPublicD, listEquip, isBroad);

                // Starts from 0x51 or 0x50 depending on IsSwitch and sets or clears bit 1 with the
                // same rule used in SendScanBord.
                byte thermalEnable = (byte)(temperatureCalibrationInfo.IsSwitch ? 0x51 : 0x50);
                if (card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true)
                {
                    thermalEnable = (byte)(0x02 | thermalEnable);
                }
                else
                {
                    thermalEnable = (byte)(0xfd & thermalEnable);
                }

                SendPackage(GetPackage(new byte[1] { thermalEnable }, 0x020001F9, 100), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1] { temperatureCalibrationInfo.ThermaCalBlendPara }, 0x020001FA, 100), isPublicD, listEquip, isBroad);
            }
        }

        /// <summary>
        /// 设置Step1参数
        /// </summary>
        /// <param name="chip">芯片插件</param>
        /// <param name="chip2">Bin文件插件</param>
        private void SetStep1(IChipCommon chip, ICommunication2 chip2, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Writing 0x03 to 0x010000C1 before the bin blocks is done only for frequency-capable
            // chips; SetStep2 later finishes that sequence.
            if (chip is not null && chip.ChipPlugin.IsSupportFrequency)
            {
                SendPackage(GetPackage(new byte[1] { 0x03 }, 0x010000C1, 50, 0), isPublicD, listEquip, isBroad);
            }

            // 发送Bin文件参数包
            if (chip2 is not null)
            {
                // Every block the chip plugin yields is sent with its own register, sleep, timeout
                // and after-timeout; a null list sends nothing.
                List<Block> blocks = chip2.GetPackages<Block>();

                for (int i = 0; i < blocks?.Count; i++)
                {
                    SendPackage(GetPackage(blocks[i].Data, blocks[i].RegisterAddr, blocks[i].SleepTime, blocks[i].OverTime, blocks[i].AfterOverTime), isPublicD, listEquip, isBroad);
                }
            }
        }

        /// <summary>
        /// 设置译码参数
        /// </summary>
        /// <param name="chip"></param>
        private void SetDecodeParam(IChipCommon chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (chip is not null && chip.CodeChipList?.Count > 0)
            {
                // Uses the chip's SelectIndex into CodeChipList. An entry that does not implement
                // ICommunication2 is skipped, and its blocks are sent without an after-timeout.
                var codeChip = chip.CodeChipList[chip.SelectIndex] as ICommunication2;//主译码芯片

                if (codeChip != null)
                {
                    var codedata = codeChip.GetPackages<Block>();

                    for (int i = 0; i < codedata?.Count; i++)
                    {
                        SendPackage(GetPackage(codedata[i].Data, codedata[i].RegisterAddr, codedata[i].SleepTime, codedata[i].OverTime), isPublicD, listEquip, isBroad);
                    }
                }
            }
        }

        /// <summary>
        /// 设置step2参数
        /// </summary>
        /// <param name="chip"></param>
        private void SetStep2(IChipCommon chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (chip is not null && chip.ChipPlugin.IsSupportFrequency)
            {
                // Only a chip with VsFreqVersion 3.0 or a plugin reporting TB6300E gets the
                // closing 0x01 and then 0x00 writes to 0x010000C1, with 8000 and 5000 ms timeouts.
                if (chip.VsFreqVersion == 3.0 || chip.ChipPlugin.VsFreqVersion == Common.Public.Enums.FreVerionEnum.TB6300E)//3.0
                {
                    SendPackage(GetPackage(new byte[1] { 0x01 }, 0x010000C1, 0, 8000, 100), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[1] { 0x00 }, 0x010000C1, 0, 5000, 100), isPublicD, listEquip, isBroad);
                }
            }
        }

        /// <summary>
        /// 更新箱体状态
        /// </summary>
        public PackageResult UpdateState()
        {
            try
            {
                // Posts the state operation for the first selected equipment's IP address. Any
                // exception, including one from an empty selection, is swallowed, and Success is
                // returned either way.
                Singleton.NormalSingleton<XxControllerCabinetController>.Instance.MxPostCabinetStateOp(Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList[0].IpAddress, 1);
            }
            catch { }

            return PackageResult.Success;
        } 
        
        /// <summary>
        /// 设置GAMMA
        /// </summary>
        public PackageResult UpdateGamma(float gamma = 2.35F, int gammatype = 3)
        {
            // Collects the IDs of every selected equipment and sends one gamma JSON request to the
            // gamma URL through ControlBase. Any answer is ignored and Success is returned.
            List<UInt64> idList = new List<UInt64>();
            Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.ForEach(c => idList.Add(c.Id));
            NormalSingleton<ControlBase>.Instance.SendURLData(NormalSingleton<ControlBase>.Instance.GetGamamJsonStr(idList, gamma, gammatype), NormalSingleton<ControlBase>.Instance.GetGamamUrl());
            return PackageResult.Success;
        }

        /// <summary>
        /// 设置软件中亮度值
        /// </summary>
        /// <param name="brightPercent"></param>
        private void SetCardBrightness(float brightPercent)
        {
            try
            {
                // A missing card or missing display data throws here and is swallowed, leaving the
                // model unchanged.
                card.VarData.DisplayParam.BrightPercent = brightPercent;
            }
            catch { }
        }

        /// <summary>
        /// 设置软件中Gamma值
        /// </summary>
        /// <param name="gammaValue"></param>
        private void SetCardGammaValue(double gammaValue)
        {
            try
            {
                card.VarData.DisplayParam.Gamma.RGammaInfo.Value = (float)gammaValue;
            }
            catch { }
        }

        private PackageResult SendPackage(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000)
        {
            // While queueing, the package must be a PackageRequestV3 or the cast throws. Its
            // target and timeout arguments are dropped, and General is returned.
            if (isSaveFile)
            {
                binPackAge.Add((PackageRequestV3)package);
                return PackageResult.General;
            }
            else
            {
                // Direct sending passes every target argument and the timeout through to the data
                // accessor.
                return dataAccessor.SendData(package, isPublicDevice, listEquipment, isBroadcast, clientTimeout, false);
            }
        }

        /// <summary>
        /// 返回普通的Package
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="tag">地址</param>
        /// <param name="sleepTime">延时</param>
        /// <param name="afterTimeOut">发送完成后等待时间</param>
        /// <param name="timeout">延时</param>
        /// <returns></returns>
        private PackageRequestV3 GetPackage(byte[] data, uint tag, int sleepTime = 0, int timeout = 0, int afterTimeOut = 0, int scanboardindex = 0)
        {
            // The parameter order is sleep, then timeout, then after-timeout. Callers that pass
            // five numbers rely on this order.
            return new PackageRequestV3() { DataThree = data, ScanboardAddr = tag, Timeout = timeout, SleepTime = sleepTime, ScanBoardIndex = scanboardindex, AfterTimeout = afterTimeOut };
        }

        /// <summary>
        /// 发送智能调整模式的3比特工作模式
        /// </summary>
        /// <param name="isSmart">是否为智能调整</param>
        /// <returns>发送结果</returns>
        public PackageResult SendScanBordSmartParam(bool isSmart, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Refuses a null card or an empty chip list before any state is touched, so the queue
            // flag stays false on that path.
            if (card is null || card.ChipList is null || card.ChipList.Count == 0)
            {
                return PackageResult.ParameterException;
            }
            else
            {
                isSaveFile = true;
                binPackAge.Clear();
                SendPackage(GetPackage(new byte[1], 0x010000C6, 50, 0), isPublicD, listEquip, isBroad);

                // This batch uses only the decode-chip blocks; it queues no NCP space, no step 1
                // or step 2 writes and no temperature data.
                var chip = card.ChipList[card.SelectChipModelIndex] as IChipCommon;
                SendPackage(GetPackage(new byte[1] { 0x00 }, 0x02000001, 0, 0), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1] { 0x00 }, 0x020001E6, 0, 0), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[2] { 0x00, 0x40 }, 0x020004A2, 0, 0), isPublicD, listEquip, isBroad);
                #region 发送参数

                var paramsList = NormalSingleton<ScanBoardOperate>.Instance.GetAllScanDBSendData(card, false, isSmart);
                NormalSingleton<ScanBoardOperate>.Instance.ScanDBSendPackageList(paramsList, isSmart);

                for (var i = 0; i < NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList?.Count; i++)
                {
                    this.SendPackage(this.GetPackage(NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ParamsData, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ScanBdAddr, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].DelayMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].OverMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);
                }
                #endregion

                // Queues zero to 0x0200049E and 0x010000C7, then 0x01 to 0x01000090 with a 600 ms
                // sleep, then the card's brightness again.
                SetDecodeParam(chip);
                SendPackage(GetPackage(new byte[1], 0x0200049E, 0), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1], 0x010000C7, 100), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new[] { (byte)0x01 }, 0x01000090, 600), isPublicD, listEquip, isBroad);
                SendNomalBright(card.VarData.DisplayParam.BrightPercent);
                SendPackage(GetPackage(new byte[1] { 0x01 }, 0x010000C6, 0), isPublicD, listEquip, isBroad);
                // The log is written here, before the big-data packages below are queued, so it
                // does not list them.
                SaveCommand();
                bool isBigData = false;

                for (var i = 0; i < NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList?.Count; i++)
                {
                    this.SendPackage(this.GetPackage(NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].ParamsData, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].ScanBdAddr, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].DelayMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].OverMillisecond, NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);
                    // isBigData records that at least one big-data package was queued.
                    isBigData = true;
                }

                // Only a non-smart batch with no big-data packages gets a final zero write to
                // 0x01000012 with a 5000 ms sleep.
                if (!isSmart && !isBigData)
                {
                    SendPackage(GetPackage(new byte[1], 0x01000012, 5000, 0), isPublicD, listEquip, isBroad);
                }

                var result = PackageResult.General;
                if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.Network)
                {
                    var bin = new BinOperate().GetBinPage(binPackAge);
                    isSaveFile = false;
                    result = dataAccessor.SendBinData(GetPackage(bin, 0x00, 0, 0), isPublicD, listEquip, isBroad);
                    UpdateState();
                }
                else
                {
                    isSaveFile = false;
                    if (!IsConnected(isPublicD, listEquip, ref result))
                    {
                        return PackageResult.ComDisConnected;
                    }

                    foreach (var item in binPackAge)
                    {
                        result = dataAccessor.SendData(item, isPublicD, listEquip, isBroad);

                        if (result != 0)
                        {
                            break;
                        }
                    }

                    if (!IsConnected(isPublicD, listEquip, ref result))
                    {
                        return PackageResult.ComDisConnected;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 设置智能调整,对应3比特工作模式
        /// </summary>
        /// <param name="smartMode"></param>
        /// <returns></returns>
        public PackageResult SetSmartMode(SmartSetMode smartMode)
        { 
            // Normal mode sends 0x00; every other SmartSetMode value sends 0x02.
            return SendPackage(GetPackage(new[] { (byte)(smartMode == SmartSetMode.Normal ? 0x00 : 0x02) }, 0x02000104, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 设置OE极性
        /// </summary>
        /// <param name="OEPority"></param>
        /// <returns></returns>
        public PackageResult SetOEPority(ModuleOEPolarityType OEPority)
        {
            // Low polarity sends 0x01; every other polarity sends 0x00.
            return SendPackage(GetPackage(new[] { (byte)(OEPority == ModuleOEPolarityType.Low ? 0x01 : 0x00) }, 0x0200000E, 0, 0), true, clientTimeout: 2000);
        }

        public PackageResult SetKillMode(KillMode killMode)
        {
            // OpenKill sends 0xFF and any other mode sends zero, on the same register
            // SendBlackTestFrame uses.
            return SendPackage(GetPackage(new[] { (byte)(killMode == KillMode.OpenKill ? 0xFF : 0x00) }, 0x02000100, 0, 0), true, clientTimeout: 2000);
        }

        public PackageResult SetSerialRGBCode(byte data)
        {
            // Sends the byte unchanged, with a 2000 ms timeout, to the public device.
            return SendPackage(GetPackage(new[] { data }, 0x020000DF, 0, 0), true, clientTimeout: 2000);
        }

        public PackageResult SetConcurrentRGBCode(byte data)
        {
            return SendPackage(GetPackage(new[] { data }, 0x0200005C, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 设置模组内数据分组
        /// </summary>
        /// <param name="dataGroup"></param>
        /// <returns></returns>
        public PackageResult SetDataGroupInModule(byte dataGroup)
        {
            // Sends the group value unchanged as a single byte to 0x02000010.
            return SendPackage(GetPackage(new[] { dataGroup }, 0x02000010, 0, 0), true, clientTimeout: 2000);
        }

        public PackageResult ReloadScanParamFromSpiFlash()
        { 
            // Sends a single zero byte to 0x01000010.
            return SendPackage(GetPackage(new byte[1] { 0x00 }, 0x01000010, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 设置模组内数据分组图序列
        /// </summary>
        /// <param name="dataGroupSequence">数据分组图序列</param>
        /// <returns></returns>
        public PackageResult SetDataGroupSequenceInModule(byte[] dataGroupSequence)
        {
            if (dataGroupSequence == null || dataGroupSequence.Length == 0)
            {
                return PackageResult.ParameterException;
            }

            // Takes up to eight entries; extra ones are ignored and missing ones stay zero.
            byte[] Trans_DataGroupSeq = new byte[8];

            if (dataGroupSequence.Length > 8)
            {
                Array.Copy(dataGroupSequence, Trans_DataGroupSeq, Trans_DataGroupSeq.Length);
            }
            else
            {
                Array.Copy(dataGroupSequence, Trans_DataGroupSeq, dataGroupSequence.Length);
            }

            byte[] Send_TranData = new byte[Trans_DataGroupSeq.Length / 2];

            for (int i = 0; i < Send_TranData.Length; i++)
            {
                // Packs each pair into one byte, with the even entry in the low nibble and the odd
                // entry in the high nibble. For example, {1,2,3} gives 0x21, 0x03, 0x00, 0x00.
                Send_TranData[i] = (byte)(Trans_DataGroupSeq[i * 2] | (Trans_DataGroupSeq[i * 2 + 1] << 4));
            }

            return SendPackage(GetPackage(Send_TranData, 0x02000011, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 设置模组内各数据分组的行控制
        /// </summary>
        /// <param name="rowsCtrlByDataGroup">各数据分组的行控制</param>
        /// <returns></returns>
        public PackageResult SetRowsCtrlByDataGroupInModule(byte[] rowsCtrlByDataGroup)
        {
            if (rowsCtrlByDataGroup == null || rowsCtrlByDataGroup.Length == 0)
            {
                return PackageResult.ParameterException;
            }

            // Pads or truncates to exactly eight bytes, one per data group, without nibble
            // packing.
            byte[] rowsCtrlData = new byte[8];

            if (rowsCtrlByDataGroup.Length > 8)
            {
                Array.Copy(rowsCtrlByDataGroup, rowsCtrlData, rowsCtrlData.Length);
            }
            else
            {
                Array.Copy(rowsCtrlByDataGroup, rowsCtrlData, rowsCtrlByDataGroup.Length);
            }

            return SendPackage(GetPackage(rowsCtrlData, 0x02000047, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 设置模组内各数据分组起始数据位置
        /// </summary>
        /// <param name="startPositionOfDataGroup">各数据分组起始数据位</param>
        /// <returns></returns>
        public PackageResult SetStartPositionOfDataGroupInModule(byte[] startPositionOfDataGroup)
        {
            if (startPositionOfDataGroup == null || startPositionOfDataGroup.Length == 0)
            {
                return PackageResult.ParameterException;
            }

            // Pads or truncates to exactly eight bytes, in the same way as the row-control data.
            byte[] DataByGroup = new byte[8];

            if (startPositionOfDataGroup.Length > 8)
            {
                Array.Copy(startPositionOfDataGroup, DataByGroup, DataByGroup.Length);

            }
            else
            {
                Array.Copy(startPositionOfDataGroup, DataByGroup, startPositionOfDataGroup.Length);
            }

            return SendPackage(GetPackage(DataByGroup, 0x02000083, 0, 0), true, clientTimeout: 2000);
        }


        /// <summary>
        /// 设置模组内数据传输方向
        /// </summary>
        /// <param name="dataDirectionType"></param>
        /// <returns></returns>
        public PackageResult SeModuleDataDirectionType(ModuleDataDirectionType dataDirectionType)
        {
            // LeftToRight sends 0x00; every other direction sends 0x01.
            return SendPackage(GetPackage(new[] { (byte)(dataDirectionType == ModuleDataDirectionType.LeftToRight ? 0x00 : 0x01) }, 0x02000009, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 设置模组点表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public PackageResult SetModulePointTable(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return PackageResult.ParameterException;
            }

            // The point table is sent as given, in a single write to
            // ScanBoardOperate.PointTableAddress.
            return SendPackage(GetPackage(data, ScanBoardOperate.PointTableAddress, 0, 0), true, clientTimeout: 2000);
        }

        public PackageResult SetSmartModeGenerateLineTable()
        {
            // Sends a single zero byte to 0x01000013.
            return SendPackage(GetPackage(new byte[1], 0x01000013, 0, 0), true, clientTimeout: 2000);
        }

        /// <summary>
        /// 发送连接点数据到扫描板
        /// </summary>
        public PackageResult SendParamBeforeDistribute(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (card is not null && card.ChipList is not null && card.ChipList.Count > 0)
            {
                // Only the first chip in the list is checked, not the selected one. It must
                // implement the smart-setting step factory and yield at least one package.
                if (card.ChipList[0] is Common.SmartSetting.Interface.IChipSmartSettingStepFactory factory)
                {
                    List<Block> packages = factory.GetPackagesEnterDistributePoint<Block>();

                    if (packages is null || packages.Count <= 0)
                    {
                        return PackageResult.ParameterException;
                    }
                    for (int i = 0; i < packages.Count; i++)
                    {
                        // Whether these writes are queued or sent depends on isSaveFile at the
                        // time of the call. Their results are not checked, and Success is returned
                        // once every package has been handed to SendPackage.
                        SendPackage(GetPackage(packages[i].Data, packages[i].RegisterAddr, packages[i].SleepTime, packages[i].OverTime, packages[i].AfterOverTime), isPublicD, listEquip, isBroad);
                    }

                    return PackageResult.Success;
                }
                else
                {
                    return PackageResult.ParameterException;
                }
            }
            else
            {
                return PackageResult.ParameterException;
            }
        }

        /// <summary>
        /// 用智能调整的数据直接上屏发送
        /// </summary>
        /// <param name="isPublicD"></param>
        /// <param name="listEquip"></param>
        /// <param name="isBroad"></param>
        /// <returns></returns>
        public PackageResult SolidParam(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, byte[] data = null)
        {
            int time;
            // With no data, a single zero byte is sent with a 15000 ms package timeout; with
            // caller data, the timeout is 2000 ms. Both use a 1000 ms sleep, a 1000 ms
            // after-timeout and a 15000 ms client timeout.
            if (data == null)
            {
                data = new byte[1] { 0x00 };
                time = 15000;
            }
            else
            {
                time = 2000;
            }
            return SendPackage(GetPackage(data, 0x01000011, 1000, time, 1000), isPublicD, listEquip, isBroad, 15000);
        }

        public PackageResult SendCustomGamma(int[] gammaValue)
        {
            // Packs each value as two bytes, low byte first, dropping bits above 16. For example,
            // 1023 gives 0xFF, 0x03. The whole table goes to 0x05000000 in one write.
            var gammaData = new byte[gammaValue.Length * 2];

            for (int i = 0; i < gammaValue.Length; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    gammaData[2 * i + j] = (byte)(gammaValue[i] >> (8 * j));
                }
            }
            return SendPackage(GetPackage(gammaData, 0x05000000, 0, 0), true, clientTimeout: 2000);
        }
    }
}
