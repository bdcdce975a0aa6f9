using System;
using System.Collections.Generic;
using System.Linq;
using Common.ImageQuality.CommonData;
using Common.Params;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using ProtocalLibComomon;
using ScanBoardAccessor.CommonMode;
using TBSGamma;
using Xunit;

namespace ScanBoardAccessor.Tests
{
    public class GammaCommandTests : CommandTestBase
    {
        [Fact]
        public void SendGamma_8Bit_SendsTheTableAndTheGammaByte()
        {
            Assert.Equal(PackageResult.Success, command.SendGamma(2.25, true));

            byte[] table = cardLink.Read(0x05000000, 512);
            Assert.Equal(new byte[] { 0, 0, 0xE8, 0x03 }, new[] { table[0], table[1], table[510], table[511] });
            Assert.Equal(Math.Round(1000 * Math.Pow(128 / 255.0, 2.25)), BitConverter.ToUInt16(table, 256));
            Assert.Equal(0x56, At(0x02000000));
            command.SendGamma(2.22, true);
            Assert.Equal(0x16, At(0x02000000));
            Assert.Same(card.VarData.DisplayParam.Gamma.RGammaInfo, card.VarData.DisplayParam.Gamma.BGammaInfo);
            Assert.Equal(256, card.VarData.DisplayParam.Gamma.RGammaInfo.GammaTable.Length);
        }

        [Fact]
        public void SendGamma_22Bit_SplitsTheLinearTableInHalves()
        {
            ON_OFF_State.Instance.IsXbitEN = true;
            card.ConstData.CapabilityParam.IsHighValid = true;

            Assert.Equal(PackageResult.Success, command.SendGamma(2.2, true));

            // Entry 255 is 1000 << (22 - 12) = 0x000FA000.
            Assert.Equal(new byte[] { 0x00, 0xA0 }, cardLink.Read(0x2A000000 + 510, 2));
            Assert.Equal(new byte[] { 0x0F, 0x00 }, cardLink.Read(0x2A000800 + 510, 2));
            Assert.Equal(cardLink.Read(0x2A000000, 512), cardLink.Read(0x2A000400, 512));
            Assert.Equal(0x16, At(0x02000000));
            Assert.Equal(2.2f, card.VarData.DisplayParam.Gamma.GGammaInfo.Value);
        }

        [Fact]
        public void SendGamma_HighBitDepth_SendsTheFiveTablesThreeTimes()
        {
            ConstFunctionList.Instance.IsSupportHighBitDepth = true;

            Assert.Equal(PackageResult.Success, command.SendGamma(2.2, true));

            Assert.Equal(15, cardLink.Received.Count);
            Assert.Equal(new byte[] { 0, 0xFF, 0xFF, 0xFF }, cardLink.Read(0x33500800 + 1020, 4));
            Assert.Equal(new byte[] { 0, 0xFF, 0xFF, 0xFF }, cardLink.Read(0x33202000 + 4092, 4));
            Assert.Equal(cardLink.Read(0x33600000, 4096), cardLink.Read(0x33601000, 4096));

            CommonConstValue.Instance.ReceiverCardInstance = null;
            Assert.Equal(PackageResult.ParameterException, command.SendGamma(2.2, true));
        }

        [Fact]
        public void SendGamma_OutsideACabinet_IsRefused()
        {
            Assert.Equal(PackageResult.DataException, command.SendGamma(2.2, false));
            Assert.Empty(cardLink.Received);
        }

        [Fact]
        public void SendCustomGamma_SendsEachEntryAs16Bits()
        {
            command.SendCustomGamma(new[] { 0x12345, 1 });

            Assert.Equal(new byte[] { 0x45, 0x23, 0x01, 0x00 }, cardLink.Read(0x05000000, 4));
        }

        [Fact]
        public void Set18BitGammaTable_SkipsEmptyTables()
        {
            Assert.Equal(PackageResult.ParameterException, command.Set18BitGammaTable(null));

            command.Set18BitGammaTable(Tuple.Create(new byte[] { 1 }, (byte[])null, new byte[0], new byte[] { 4 }, new byte[] { 5 }, new byte[] { 6 }));

            Assert.Equal(new uint[] { 0x2A000000, 0x2A000800, 0x2A000A00, 0x2A000C00 }, cardLink.Received.Select(p => p.ScanboardAddr));
        }

        [Fact]
        public void GammaT_ShiftsToTheTopBitAndOptionallyDown()
        {
            ProtocolLibV3Command protocol = new ProtocolLibV3Command();

            Assert.Equal(new byte[] { 0x00, 0x56, 0x34, 0x12 }, protocol.GammaT(new[] { 0x123456 }, 4, 0, 24));
            Assert.Equal(new byte[] { 0x34, 0x12 }, protocol.GammaT(new[] { 0x123456 }, 2, 1, 24));
            Assert.Equal(new byte[] { 0x56, 0x34 }, protocol.GammaT(new[] { 0x123456 }, 2));
        }

