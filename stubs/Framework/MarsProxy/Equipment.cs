// Stand-in for the Mars server library's model of a serial controller (outside the program).
namespace BRARARIO.MarsProxy.Mode
{
    /// <summary>
    /// A controller on a serial port: its model id, module id (hex text) and how many senders
    /// are cascaded on the port.
    /// </summary>
    public class Equipment
    {
        public string PortName { get; set; }

        public int ModelId { get; set; }

        public string ModuleID { get; set; }

        public int Count { get; set; } = 1;
    }

    /// <summary>
    /// Sender-card types by module id; a module id without a name prints as its number.
    /// </summary>
    public enum NSCardType : short
    {
    }
}

namespace BRARARIO.MarsProxy.Commom
{
    /// <summary>
    /// Output ports of each controller model: 16 for every model.
    /// </summary>
    public static class PortNumHelper
    {
        public static int GetPortNumber(int modelId)
        {
            return 16;
        }
    }

    /// <summary>
    /// Names a receiver-card program from the module id and the program code read from the card.
    /// </summary>
    public class ScanBoardProgramVersionReader
    {
        public string GetScanBoardNameByModuleID(ushort moduleId, string programCode)
        {
            return string.IsNullOrWhiteSpace(programCode) ? null : $"{programCode.Trim()}(0x{moduleId:X4})";
        }
    }
}
