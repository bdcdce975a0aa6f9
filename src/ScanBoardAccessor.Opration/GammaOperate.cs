using System;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.DisplayParam;
using Nova.DMLayer.Object.ScanBoard;

namespace ScanBoardAccessor.Opration
{
    public static class GammaOperate
    {
        /// <summary>
        /// The gamma table of the given bit depth: entry i is round(top * (i / (n - 1))^gamma),
        /// top being the card's MaxGamma, or 1023 for a 10-bit table.
        /// </summary>
        public static GammaInfo GettGammaTable(ReceiverCard card, double gamma, SourceBitDepth sourceBitDepth, bool is10Bits = false)
        {
            int top = is10Bits ? 1023 : card.ConstData.CapabilityParam.MaxGamma;
            return new GammaInfo() { Value = (float)gamma, GammaTable = GetPowerTable(1 << (int)sourceBitDepth, top, gamma) };
        }

        /// <summary>
        /// The linear 256-entry table of 22-bit mode, where the card applies the gamma itself:
        /// i * maxGamma / 255 rounded, moved up by 22 - grayDepth bits when the high bits are the
        /// valid ones.
        /// </summary>
        public static int[] Get22BitGammaTable(bool isHighValid, int maxGamma, int grayDepth)
        {
            int[] table = new int[256];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = (int)Math.Round(i * maxGamma / 255.0);
                if (isHighValid)
                {
                    table[i] <<= 22 - grayDepth;
                }
            }
            return table;
        }

        internal static int[] GetPowerTable(int count, double top, double gamma)
        {
            int[] table = new int[count];
            for (int i = 0; i < count; i++)
            {
                table[i] = (int)Math.Round(top * Math.Pow(i / (double)(count - 1), gamma));
            }
            return table;
        }
    }
}
