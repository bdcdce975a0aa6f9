using System.Collections.Generic;
using Common.ImageQuality.CommonData;
using Newtonsoft.Json;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor.CommonMode;
using ThirdGenProtocolLib;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// Builds the card's parameter blocks and sorts them for sending.
    /// </summary>
    public class ScanBoardOperate
    {
        public const uint DisplayParamAddress = 0x02000000;
        public const uint PointTableAddress = 0x03000000;
        private const int RecordMaxLength = 512;

        /// <summary>
        /// The display block (Scanboard02Data) at 0x02000000 and the run-line point table at
        /// 0x03000000. The point table is worked out first, as it sets the cabinet's data-group
        /// counts that the display block reads. isNCP changes nothing in the data.
        /// </summary>
        public List<ScanBoardSendParams> GetAllScanDBSendData(ReceiverCard card, bool isNCP = false, bool isSmart = false)
        {
            byte[] pointTable = new RunLineDataCalculateOperate().CalculateRunLines(card.ConstData.CabinetConstructionInfo);
            byte[] displayParam = NormalSingleton<ReceiverCardOperate>.Instance.Scanboard02Data(card, isSmart);
            return new List<ScanBoardSendParams>
            {
                new ScanBoardSendParams() { ParamsData = displayParam, ScanBdAddr = DisplayParamAddress },
                new ScanBoardSendParams() { ParamsData = pointTable, ScanBdAddr = PointTableAddress }
            };
        }

        /// <summary>
        /// Fills ThirdGenerationScanBoardAccessorNew's two lists afresh: blocks longer than 512
        /// bytes go to the big-data list, the rest (all of them in multi-mode) to the record list.
        /// In smart mode the card builds its own line table, so the point table is left out.
        /// </summary>
        public void ScanDBSendPackageList(List<ScanBoardSendParams> paramsList, bool isSmart = false, bool isMutiMode = false)
        {
            ThirdGenerationScanBoardAccessorNew accessor = NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance;
            accessor.ScanBoardRecordNoSendParamsList = new List<ScanBoardSendParams>();
            accessor.BigDataNoSendParamsList = new List<ScanBoardSendParams>();
            foreach (ScanBoardSendParams sendParams in paramsList)
            {
                if (isSmart && sendParams.ScanBdAddr == PointTableAddress)
                {
                    continue;
                }

                if (!isMutiMode && sendParams.ParamsData.Length > RecordMaxLength)
                {
                    accessor.BigDataNoSendParamsList.Add(sendParams);
                }
                else
                {
                    accessor.ScanBoardRecordNoSendParamsList.Add(sendParams);
                }
            }
        }
    }

    public static class ImageQuiltyHelper
    {
        /// <summary>
        /// Each mode's image quality settings, from the card's ChipListImageQuality JSON texts.
        /// </summary>
        public static Dictionary<CollectModelParent, ImageEngineCollectInfo> GetConfigByJson(ReceiverCard card)
        {
            Dictionary<CollectModelParent, ImageEngineCollectInfo> configs = new Dictionary<CollectModelParent, ImageEngineCollectInfo>();
            foreach (string json in card.ChipListImageQuality)
            {
                configs.Add(JsonConvert.DeserializeObject<CollectModelParent>(json), JsonConvert.DeserializeObject<ImageEngineCollectInfo>(json));
            }
            return configs;
        }
    }

    public class SendScanBoardParameters : NormalSingleton<SendScanBoardParameters>
    {
        /// <summary>
        /// The link to the card, set by the caller before a command object is made.
        /// </summary>
        public IDataAccessor Accessor { get; set; }

        /// <summary>
        /// The gamma the controller is told after SendScanBord.
        /// </summary>
        public float GammaValue { get; set; }
    }
}
