/*
 * Holds brightness, per-colour brightness and gamma settings; each GammaInfo can turn its table
 * into little-endian bytes through TwoToByte.
 */
namespace Nova.DMLayer.Object.DisplayParam
{
    public class DisplayParamInfo
    {
        public float BrightPercent { get; set; }
        public Gamma Gamma { get; set; } = new Gamma();
        public RGBBrightness RGBBrightness { get; set; } = new RGBBrightness();
    }

    public class Gamma
    {
        public bool IsCustomGamma { get; set; }
        public GammaInfo RGammaInfo { get; set; } = new GammaInfo();
        public GammaInfo GGammaInfo { get; set; } = new GammaInfo();
        public GammaInfo BGammaInfo { get; set; } = new GammaInfo();
    }

    public class GammaInfo
    {
        public float Value { get; set; }
        public int[] GammaTable { get; set; }

        /// <summary>
        /// Each GammaTable entry as byteCount little-endian bytes.
        /// </summary>
        public byte[] TwoToByte(int byteCount)
        {
            // GammaTable must be set or this throws; 3 entries with byteCount 2 give 6 bytes.
            byte[] data = new byte[GammaTable.Length * byteCount];
            for (int i = 0; i < GammaTable.Length; i++)
            {
                for (int j = 0; j < byteCount; j++)
                {
                    // The cast keeps the shifted low byte: 0x1234 with byteCount 2 gives 34 then
                    // 12, and any bits above byteCount bytes are dropped.
                    data[i * byteCount + j] = (byte)(GammaTable[i] >> (8 * j));
                }
            }
            return data;
        }
    }

    public class RGBBrightness
    {
        public int RBrightpercent { get; set; }
        public int GBrightpercent { get; set; }
        public int BBrightpercent { get; set; }
    }
}
