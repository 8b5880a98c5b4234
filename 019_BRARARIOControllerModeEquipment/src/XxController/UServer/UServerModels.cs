using System.Collections.Generic;

namespace BRARARIO.ControllerMode.XxController.UServer
{
    // The JSON shapes of the u-center ("unico") API; the property names are the wire names.

    /// <summary>
    /// A controller listed by the local u-center, with the token of its login.
    /// </summary>
    public class ControllerUServer
    {
        public string ip { get; set; }

        public string modelName { get; set; }

        public List<ControllerProtocol> protocols { get; set; } = new List<ControllerProtocol>();

        public string Token { get; set; }
    }

    public class ControllerProtocol
    {
        public string linkType { get; set; }

        public int port { get; set; }
    }

    /// <summary>
    /// /unico/v1/node/detail; deviceType counts from 1.
    /// </summary>
    public class ControllerInfo
    {
        public ControllerGeneral general { get; set; }

        public int modelId { get; set; }

        public string sn { get; set; }

        public string version { get; set; }

        public int deviceType { get; set; }
    }

    public class ControllerGeneral
    {
        public string name { get; set; }
    }

    /// <summary>
    /// /unico/v1/node/subcards.
    /// </summary>
    public class SubCards
    {
        public List<SubCard> subcards { get; set; } = new List<SubCard>();
    }

    public class SubCard
    {
        public int modelId { get; set; }

        public int slotId { get; set; }
    }

    /// <summary>
    /// One cabinet of /unico/v1/cabinet/info-v2; cabinetID is the id as decimal text.
    /// </summary>
    public class CardInfoUserver
    {
        public string cabinetID { get; set; }

        public int cabinetIndex { get; set; }

        public CabinetBaseInfo cabinetBaseInfo { get; set; }

        public CabinetIdObj cabinetIdObj { get; set; }

        public CabinetPhysicalInfo cabinetPhysicalInfo { get; set; }
    }

    public class CabinetBaseInfo
    {
        public string macAddr { get; set; }

        public int modelId { get; set; }

        public string workVer { get; set; }

        public string modelName { get; set; }

        public string cabType { get; set; }
    }

    public class CabinetIdObj
    {
        public int slotId { get; set; }

        public int connectorId { get; set; }
    }

    public class CabinetPhysicalInfo
    {
        public string manuFacture { get; set; }
    }

    /// <summary>
    /// One cabinet's upgrade state; 3 when it is done.
    /// </summary>
    public class UpdateState
    {
        public int status { get; set; }
    }

    public class DynamicBoosterConfig
    {
        public int screenID { get; set; }

        public int enable { get; set; }

        public int level { get; set; }
    }

    public class GenlockConfig
    {
        public float frameRate { get; set; }

        public int syncLockType { get; set; }

        public int ledScreenID { get; set; }
    }
}
