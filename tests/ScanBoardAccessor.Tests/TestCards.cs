using System;
using System.IO;
using System.Linq;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ScanBoard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScanBoardAccessor.Tests
{
    /// <summary>
    /// Cards for the tests, and chip scripts for chip types other than the shipped one.
    /// </summary>
    internal static class TestCards
    {
        public const ushort ShippedChip = (ushort)ModuleChipType.Chip_ICND2016;

        /// <summary>
        /// An 8 x 2 cabinet of two 4 x 2 modules, 2-scan, one data group each (module at X 4 in
        /// data group 1, given first), gamma 2.25, brightness 50%.
        /// </summary>
        public static ReceiverCard TwoModules(ushort chipType = ShippedChip)
        {
            ReceiverCard card = new ReceiverCard();
            card.ConstData.CabinetConstructionInfo.ModuleInfos = new[] { Module(4, 0, 1, 0, chipType), Module(0, 0, 0, 0, chipType) };
            card.ConstData.CabinetConstructionInfo.Width = 8;
            card.ConstData.CapabilityParam.SubFieldPart = new byte[0];
            card.ConstData.CapabilityParam.MaxGamma = 1000;
            card.ConstData.CapabilityParam.GrayDepth = 12;
            card.VarData.DisplayParam.BrightPercent = 50;
            card.VarData.DisplayParam.Gamma.RGammaInfo.Value = 2.25f;
            card.VarData.Width = 8;
            card.VarData.Height = 2;
            return card;
        }

        /// <summary>
        /// A 4 x 2 module, 2-scan, whose one data group is the given cabinet group.
        /// </summary>
        public static ModuleInfo Module(int offsetX, int offsetY, int dataGroupInCabinet, int connectIndex, ushort chipType = ShippedChip)
        {
            return new ModuleInfo()
            {
                DriverChipType = chipType,
                OffsetX = offsetX,
                OffsetY = offsetY,
                PixelCols = 4,
                PixelRows = 2,
                ScanType = 2,
                TotalPointInTable = 4,
                DataGroupCount = 1,
                ModuleGroupInfoArr = new[] { new ModuleGroupInfo() { DataGroupInCabinet = dataGroupInCabinet, ConnectIndex = connectIndex } },
                ModulePointInfos = Enumerable.Range(0, 8).Select(i => new ModulePointInfo() { X = i % 4, Y = i / 4, ScanIndex = i / 4, PositionIndex = i % 4 }).ToArray(),
                DataGroupSequence = new byte[] { 0, 1 },
                ScanABCDCode = new byte[0],
                StartPositionOfDataGroup = new byte[0],
                RgbCode = new byte[] { 0, 1, 2, 3 }
            };
        }

        /// <summary>
        /// Puts a script for the chip type beside the assembly: the given text, or a copy of the
        /// shipped script.
        /// </summary>
        public static void UseChipScript(ModuleChipType chipType, string script = null)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Chips");
            script ??= File.ReadAllText(Path.Combine(folder, ModuleChipType.Chip_ICND2016 + ".js"));
            File.WriteAllText(Path.Combine(folder, chipType + ".js"), script);
        }

        /// <summary>
        /// The 32-bit little-endian value at index of a packed point table.
        /// </summary>
        public static int PointAt(byte[] table, int index)
        {
            return BitConverter.ToInt32(table, index * 4);
        }
    }
}
