using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;

namespace Nova.DMLayer.Object
{
    public class CommonConstValue : NormalSingleton<CommonConstValue>
    {
        /// <summary>
        /// The card the commands work on, set by the caller.
        /// </summary>
        public ReceiverCard ReceiverCardInstance { get; set; }
    }
}
