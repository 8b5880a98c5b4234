using BRARARIO.ControllerMode.XxController;

namespace BRARARIO.ControllerMode.Equipment
{
    /// <summary>
    /// One receiver card behind a serial (Mars) controller.
    /// </summary>
    public class MarsControllerEquipment : MxControllerEquipment
    {
        public MarsControllerEquipment(XxControllerInfo controllerInfo, JsonCabinetInfo cabinetInfo, JsonCabinetBasicProp cabinetBasicProp)
            : base(controllerInfo, cabinetInfo, cabinetBasicProp)
        {
        }

        /// <summary>
        /// Port name, sender, output and board index, e.g. "COM3_0_2_5".
        /// </summary>
        public string Id2 { get; set; }

        public byte SenderIndex { get; set; }

        public override EquipmentConnectionMode ConnectionMode
        {
            get
            {
                return EquipmentConnectionMode.Serial;
            }
        }
    }
}
