/*
 * Holds one receiver card's output, index, and the notes and versions of its FPGA and MCU
 * programs.
 */
namespace BRARARIO.ControllerMode.Equipment
{
    public class ProgramVerInfo
    {
        public int OutputId { get; set; }

        public int Index { get; set; }

        public string FPGANote { get; set; }

        public string FPGAVersion { get; set; }

        public string MCUNote { get; set; }

        public string MCUVersion { get; set; }
    }
}
