using System.Collections.Generic;
using ProtocalLibComomon;
using ScanBoardAccessor.CommonMode;

namespace ThirdGenProtocolLib
{
    /// <summary>
    /// A register write: DataThree written at ScanboardAddr upward.
    /// </summary>
    public class PackageRequestV3 : IPackage
    {
        public byte[] DataThree { get; set; }
        public uint ScanboardAddr { get; set; }
        public int SleepTime { get; set; }
        public int Timeout { get; set; }
        public int AfterTimeout { get; set; }
        public int ScanBoardIndex { get; set; }
    }

    /// <summary>
    /// The parameter blocks waiting to be sent, as ScanBoardOperate.ScanDBSendPackageList sorts
    /// them.
    /// </summary>
    public class ThirdGenerationScanBoardAccessorNew
    {
        public List<ScanBoardSendParams> ScanBoardRecordNoSendParamsList { get; set; }
        public List<ScanBoardSendParams> BigDataNoSendParamsList { get; set; }
    }
}
