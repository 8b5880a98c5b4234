// Stand-in for the cabinet licence service (outside the program). It always refuses: no
// cabinet is licensed, so Authorizing() answers 0 and the controllers' cabinet lists are cut to
// nothing (their "All" lists keep what was read).
namespace BRARARIO.ControllerMode.Equipment
{
    public class EquipmentAuthorizingService
    {
        /// <summary>
        /// How many cabinets the licence allows (-1 would mean no limit).
        /// </summary>
        public int Authorizing()
        {
            return 0;
        }
    }
}
