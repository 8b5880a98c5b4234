using System.Collections.Generic;
using BRARARIO.ControllerNetworkLayer;

namespace BRARARIO.ControllerMode.Equipment
{
    /// <summary>
    /// The equipment the user has selected and how it is reached. One program-wide object:
    /// Instance and NormalSingleton&lt;SelectedEquipmentManager&gt;.Instance are the same.
    /// </summary>
    public class SelectedEquipmentManager
    {
        public static SelectedEquipmentManager Instance
        {
            get { return Singleton.NormalSingleton<SelectedEquipmentManager>.Instance; }
        }

        public EquipmentConnectionMode SelectedEquipmentConnectionMode { get; set; }

        public List<AbstractEquipment> SelectedEquipmentList { get; set; } = new List<AbstractEquipment>();

        /// <summary>
        /// An export carries the selected card's software space (a bin) when equipment is selected.
        /// </summary>
        public bool ContainsBin
        {
            get { return SelectedEquipmentList != null && SelectedEquipmentList.Count > 0; }
        }

        /// <summary>
        /// The address of the controller the program works with.
        /// </summary>
        public string ConnectionDevice { get; set; }

        /// <summary>
        /// The controller chosen last time, taken when nothing is chosen yet.
        /// </summary>
        public string LastSelectConnectionDevice { get; set; }

        /// <summary>
        /// True when the controller the program works with is reached through the u-center.
        /// </summary>
        public bool IsUServer
        {
            get
            {
                return !string.IsNullOrEmpty(ConnectionDevice)
                    && Singleton.NormalSingleton<XxControllerInfoManagerService>.Instance.GetControllerInfo(ConnectionDevice)?.IsUserver == true;
            }
        }
    }
}
