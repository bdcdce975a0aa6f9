using System.Collections.Generic;
using ProtocalLibComomon;
using SI.ControllerMode.Equipment;

namespace Nova.SILayer.HardwareWrapper
{
    /// <summary>
    /// The link to the receiver card.
    /// </summary>
    public interface IDataAccessor
    {
        PackageResult SendData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000, bool isReadBack = false);

        /// <summary>
        /// Sends a bin page (BinOperate's layout) that holds many packages.
        /// </summary>
        PackageResult SendBinData(IPackage package, bool isPublicDevice, List<AbstractEquipment> listEquipment, bool isBroadcast);
    }
}

namespace Nova.SILayer.InternalObject
{
    /// <summary>
    /// A register write that a chip plug-in hands over.
    /// </summary>
    public class Block
    {
        public byte[] Data { get; set; }
        public uint RegisterAddr { get; set; }
        public int SleepTime { get; set; }
        public int OverTime { get; set; }
        public int AfterOverTime { get; set; }
    }
}
