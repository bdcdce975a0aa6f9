// Stand-in for the receiver card (hardware): its byte-addressed memory behind the link that
// IDataAccessor names. It writes what it is sent and keeps the packages in the order received.
using System;
using System.Collections.Generic;
using ProtocalLibComomon;
using SI.ControllerMode.Equipment;
using ThirdGenProtocolLib;

namespace Nova.SILayer.HardwareWrapper
{
    public class ReceiverCardStandIn : IDataAccessor
    {
        private readonly Dictionary<uint, byte> memory = new Dictionary<uint, byte>();

        /// <summary>
        /// Whether the card is reachable; every send answers ComDisConnected when it is not.
        /// </summary>
        public bool Connected { get; set; } = true;

        public List<PackageRequestV3> Received { get; } = new List<PackageRequestV3>();

        /// <summary>
        /// Where each package in Received was sent: the device flag, the equipment list and the
        /// broadcast flag it came with.
        /// </summary>
        public List<(bool IsPublicDevice, List<AbstractEquipment> Equipment, bool IsBroadcast)> Targets { get; } = new List<(bool IsPublicDevice, List<AbstractEquipment> Equipment, bool IsBroadcast)>();

        public PackageResult SendData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000, bool isReadBack = false)
        {
            if (!Connected)
            {
                return PackageResult.ComDisConnected;
            }

            PackageRequestV3 request = (PackageRequestV3)package;
            for (int i = 0; i < request.DataThree.Length; i++)
            {
                memory[request.ScanboardAddr + (uint)i] = request.DataThree[i];
            }
            Received.Add(request);
            Targets.Add((isPublicDevice, listEquipment, isBroadcast));
            return PackageResult.Success;
        }

        public PackageResult SendBinData(IPackage package, bool isPublicDevice, List<AbstractEquipment> listEquipment, bool isBroadcast)
        {
            if (!Connected)
            {
                return PackageResult.ComDisConnected;
            }

            byte[] page = ((PackageRequestV3)package).DataThree;
            int offset = 0;
            while (offset < page.Length)
            {
                int length = BitConverter.ToInt32(page, offset + 4);
                SendData(new PackageRequestV3()
                {
                    ScanboardAddr = BitConverter.ToUInt32(page, offset),
                    SleepTime = BitConverter.ToInt32(page, offset + 8),
                    Timeout = BitConverter.ToInt32(page, offset + 12),
                    AfterTimeout = BitConverter.ToInt32(page, offset + 16),
                    DataThree = page[(offset + 20)..(offset + 20 + length)]
                }, isPublicDevice, listEquipment, isBroadcast);
                offset += 20 + length;
            }
            return PackageResult.Success;
        }

        /// <summary>
        /// The bytes from address upward; memory never written reads 0.
        /// </summary>
        public byte[] Read(uint address, int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                memory.TryGetValue(address + (uint)i, out data[i]);
            }
            return data;
        }
    }
}
