/*
 * Inherits its behavior from MxControllerEquipment and overrides only the connection mode, which
 * it fixes to ControllerCx.
 */
using BRARARIO.ControllerMode.XxController;

namespace BRARARIO.ControllerMode.Equipment
{
    public class CxControllerEquipment : MxControllerEquipment
    {
        /// <summary>
        /// Hands all three arguments unchanged to the base constructor and adds no setup.
        /// </summary>
        public CxControllerEquipment(XxControllerInfo controllerInfo, JsonCabinetInfo cabinetInfo, JsonCabinetBasicProp cabinetBasicProp) :
            base(controllerInfo, cabinetInfo, cabinetBasicProp)
        {

        }

        public override EquipmentConnectionMode ConnectionMode
        {
            get
            {
                // Constant, whatever controller or cabinet info was given.
                return EquipmentConnectionMode.ControllerCx;
            }
        }

    }//public class CxControllerEquipment : MxControllerEquipment
}//namespace SI.ControllerMode.Equipment
