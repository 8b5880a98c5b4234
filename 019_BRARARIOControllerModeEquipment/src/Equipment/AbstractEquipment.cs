namespace BRARARIO.ControllerMode.Equipment
{
    /// <summary>
    /// One piece of equipment the user can select: a receiver card (cabinet) behind a controller.
    /// </summary>
    public abstract class AbstractEquipment
    {
        /// <summary>
        /// The address of the controller it is reached through (IP, or port name for serial).
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// The receiver card's id on its controller.
        /// </summary>
        public ulong Id { get; set; }

        /// <summary>
        /// The controller output the card hangs on.
        /// </summary>
        public short OutputId { get; set; }

        public abstract EquipmentConnectionMode ConnectionMode { get; }
    }
}
