/*
 * Tests drive ProtocolLibV3Command through IParamCommand against ReceiverCardStandIn, then check
 * the card's memory, the packages it received and the batch the command built (binPackAge). Each
 * test gets a new CommandTestBase, whose constructor resets the process-wide singletons that the
 * command reads: the card, the accessor, the gamma value, the selected equipment and the feature
 * flags. Expected blocks are rebuilt from a fresh card with RunLineDataCalculateOperate and
 * ReceiverCardOperate, so they never depend on what the send changed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ChipCommon;
using ChipCommon.Enums;
using Common.ImageQuality.CommonData;
using Common.Params;
using ControllerLib;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.ScanBoard.Mode;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using Nova.SILayer.InternalObject;
using ProtocalLibComomon;
using ScanBoardAccessor.CommonMode;
using ScanBoardAccessor.Opration;
using SI.ControllerMode;
using SI.ControllerMode.Equipment;
using SI.ControllerNetworkLayer;
using Xunit;

namespace ScanBoardAccessor.Tests
{
    /// <summary>
    /// A caller's set-up: the two-module card in CommonConstValue, the card stand-in as the
    /// accessor, a chip plug-in in the card's ChipList and one controller selected on the network.
    /// </summary>
    public abstract class CommandTestBase
    {
        protected readonly ReceiverCard card = TestCards.TwoModules();
        protected readonly ReceiverCardStandIn cardLink = new ReceiverCardStandIn();
        protected readonly ChipStandIn chip = new ChipStandIn();
        /// <summary>
        /// Typed as the interface. Tests cast it to ProtocolLibV3Command to read binPackAge, the
        /// packages of the last send.
        /// </summary>
        protected readonly IParamCommand command;

        /// <summary>
        /// The card and the accessor are set before the command is made. GammaValue 2.2, Id 7 and
        /// "localhost" reappear in the posted gamma JSON and the cabinet state. Both feature flags
        /// start off, so the high bit depth tables stay out unless a test turns them on.
        /// </summary>
        protected CommandTestBase()
        {
            card.ChipList.Add(chip);
            CommonConstValue.Instance.ReceiverCardInstance = card;
            SendScanBoardParameters.Instance.Accessor = cardLink;
            SendScanBoardParameters.Instance.GammaValue = 2.2f;
            SelectedEquipmentManager equipment = NormalSingleton<SelectedEquipmentManager>.Instance;
            equipment.SelectedEquipmentConnectionMode = EquipmentConnectionMode.Network;
            equipment.SelectedEquipmentList = new List<AbstractEquipment> { new ControllerEquipment() { Id = 7, IpAddress = "localhost" } };
            ConstFunctionList.Instance.IsSupportHighBitDepth = false;
            ON_OFF_State.Instance.IsXbitEN = false;
            command = new ProtocolLibV3Command();
        }

        /// <summary>
        /// The addresses in arrival order. SendBinData splits a page into one SendData per record,
        /// so every record shows up here.
        /// </summary>
        protected List<uint> Addresses()
        {
            return cardLink.Received.Select(p => p.ScanboardAddr).ToList();
        }

        /// <summary>
        /// Memory that was never written reads 0, so a 0 can also mean the byte was never sent.
        /// </summary>
        protected byte At(uint address)
        {
            return cardLink.Read(address, 1)[0];
        }

        /// <summary>
        /// The archive must be disposed before ToArray so that the ZIP's closing records are
        /// written. MemoryStream.ToArray still works after the stream is closed.
        /// </summary>
        protected static byte[] Zip(byte[] content)
        {
            MemoryStream stream = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                using (Stream entry = archive.CreateEntry("table.bin").Open())
                {
                    entry.Write(content);
                }
            }
            return stream.ToArray();
        }
    }

    public class SendScanBordTests : CommandTestBase
    {
        [Fact]
        public void OverNetwork_TheCardHoldsTheDisplayBlockAndPointTable()
        {
            Assert.Equal(PackageResult.Success, command.SendScanBord());

            // A second, untouched card. GetAllScanDBSendData builds the point table first because
            // it sets group counts that the display block reads, so the expected data keeps that
            // same order.
            ReceiverCard same = TestCards.TwoModules();
            byte[] pointTable = new RunLineDataCalculateOperate().CalculateRunLines(same.ConstData.CabinetConstructionInfo);
            Assert.Equal(new ReceiverCardOperate().Scanboard02Data(same), cardLink.Read(0x02000000, 512));
            Assert.Equal(pointTable, cardLink.Read(0x03000000, pointTable.Length));
            // Every package in the batch reaches the card exactly once.
            Assert.Equal(((ProtocolLibV3Command)command).binPackAge.Count, cardLink.Received.Count);
            Assert.Equal(new KeyValuePair<string, int>("localhost", 1), NormalSingleton<XxControllerCabinetController>.Instance.PostedStates.Last());
            // GetGamamJsonStr serialises ids, gamma and gammaType in that order. Here they are the
            // selected Id 7, GammaValue 2.2 and type 3.
            Assert.Equal("{\"ids\":[7],\"gamma\":2.2,\"gammaType\":3}", NormalSingleton<ControlBase>.Instance.Posted.Last().Key);
        }

        [Fact]
        public void OverSerial_PackagesGoOneByOneAndALostLinkIsReported()
        {
            NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode = EquipmentConnectionMode.Serial;

            Assert.Equal(PackageResult.Success, command.SendScanBord());
            // Over serial the card gets one package per batch entry, in batch order.
            Assert.Equal(((ProtocolLibV3Command)command).binPackAge.Select(p => p.ScanboardAddr), Addresses());
            Assert.Equal(0x7F, At(0x02000001));

            // Targets is cleared first, so only this send's targets are checked. Assert.Same
            // requires the very same list object on every package.
            List<AbstractEquipment> chosen = new List<AbstractEquipment> { new ControllerEquipment() { Id = 3 } };
            cardLink.Targets.Clear();
            Assert.Equal(PackageResult.Success, command.SendScanBord(false, false, chosen));
            Assert.All(cardLink.Targets, t => Assert.Same(chosen, t.Equipment));

            // A disconnected card answers ComDisConnected before storing anything. The command
            // passes that result up, and Received stays empty.
            cardLink.Connected = false;
            cardLink.Received.Clear();
            Assert.Equal(PackageResult.ComDisConnected, command.SendScanBord());
            Assert.Empty(cardLink.Received);
        }

        [Fact]
        public void InNcpMode_TheBatchIsBuiltAndNothingIsSent()
        {
            // The first argument true builds the batch only.
            Assert.Equal(PackageResult.Success, command.SendScanBord(true));

            Assert.Empty(cardLink.Received);
            Assert.Equal(3, ((ProtocolLibV3Command)command).binPackAge.Count(p => p.ScanboardAddr == 0x01000011));
        }

        [Fact]
        public void InNcpMode_TheModesImageQualityAndHighBitDepthTablesJoinTheBatch()
        {
            ConstFunctionList.Instance.IsSupportHighBitDepth = true;
            // Index 1 selects "Mode1". The chip is inserted again at 0, so the same plug-in object
            // stands at both mode indexes. GetConfigByJson reads each JSON text twice, as the mode
            // key and as its settings; only Mode1 sets IsO22bit.
            card.Modes = new List<string> { "Other", "Mode1" };
            card.SelectChipModelIndex = 1;
            card.ChipList.Insert(0, chip);
            card.ChipListImageQuality = new List<string>
            {
                "{\"ModeName\": \"Other\", \"ImageQualityConfig\": {\"IsO22bit\": false}}",
                "{\"ModeName\": \"Mode1\", \"ImageQualityConfig\": {\"IsO22bit\": true}}"
            };

            command.SendScanBord(true);

            List<ThirdGenProtocolLib.PackageRequestV3> batch = ((ProtocolLibV3Command)command).binPackAge;
            // The table at 0x33500000 goes out as three packages, 0x400 apart.
            Assert.Equal(3, batch.Count(p => p.ScanboardAddr == 0x33500000 || p.ScanboardAddr == 0x33500400 || p.ScanboardAddr == 0x33500800));
            Assert.Equal(512, batch.Single(p => p.ScanboardAddr == 0x2A000000).DataThree.Length);
            // The first byte at 0x010000A7 follows the selected mode: 101 with index 1, and 100
            // once index 0 is selected.
            Assert.Equal(101, batch.Single(p => p.ScanboardAddr == 0x010000A7).DataThree[0]);

            card.SelectChipModelIndex = 0;
            command.SendScanBord(true);
            Assert.Equal(100, ((ProtocolLibV3Command)command).binPackAge.Single(p => p.ScanboardAddr == 0x010000A7).DataThree[0]);
        }

        [Fact]
        public void NcpSpaceFanAndOverDrive_AreWrittenToTheirRegisters()
        {
            // Byte i holds i mod 256, so each page byte shows its own offset.
            card.NcpSpace = Enumerable.Range(0, 0x400).Select(i => (byte)i).ToArray();
            card.MutiModeBrightnessOverDive = new MutiModeBrightnessOverDive() { BrightnessOverDiveList = new List<ModeBrightnessOverDive> { new ModeBrightnessOverDive() } };
            card.MutiModeBrightnessOverDive.BrightnessOverDiveList[0].BrightnessOverDive = new BrightnessOverDive() { IsBrightnessOverDive = true, BrightnessCur = 300 };
            card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StopFan = 35.25f;

            command.SendScanBord();

            // Page offsets 0x200 to 0x3FC (cabinet, UTF and brightness parts, 0x1FD bytes) land
            // unchanged at 0x06000200.
            Assert.Equal(card.NcpSpace[0x200..0x3FD], cardLink.Read(0x06000200, 0x1FD));
            // BrightnessCur 300 is 0x012C and lands little-endian at 0x3FD and 0x3FE. The 0xFF at
            // 0x3FF is the page's own byte, 0x3FF mod 256.
            Assert.Equal(new byte[] { 0x2C, 0x01, 0xFF }, cardLink.Read(0x060003FD, 3));
            // StopFan 35.25 is stored as its whole part, 35, followed by its hundredths, 25.
            Assert.Equal(new byte[] { 35, 25 }, cardLink.Read(0x0200049F, 2));

            card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.IsGalnoTix = true;
            card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.SwitchState = 2;
            card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StartFan = 20;
            command.SendScanBord();
            // These three settings give the bytes 8, 40 and 70 at their three addresses.
            Assert.Equal(new byte[] { 8, 40, 70 }, new[] { At(0x0200018F), At(0x0200019E), At(0x0200019F) });
        }

        [Fact]
        public void TemperatureCalibration_IsSentWithTheEnableBytes()
        {
            card.TempCalibrationInfo = new TempCalibrationInfo() { IsSwitchEnable = true, ThermaCalEn = 0x01, ThermaCalBlendPara = 9, Data = Zip(new byte[] { 1, 2, 3 }) };
            card.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.LowGrayCorrectEn = true;

            command.SendScanBord();

            Assert.Equal(new byte[] { 1, 2, 3 }, cardLink.Read(0x2C000000, 3));
            Assert.Equal(9, At(0x020001FA));
            Assert.Equal(0x03, At(0x020001F9));
            Assert.Equal(5, At(0x0200049E));

            card.TempCalibrationInfo = null;
            // A card without temperature calibration still sends successfully.
            Assert.Equal(PackageResult.Success, command.SendScanBord());
            Assert.Equal(0x02, At(0x020001F9));
        }

        [Fact]
        public void NewTemperatureCalibration_TakesTheFixValue()
        {
            card.TemperatureCalibrationInfoNew = new TemperatureCalibrationInfoNew() { BlendMode = 1, Data = Zip(new byte[] { 4, 5 }), InDivisionLutRdData = new[] { 1, 0x203 }, InCfgFixedTbase = 0x1234 };
            // The fix value is set before the send that uses it.
            command.SendFixVlaue(300);

            command.SendScanBord();

            byte[] tempCal = cardLink.Read(0x45000200, 70);
            Assert.Equal(new byte[] { 0x88, 0x2C, 0x01 }, tempCal[0..3]);
            Assert.Equal(8, tempCal[29]);
            // InCfgFixedTbase 0x1234 is stored little-endian at offsets 68 and 69.
            Assert.Equal(new byte[] { 0x34, 0x12 }, tempCal[68..70]);
            // Each InDivisionLutRdData entry takes two little-endian bytes: 1 gives 01 00 and
            // 0x203 gives 03 02. The fifth byte is 0.
            Assert.Equal(new byte[] { 1, 0, 3, 2, 0 }, cardLink.Read(0x45000000, 5));
            Assert.Equal(new byte[] { 4, 5 }, cardLink.Read(0x2C000000, 2));
            Assert.Equal(2, At(0x06000353));

            command.SendFixVlaue(0);
            command.SendScanBord();
            Assert.Equal(0x78, At(0x45000201));
        }

        [Fact]
        public void SaveCommand_LogsTheBatchWhenTheSettingIsOn()
        {
            string log = Path.Combine(ConstPathValue.CMDFilePath, "CommandThree.txt");
            if (Directory.Exists(ConstPathValue.CMDFilePath))
            {
                Directory.Delete(ConstPathValue.CMDFilePath, true);
            }
            // The settings are written to the exe config and the section is refreshed, so
            // ConfigurationManager.AppSettings sees them. Clear in finally removes every app
            // setting, not only these two.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Add("SaveCommand", "true");
            config.AppSettings.Settings.Add("CommandDataLength", "4");
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            try
            {
                command.SendScanBord(true);
            }
            finally
            {
                config.AppSettings.Settings.Clear();
                config.Save();
                ConfigurationManager.RefreshSection("appSettings");
            }

            string[] lines = File.ReadAllLines(log);
            // Addresses and lengths are logged in hex without leading zeros: the 512-byte display
            // block shows as length 200, with its data left empty.
            Assert.Contains("Addr:10000C6\tData.length:1\tSleepTime:50\tOverTime:0\tAfterOverTime:0\tData:00", lines);
            Assert.Contains("Addr:2000000\tData.length:200\tSleepTime:0\tOverTime:0\tAfterOverTime:0\tData:", lines);
            // The batch ends with a fixed closing line.
            Assert.Equal("指令完结", lines.Last());

            command.SendScanBord(true);
            // With the settings cleared, a second send adds no lines.
            Assert.Equal(lines.Length, File.ReadAllLines(log).Length);
        }
    }

    public class BatchCommandTests : CommandTestBase
    {
        [Fact]
        public void SetMutiModeData_SendsEveryBlockInOneBatch()
        {
            // In multi-mode every block, the 0x03000000 point table included, goes into one batch.
            Assert.Equal(PackageResult.Success, command.SetMutiModeData());

            Assert.Contains(0x03000000u, Addresses());
            Assert.Equal(0x7F, At(0x02000001));

            cardLink.Received.Clear();
            // With true the batch is built but nothing is sent, and it holds no package at
            // 0x02000001.
            Assert.Equal(PackageResult.Success, command.SetMutiModeData(true));
            Assert.Empty(cardLink.Received);
            Assert.DoesNotContain(((ProtocolLibV3Command)command).binPackAge, p => p.ScanboardAddr == 0x02000001);
        }

        [Fact]
        public void SendFrequencyData_ForAFrequencyChip_SendsItsStepsOnly()
        {
            chip.IsSupportFrequency = true;
            chip.VsFreqVersion = 3.0;
            chip.Blocks.Add(new Block() { Data = new byte[] { 0xAB }, RegisterAddr = 0x07000000 });

            Assert.Equal(PackageResult.Success, command.SendFrequencyData());

            // A version-3.0 frequency chip gets its block between writes to 0x010000C1, and
            // InitParam is never called.
            Assert.Equal(new uint[] { 0x010000C1, 0x07000000, 0x010000C1, 0x010000C1 }, Addresses());
            Assert.Equal(0xAB, At(0x07000000));
            Assert.Empty(chip.InitStates);
        }

        [Fact]
        public void SendFrequencyData_ForAnotherChip_ResendsTheMultiModeData()
        {
            // For a chip without frequency support, InitParam gets Freq once and the display block
            // is sent once.
            Assert.Equal(PackageResult.Success, command.SendFrequencyData());

            Assert.Equal(new[] { TransferState.Freq }, chip.InitStates);
            Assert.Equal(1, Addresses().Count(a => a == 0x02000000));
        }

        [Fact]
        public void SendScanBordSmartParam_LeavesThePointTableToTheCard()
        {
            // Smart mode leaves out the point table and the 0x01000012 write. Byte 251 of the
            // display block stays 0.
            Assert.Equal(PackageResult.Success, command.SendScanBordSmartParam(true));

            Assert.DoesNotContain(0x03000000u, Addresses());
            Assert.DoesNotContain(0x01000012u, Addresses());
            Assert.Equal(0, At(0x02000000 + 251));

            cardLink.Received.Clear();
            // Outside smart mode both go out, with 0x01000012 last.
            command.SendScanBordSmartParam(false);
            Assert.Contains(0x03000000u, Addresses());
            Assert.Equal(0x01000012u, Addresses().Last());

            card.ChipList.Clear();
            // With no chip plug-in the call fails with ParameterException before sending.
            Assert.Equal(PackageResult.ParameterException, command.SendScanBordSmartParam(true));
        }

        [Fact]
        public void SmartSteps_WriteTheirRegisters()
        {
            // Smart writes 2 at 0x02000104, and Normal writes 0.
            Assert.Equal(PackageResult.Success, command.SetSmartMode(SmartSetMode.Smart));
            Assert.Equal(2, At(0x02000104));
            command.SetSmartMode(SmartSetMode.Normal);
            Assert.Equal(0, At(0x02000104));

            command.SetSmartModeGenerateLineTable();
            Assert.Equal(0x01000013u, Addresses().Last());

            // SolidParam defaults to a 15000 timeout. Passing data writes it at 0x01000011 with a
            // 2000 timeout. The flags and the equipment list reach the card unchanged.
            command.SolidParam();
            Assert.Equal(15000, cardLink.Received.Last().Timeout);
            command.SolidParam(data: new byte[] { 6 });
            Assert.Equal((0x01000011u, 2000, 6), (cardLink.Received.Last().ScanboardAddr, cardLink.Received.Last().Timeout, At(0x01000011)));
            List<AbstractEquipment> chosen = new List<AbstractEquipment> { new ControllerEquipment() { Id = 3 } };
            command.SolidParam(false, chosen, true);
            Assert.Equal((false, chosen, true), cardLink.Targets.Last());
        }

        [Fact]
        public void SendParamBeforeDistribute_SendsTheFirstChipsDistributeBlocks()
        {
            Assert.Equal(PackageResult.ParameterException, command.SendParamBeforeDistribute());

            chip.DistributeBlocks.Add(new Block() { Data = new byte[] { 1, 2 }, RegisterAddr = 0x08000000 });
            Assert.Equal(PackageResult.Success, command.SendParamBeforeDistribute());
            Assert.Equal(new byte[] { 1, 2 }, cardLink.Read(0x08000000, 2));

            card.ChipList.Insert(0, "not a plug-in");
            Assert.Equal(PackageResult.ParameterException, command.SendParamBeforeDistribute());
        }

        [Fact]
        public void UpdateGamma_TellsTheControllerEverySelectedId()
        {
            // The ids come from every selected equipment, in list order: 7 then 9.
            NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Add(new ControllerEquipment() { Id = 9 });

            Assert.Equal(PackageResult.Success, command.UpdateGamma(2.8f, 1));
            Assert.Equal(new KeyValuePair<string, string>("{\"ids\":[7,9],\"gamma\":2.8,\"gammaType\":1}", "/api/screen/gamma"), NormalSingleton<ControlBase>.Instance.Posted.Last());

            // UpdateState still succeeds with no equipment selected.
            NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentList.Clear();
            Assert.Equal(PackageResult.Success, command.UpdateState());
        }
    }
}
