namespace BRARARIO.ControllerMode.XxController
{
    /// <summary>
    /// What the program knows of one controller.
    /// </summary>
    public class XxControllerInfo
    {
        public EquipmentConnectionMode ConnectionMode { get; set; }
    }

    /// <summary>
    /// One cabinet (receiver card) as the controller lists it.
    /// </summary>
    public class JsonCabinetInfo
    {
    }

    /// <summary>
    /// The basic properties of one cabinet as the controller lists them.
    /// </summary>
    public class JsonCabinetBasicProp
    {
    }
}
