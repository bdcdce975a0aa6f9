using System.Collections.Generic;
using ChipCommon.Enums;
using Common.Public.Enums;

namespace ChipCommon.Interfaces
{
    /// <summary>
    /// A driver chip plug-in, one per mode in the card's ChipList.
    /// </summary>
    public interface IChipCommon
    {
        IChipPlugin ChipPlugin { get; }
        double VsFreqVersion { get; }
        /// <summary>
        /// The decode chips; the one at SelectIndex hands over its packages as ICommunication2.
        /// </summary>
        List<object> CodeChipList { get; }
        int SelectIndex { get; }
        void InitParam(TransferState state);
    }

    public interface IChipPlugin
    {
        bool IsSupportFrequency { get; }
        FreVerionEnum VsFreqVersion { get; }
    }

    /// <summary>
    /// A plug-in that hands over its register writes.
    /// </summary>
    public interface ICommunication2
    {
        List<T> GetPackages<T>();
    }
}

namespace ChipCommon.Enums
{
    public enum TransferState
    {
        Freq
    }
}