        [Fact]
        public void FormateVonversion_PrefersTheTrueTableAndNeedsFive()
        {
            ProtocolLibV3Command protocol = new ProtocolLibV3Command();
            Dictionary<GammaSource, List<Dictionary<bool, int[]>>> tables = Enum.GetValues<GammaSource>().ToDictionary(
                source => source, source => new List<Dictionary<bool, int[]>> { new Dictionary<bool, int[]> { { false, new[] { 1 } }, { true, new[] { (int)source + 2 } } } });

            List<ThirdGenProtocolLib.PackageRequestV3> packages = protocol.FormateVonversion(tables);

            Assert.Equal(15, packages.Count);
            Assert.Equal((0x33000400u, 3 << 8), (packages[4].ScanboardAddr, BitConverter.ToInt32(packages[4].DataThree)));
            Assert.Null(protocol.FormateVonversion(null));
            tables.Remove(GammaSource.Reg33200000);
            Assert.Throws<IndexOutOfRangeException>(() => protocol.FormateVonversion(tables));
        }
    }

    public class RegisterCommandTests : CommandTestBase
    {
        [Fact]
        public void SendNomalBright_WritesThe12BitValueAndKeepsIt()
        {
            card.VarData.DisplayParam.BrightPercent = 10;

            Assert.Equal(PackageResult.Success, command.SendNomalBright(50));

            Assert.Equal(new byte[] { 0x7F, 0xF0 }, new[] { At(0x02000001), At(0x020001E6) });
            Assert.Equal(50, card.VarData.DisplayParam.BrightPercent);
        }

        [Fact]
        public void ScreenStateFrames_WriteTheirRegisters()
        {
            command.SendTestFrame(8);
            Assert.Equal(8, At(0x02000101));
            command.SendNomalTestFrame();
            Assert.Equal(0, At(0x02000101));
            command.SendTestFrame(9, null, true);
            Assert.Equal(9, At(0x02000101));
            command.SendNomalTestFrame(null);
            Assert.Equal(0, At(0x02000101));

            command.SendBlackTestFrame(true);
            Assert.Equal(0xFF, At(0x02000100));
            command.SendBlackTestFrame(false);
            Assert.Equal(0, At(0x02000100));
            command.SetKillMode(KillMode.OpenKill);
            Assert.Equal(0xFF, At(0x02000100));
            command.SetKillMode(KillMode.CloseKill);
            Assert.Equal(0, At(0x02000100));

            command.SendLockTestFrame(true);
            Assert.Equal(0xFF, At(0x02000102));
            command.SendLockTestFrame(false);
            Assert.Equal(0, At(0x02000102));
        }

        [Fact]
        public void SendFrequency_SendsEighthsThenConfirmsOnlyOnSuccess()
        {
            Assert.Equal(PackageResult.Success, command.SendFrequency(60));

            Assert.Equal(new uint[] { 0x0200010C, 0x0200010D, 0x010000C1 }, cardLink.Received.Select(p => p.ScanboardAddr));
            Assert.Equal(new byte[] { 8, 0, 0 }, cardLink.Read(0x0200010D, 3));

            cardLink.Connected = false;
            Assert.Equal(PackageResult.ComDisConnected, command.SendFrequency(120));
            Assert.Equal(3, cardLink.Received.Count);
        }

        [Fact]
        public void ModuleRegisters_AreWrittenWhereTheDisplayBlockHoldsThem()
        {
            command.SetOEPority(ModuleOEPolarityType.Low);
            Assert.Equal(1, At(0x0200000E));
            command.SetOEPority(ModuleOEPolarityType.High);
            Assert.Equal(0, At(0x0200000E));
            command.SetSerialRGBCode(0x1B);
            command.SetConcurrentRGBCode(0xE4);
            command.SetDataGroupInModule(6);
            command.SeModuleDataDirectionType(ModuleDataDirectionType.TopRight2BottomLeft);
            command.ReloadScanParamFromSpiFlash();
            Assert.Equal(new byte[] { 0x1B, 0xE4, 6, 1 }, new[] { At(0x020000DF), At(0x0200005C), At(0x02000010), At(0x02000009) });
            Assert.Equal(0x01000010u, cardLink.Received.Last().ScanboardAddr);

            command.SetModulePointTable(new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, cardLink.Read(0x03000000, 3));
        }

        [Fact]
        public void GroupRegisters_PackOrPadToEightEntries()
        {
            command.SetDataGroupSequenceInModule(new byte[] { 1, 2, 3, 4 });
            Assert.Equal(new byte[] { 0x21, 0x43, 0, 0 }, cardLink.Received.Last().DataThree);

            command.SetRowsCtrlByDataGroupInModule(Enumerable.Range(1, 10).Select(i => (byte)i).ToArray());
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, cardLink.Read(0x02000047, 9)[..8]);
            Assert.Equal(0, At(0x02000047 + 8));

            command.SetStartPositionOfDataGroupInModule(new byte[] { 9 });
            Assert.Equal(new byte[] { 9, 0, 0, 0, 0, 0, 0, 0 }, cardLink.Received.Last().DataThree);
            Assert.Equal(0x02000083u, cardLink.Received.Last().ScanboardAddr);
        }

        [Fact]
        public void RegisterCommands_RefuseEmptyInput()
        {
            Assert.Equal(PackageResult.ParameterException, command.SetDataGroupSequenceInModule(new byte[0]));
            Assert.Equal(PackageResult.ParameterException, command.SetRowsCtrlByDataGroupInModule(null));
            Assert.Equal(PackageResult.ParameterException, command.SetStartPositionOfDataGroupInModule(new byte[0]));
            Assert.Equal(PackageResult.ParameterException, command.SetModulePointTable(null));
            Assert.Empty(cardLink.Received);
        }
    }
}
