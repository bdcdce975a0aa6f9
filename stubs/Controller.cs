// Stand-ins for the controller (a device on the network) and the program's calls to it: they
// keep what was posted and call no address.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SI.ControllerNetworkLayer
{
    public class XxControllerCabinetController
    {
        /// <summary>
        /// The (address, state) pairs posted, in order.
        /// </summary>
        public List<KeyValuePair<string, int>> PostedStates { get; } = new List<KeyValuePair<string, int>>();

        public void MxPostCabinetStateOp(string ipAddress, int state)
        {
            PostedStates.Add(new KeyValuePair<string, int>(ipAddress, state));
        }
    }
}

namespace ControllerLib
{
    public class ControlBase
    {
        /// <summary>
        /// The (json, url) pairs posted, in order.
        /// </summary>
        public List<KeyValuePair<string, string>> Posted { get; } = new List<KeyValuePair<string, string>>();

        public string GetGamamJsonStr(List<ulong> ids, float gamma, int gammaType)
        {
            return JsonConvert.SerializeObject(new { ids, gamma, gammaType });
        }

        public string GetGamamUrl()
        {
            return "/api/screen/gamma";
        }

        public bool SendURLData(string json, string url)
        {
            Posted.Add(new KeyValuePair<string, string>(json, url));
            return true;
        }
    }
}

namespace SI.ControllerMode.Equipment
{
    /// <summary>
    /// A controller that the user selects.
    /// </summary>
    public class ControllerEquipment : AbstractEquipment
    {
    }
}
