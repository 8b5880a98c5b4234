using System.Collections.Generic;

namespace ChipCommon.Model
{
    /// <summary>
    /// One chip register: its value for red, green and blue, and V.
    /// </summary>
    public class Register
    {
        public uint R { get; set; }

        public uint G { get; set; }

        public uint B { get; set; }

        public uint V { get; set; }
    }

    /// <summary>
    /// The registers of one chip.
    /// </summary>
    public class RegisterModel
    {
        public List<Register> Registers { get; set; } = new List<Register>();
    }
}
