// Stand-in for the program's polling of the receiver cards: it asks the card stand-in that
// SendScanBoardParameters.Instance.Accessor holds whether it is connected.
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor.Opration;
using SI.ControllerMode.Equipment;

namespace ProtocalLibComomon.Logic
{
    public class PollingScannerLogic
    {
        public bool CheckOneScannerState(AbstractEquipment equipment = null)
        {
            return SendScanBoardParameters.Instance.Accessor is ReceiverCardStandIn card && card.Connected;
        }
    }
}
