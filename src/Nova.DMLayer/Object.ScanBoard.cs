using System.Collections.Generic;
using Nova.DMLayer.Object.ScanBoard.Mode;

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// A receiver card: its cabinet layout, display settings and chip plug-ins.
    /// </summary>
    public class ReceiverCard
    {
        public ConstData ConstData { get; set; } = new ConstData();
        public VarData VarData { get; set; } = new VarData();
        public Scanboard02Info Scanboard02Info { get; set; } = new Scanboard02Info();
        public ControlParam ControlParam { get; set; } = new ControlParam();
        /// <summary>
        /// The chip plug-ins, one per mode, added by the caller.
        /// </summary>
        public List<object> ChipList { get; set; } = new List<object>();
        public int SelectChipModelIndex { get; set; }
        public List<string> ChipListImageQuality { get; set; }
        public List<string> Modes { get; set; }
        public byte[] NcpSpace { get; set; }
        public MutiModeBrightnessOverDive MutiModeBrightnessOverDive { get; set; }
        public TempCalibrationInfo TempCalibrationInfo { get; set; } = new TempCalibrationInfo();
        public TemperatureCalibrationInfoNew TemperatureCalibrationInfoNew { get; set; }
    }
}
