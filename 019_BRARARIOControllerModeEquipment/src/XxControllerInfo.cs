using System.Collections.Generic;

namespace BRARARIO.ControllerMode.XxController
{
    /// <summary>
    /// What the program knows of one controller: its details, how it is reached, its lock, and
    /// its cabinets (the lists capped by the cabinet licence, and all of them).
    /// </summary>
    public class XxControllerInfo
    {
        public ControllerDetailInfo ControllerInfo { get; set; }

        public EquipmentConnectionMode ConnectionMode { get; set; }

        public LockState LockState { get; set; }

        /// <summary>
        /// True for a controller reached through the local u-center service.
        /// </summary>
        public bool IsUserver { get; set; }

        public IpAddressData IpAddressData { get; set; }

        public ushort ModelId { get; set; }

        public List<JsonCabinetBasicProp> CabinetBaseinfoList { get; set; } = new List<JsonCabinetBasicProp>();

        public List<JsonCabinetBasicProp> CabinetBaseinfoListAll { get; set; } = new List<JsonCabinetBasicProp>();

        public List<JsonCabinetInfo> CabinetInfoList { get; set; } = new List<JsonCabinetInfo>();

        public List<JsonCabinetInfo> CabinetInfoListAll { get; set; } = new List<JsonCabinetInfo>();

        /// <summary>
        /// The basic properties and the info of the receiver card (cabinet) with this id among
        /// the licensed ones; false when it is not there.
        /// </summary>
        public bool GetReceiverCardInfo(ulong id, out JsonCabinetBasicProp basicProp, out JsonCabinetInfo cabinetInfo)
        {
            basicProp = CabinetBaseinfoList?.Find(item => item.Id == id);
            cabinetInfo = CabinetInfoList?.Find(item => item.ID == id);
            return basicProp != null && cabinetInfo != null;
        }
    }

    /// <summary>
    /// One cabinet (receiver card) as the controller lists it.
    /// </summary>
    public class JsonCabinetInfo
    {
        public ulong ID { get; set; }

        public int OutputCardID { get; set; }

        public short OutputId { get; set; }

        public uint Index { get; set; }

        public string RvCardName { get; set; }

        public string CabType { get; set; }

        public string Manufacture { get; set; }

        public CabinetResolution Resolution { get; set; } = new CabinetResolution();
    }

    public class CabinetResolution
    {
        public string Width { get; set; }

        public string Height { get; set; }
    }

    /// <summary>
    /// The basic properties of one cabinet as the controller lists them.
    /// </summary>
    public class JsonCabinetBasicProp
    {
        public ulong Id { get; set; }

        public string MacAddr { get; set; }

        public ushort ModelId { get; set; }

        public string UserVer { get; set; }
    }
}
