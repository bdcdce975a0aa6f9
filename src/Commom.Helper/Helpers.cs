using System;
using Nova.DMLayer.Object.ScanBoard.Mode;

namespace Commom.Helper
{
    public static class FloatHelper
    {
        /// <summary>
        /// The fractional part in hundredths: 35.25 gives 25.
        /// </summary>
        public static byte DecimalToByte(float value)
        {
            return (byte)Math.Round((value - Math.Truncate(value)) * 100);
        }
    }

    public static class FunctionConfigHelper
    {
        /// <summary>
        /// The program's function switches, all off by default.
        /// </summary>
        public static ControlParam ControlParam { get; set; } = new ControlParam();
    }
}
