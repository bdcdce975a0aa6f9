// Stand-in for a driver chip plug-in (outside code that the program loads into the card's
// ChipList): it hands over the blocks it is given and reports the capabilities it is given.
using System.Collections.Generic;
using System.Linq;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using Common.Public.Enums;
using Common.SmartSetting.Interface;
using Nova.SILayer.InternalObject;

namespace ChipCommon
{
    public class ChipStandIn : IChipCommon, IChipPlugin, ICommunication2, IChipSmartSettingStepFactory
    {
        public IChipPlugin ChipPlugin
        {
            get { return this; }
        }

        public bool IsSupportFrequency { get; set; }

        /// <summary>
        /// The plug-in's own frequency version; a number such as 3.0.
        /// </summary>
        public double VsFreqVersion { get; set; }

        FreVerionEnum IChipPlugin.VsFreqVersion
        {
            get { return FreqVersion; }
        }

        public FreVerionEnum FreqVersion { get; set; }

        public List<object> CodeChipList { get; set; } = new List<object>();

        public int SelectIndex { get; set; }

        /// <summary>
        /// The register writes of the chip's parameters.
        /// </summary>
        public List<Block> Blocks { get; set; } = new List<Block>();

        /// <summary>
        /// The register writes that enter the distribute point of smart adjustment.
        /// </summary>
        public List<Block> DistributeBlocks { get; set; } = new List<Block>();

        /// <summary>
        /// The states InitParam was given, in order.
        /// </summary>
        public List<TransferState> InitStates { get; } = new List<TransferState>();

        public void InitParam(TransferState state)
        {
            InitStates.Add(state);
        }

        public List<T> GetPackages<T>()
        {
            return Blocks.Cast<T>().ToList();
        }

        public List<T> GetPackagesEnterDistributePoint<T>()
        {
            return DistributeBlocks.Cast<T>().ToList();
        }
    }
}
