/*
 * Builds one selectable receiver card from three things: its controller's record, the cabinet's
 * listing and the cabinet's basic properties. It keeps all three and fills the base equipment's
 * address, id and output from them.
 */
using BRARARIO.ControllerMode.XxController;

namespace BRARARIO.ControllerMode.Equipment
{
    /// <summary>
    /// One receiver card (cabinet) behind a controller found on the network.
    /// </summary>
    public class MxControllerEquipment : AbstractEquipment
    {
        public string FPGANote { get; set; }

        public string FPGAVersion { get; set; }

        public int Index { get; set; }

        public string MCUNote { get; set; }

        public string MCUVersion { get; set; }

        public ProgramVerInfo ProgramInfo { get; set; }

        public MxControllerEquipment(XxControllerInfo controllerInfo, JsonCabinetInfo cabinetInfo, JsonCabinetBasicProp cabinetBasicProp)
        {
            ControllerInfo = controllerInfo;

            CabinetInfo = cabinetInfo;

            CabinetBasicProp = cabinetBasicProp;

            IpAddress = controllerInfo?.ControllerInfo?.IpAddress;

            // The id is taken from the listing first, then from the basic properties, and is 0
            // when both are missing. For example, a null listing with basic Id 7 gives Id 7.
            Id = cabinetInfo?.ID ?? cabinetBasicProp?.Id ?? 0;

            // Without a listing, OutputId is 0.
            OutputId = cabinetInfo?.OutputId ?? 0;
        }

        public XxControllerInfo ControllerInfo { get; }

        public JsonCabinetInfo CabinetInfo { get; }

        public JsonCabinetBasicProp CabinetBasicProp { get; }

        /// <summary>
        /// How its controller is reached (MX directly, TcpIp through the u-center).
        /// </summary>
        public override EquipmentConnectionMode ConnectionMode
        {
            get
            {
                // Without a controller record the mode falls back to MX.
                return ControllerInfo?.ConnectionMode ?? EquipmentConnectionMode.MX;
            }
        }
    }
}
