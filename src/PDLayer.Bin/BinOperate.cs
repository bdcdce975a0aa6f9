using System;
using System.Collections.Generic;
using ThirdGenProtocolLib;

namespace PDLayer.Bin
{
    public class BinOperate
    {
        /// <summary>
        /// The packages in order, each as address, data length, SleepTime, Timeout and
        /// AfterTimeout (4 bytes little-endian each), then its data.
        /// </summary>
        public byte[] GetBinPage(List<PackageRequestV3> packages)
        {
            List<byte> page = new List<byte>();
            foreach (PackageRequestV3 package in packages)
            {
                page.AddRange(BitConverter.GetBytes(package.ScanboardAddr));
                page.AddRange(BitConverter.GetBytes(package.DataThree.Length));
                page.AddRange(BitConverter.GetBytes(package.SleepTime));
                page.AddRange(BitConverter.GetBytes(package.Timeout));
                page.AddRange(BitConverter.GetBytes(package.AfterTimeout));
                page.AddRange(package.DataThree);
            }
            return page.ToArray();
        }
    }
}
