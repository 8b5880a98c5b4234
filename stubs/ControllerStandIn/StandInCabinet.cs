// Stand-in data for the outside LED controller: one cabinet (receiver card) it drives, and the
// JSON it gives for it on each API. Field names follow what 020 reads:
// JsonCabinetInfo / JsonCabinetBasicProp (XxControllerInfoManagerService.cs:177-271) on the
// direct REST API, CardInfoUserver (UServerAPI.cs:201-224) on unico.
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class StandInCabinet
    {
        public StandInCabinet(ulong id, short outputId, uint index, int width, int height)
        {
            Id = id;
            OutputId = outputId;
            Index = index;
            Width = width;
            Height = height;
        }

        /// <summary>Cabinet (receiver card) id; unico sends it as a decimal string.</summary>
        public ulong Id { get; set; }
        /// <summary>Output port (unico "connectorId"); the WebSocket port-link "port" matches it.</summary>
        public short OutputId { get; set; }
        /// <summary>Position on the port.</summary>
        public uint Index { get; set; }
        /// <summary>Output card slot (unico "slotId").</summary>
        public int OutputCardId { get; set; } = 1;
        public int Width { get; set; } = 256;
        public int Height { get; set; } = 256;
        public string MacAddr { get; set; } = "00:00:00:00:00:00";
        public ushort ModelId { get; set; } = 0x0100;
        /// <summary>Receiver card program version ("userVer"; unico "workVer").</summary>
        public string UserVer { get; set; } = "1.0.0.0";
        public string RvCardName { get; set; } = "StandIn RV";
        public int CabType { get; set; }
        public string Manufacture { get; set; } = "StandIn";

        /// <summary>GET /api/v1/device/cabinet item (JsonCabinetInfo).</summary>
        internal JObject ToCabinetInfo()
        {
            var resolution = new JObject();
            // Width/Height are strings in JsonCabinetInfo.Resolution.
            resolution["width"] = Width.ToString();
            resolution["height"] = Height.ToString();

            var item = new JObject();
            item["id"] = Id;
            item["outputCardID"] = OutputCardId;
            item["outputId"] = OutputId;
            item["index"] = Index;
            item["rvCardName"] = RvCardName;
            item["cabType"] = CabType;
            item["manufacture"] = Manufacture;
            item["resolution"] = resolution;
            return item;
        }

        /// <summary>GET /api/v1/device/cabinet/baseinfo item (JsonCabinetBasicProp).</summary>
        internal JObject ToBasicProp()
        {
            var item = new JObject();
            item["id"] = Id;
            item["macAddr"] = MacAddr;
            item["modelId"] = ModelId;
            item["userVer"] = UserVer;
            return item;
        }

        /// <summary>GET /unico/v1/cabinet/info-v2 item (CardInfoUserver, UServerAPI.cs:208-223).</summary>
        internal JObject ToUnicoInfo()
        {
            var baseInfo = new JObject();
            baseInfo["macAddr"] = MacAddr;
            baseInfo["modelId"] = ModelId;
            baseInfo["workVer"] = UserVer;
            baseInfo["modelName"] = RvCardName;
            baseInfo["cabType"] = CabType;

            var idObj = new JObject();
            idObj["slotId"] = OutputCardId;
            idObj["connectorId"] = OutputId;

            var physical = new JObject();
            physical["manuFacture"] = Manufacture;

            var item = new JObject();
            // UInt64.Parse(item.cabinetID), UServerAPI.cs:208: a decimal string.
            item["cabinetID"] = Id.ToString();
            item["cabinetIndex"] = Index;
            item["cabinetBaseInfo"] = baseInfo;
            item["cabinetIdObj"] = idObj;
            item["cabinetPhysicalInfo"] = physical;
            return item;
        }
    }
}
