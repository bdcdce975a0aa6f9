using System.Collections.Generic;
using System.IO;
using Nova.SampleFrameWork.Common;

namespace Common.Params
{
    public static class ConstPathValue
    {
        /// <summary>
        /// The command-log folder, "Command" beside this assembly.
        /// </summary>
        public static string CMDFilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(ConstPathValue).Assembly.Location), "Command"); }
        }
    }

    public class ConstFunctionList : NormalSingleton<ConstFunctionList>
    {
        /// <summary>
        /// Whether the card takes the high bit depth gamma tables; off until the caller sets it.
        /// </summary>
        public bool IsSupportHighBitDepth { get; set; }
    }
}

namespace Common.ImageQuality.CommonData
{
    public class CollectModelParent
    {
        public string ModeName { get; set; }
    }

    public class ImageEngineCollectInfo
    {
        public ImageQualityConfig ImageQualityConfig { get; set; }
    }

    public class ImageQualityConfig
    {
        public bool IsO22bit { get; set; }
    }

    public class ON_OFF_State : NormalSingleton<ON_OFF_State>
    {
        /// <summary>
        /// Whether the card takes the 22-bit gamma table; off until the caller sets it.
        /// </summary>
        public bool IsXbitEN { get; set; }
    }
}

namespace Common.Public.Enums
{
    public enum FreVerionEnum
    {
        TB6300E = 1
    }
}

namespace Common.SmartSetting.Interface
{
    /// <summary>
    /// A chip plug-in that hands over the packages that enter the distribute point of smart
    /// adjustment.
    /// </summary>
    public interface IChipSmartSettingStepFactory
    {
        List<T> GetPackagesEnterDistributePoint<T>();
    }
}
