using System;
using System.Collections.Generic;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;
using ScanBoardAccessor.Opration;

namespace TBSGamma
{
    /// <summary>
    /// The high bit depth gamma tables, named by the card register each one goes to.
    /// </summary>
    public enum GammaSource
    {
        Reg33500000,
        Reg33000000,
        Reg33600000,
        Reg33100000,
        Reg33200000
    }

    public class GammaCommon : NormalSingleton<GammaCommon>
    {
        /// <summary>
        /// The five high bit depth tables for the gamma of CommonConstValue's card, each as a list
        /// with one { false: table } entry: 256 entries for the first two, 1024 for the others,
        /// 24-bit values. Null when there is no card.
        /// </summary>
        public Dictionary<GammaSource, List<Dictionary<bool, int[]>>> GetGammaTable()
        {
            ReceiverCard card = CommonConstValue.Instance.ReceiverCardInstance;
            if (card == null)
            {
                return null;
            }

            Dictionary<GammaSource, List<Dictionary<bool, int[]>>> tables = new Dictionary<GammaSource, List<Dictionary<bool, int[]>>>();
            foreach (GammaSource source in Enum.GetValues<GammaSource>())
            {
                int count = source <= GammaSource.Reg33000000 ? 256 : 1024;
                int[] table = GammaOperate.GetPowerTable(count, 0xFFFFFF, card.VarData.DisplayParam.Gamma.RGammaInfo.Value);
                tables.Add(source, new List<Dictionary<bool, int[]>> { new Dictionary<bool, int[]> { { false, table } } });
            }
            return tables;
        }
    }
}
