namespace BRARARIO.ControllerMode.XxController
{
    /// <summary>
    /// A controller as it announces itself on the discovery port; Ip is the sender's address.
    /// </summary>
    public class XxDeviceInfo
    {
        public string Ip { get; set; }

        public int ApiPort { get; set; }

        public bool Https { get; set; }

        public EquipmentConnectionMode ConnectionMode { get; set; }

        public ushort ModelId { get; set; }

        public override string ToString()
        {
            return $"Ip={Ip} ApiPort={ApiPort} Https={Https} ConnectionMode={ConnectionMode} ModelId={ModelId}";
        }
    }

    /// <summary>
    /// The controller's own description (REST /api/v1/device/hw).
    /// </summary>
    public class ControllerDetailInfo
    {
        public string IpAddress { get; set; }

        public string Name { get; set; }

        public string CustomName { get; set; }

        /// <summary>
        /// The hardware generation: "g3.5" for MX controllers.
        /// </summary>
        public string Type { get; set; }

        public ushort ModelID { get; set; }

        public string Sn { get; set; }

        public string HwVersion { get; set; }

        public DeviceCapability Capability { get; set; }

        public System.Collections.Generic.List<ChildCardInfo> CardsInfo { get; set; }
    }

    public class DeviceCapability
    {
        public int DeviceType { get; set; }
    }

    /// <summary>
    /// One output card of a controller.
    /// </summary>
    public class ChildCardInfo
    {
        public int ModelId { get; set; }

        public int SlotId { get; set; }
    }

    /// <summary>
    /// Whether the controller is locked (1) and by which host.
    /// </summary>
    public class LockState
    {
        public int Locked { get; set; }

        public string Ip { get; set; }
    }

    public class IpAddressData
    {
        public string Address { get; set; }
    }

    /// <summary>
    /// The lock value of a locked controller.
    /// </summary>
    public enum SelfTestLocked
    {
        _Locked = 1,
    }

    /// <summary>
    /// The controller's reply envelope: Code 0 for success, and the data.
    /// </summary>
    public class XServerResponse<T>
    {
        public int Code { get; set; }

        public T Data { get; set; }
    }

    /// <summary>
    /// A request body of the receiver-card id list and one value.
    /// </summary>
    public class PutPostBody<T1, T2>
    {
        public PutPostBody(T1 idList, T2 type)
        {
            IdList = idList;
            Type = type;
        }

        public T1 IdList { get; set; }

        public T2 Type { get; set; }
    }
}
