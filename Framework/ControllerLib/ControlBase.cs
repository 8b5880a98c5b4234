using System.Collections.Generic;
using System.Linq;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerNetworkLayer;
using Newtonsoft.Json.Linq;
using ProtocalLibComomon;

namespace ControllerLib
{
    /// <summary>
    /// Settings that the controller applies to its receiver cards itself, sent over its REST
    /// service.
    /// </summary>
    public class ControlBase
    {
        public static ControlBase Instance => Singleton.NormalSingleton<ControlBase>.Instance;

        /// <summary>
        /// PUTs the JSON to the path on the controller of the first selected equipment.
        /// </summary>
        public PackageResult SendURLData(string json, string url)
        {
            var equipment = SelectedEquipmentManager.Instance.SelectedEquipmentList.FirstOrDefault();
            if (equipment == null)
            {
                return PackageResult.ERROR_PARAM;
            }
            return XxControllerCabinetController.Instance.SetControlURL(equipment.IpAddress, json, url) ? PackageResult.Success : PackageResult.Failed;
        }

        /// <summary>
        /// The gamma of the given receiver cards: {"idList":[...],"gamma":g,"type":t}.
        /// </summary>
        public string GetGamamJsonStr(List<ulong> ids, float gamma, int type)
        {
            return new JObject { ["idList"] = new JArray(ids.Cast<object>().ToArray()), ["gamma"] = gamma, ["type"] = type }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public string GetGamamUrl()
        {
            return UrlsConstants.Gamma;
        }
    }
}
