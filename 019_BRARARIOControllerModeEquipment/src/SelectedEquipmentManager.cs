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
    }
}
