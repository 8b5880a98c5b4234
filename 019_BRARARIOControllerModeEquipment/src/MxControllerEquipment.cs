using BRARARIO.ControllerMode.XxController;

namespace BRARARIO.ControllerMode.Equipment
{
    /// <summary>
    /// One receiver card (cabinet) behind a controller found on the network.
    /// </summary>
    public class MxControllerEquipment
    {
        public MxControllerEquipment(XxControllerInfo controllerInfo, JsonCabinetInfo cabinetInfo, JsonCabinetBasicProp cabinetBasicProp)
        {
            ControllerInfo = controllerInfo;
            CabinetInfo = cabinetInfo;
            CabinetBasicProp = cabinetBasicProp;
        }

        public XxControllerInfo ControllerInfo { get; }

        public JsonCabinetInfo CabinetInfo { get; }

        public JsonCabinetBasicProp CabinetBasicProp { get; }

        public virtual EquipmentConnectionMode ConnectionMode
        {
            get
            {
                return EquipmentConnectionMode.MX;
            }
        }
    }
}
