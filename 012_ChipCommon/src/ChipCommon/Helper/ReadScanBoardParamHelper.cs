using ChipCommon.Model;

namespace ChipCommon.Helper
{
    /// <summary>
    /// Turns what is read from a receiver card into the model.
    /// </summary>
    public static class ReadScanBoardParamHelper
    {
        /// <summary>
        /// Reads one register from its bytes: R, G, B and V, 16 bits each, low byte first; a
        /// 6-byte block leaves V as it is.
        /// </summary>
        public static void BytesToRegister(byte[] data, Register register)
        {
            if (data == null || register == null || data.Length < 6)
            {
                return;
            }
            register.R = (uint)(data[0] | (data[1] << 8));
            register.G = (uint)(data[2] | (data[3] << 8));
            register.B = (uint)(data[4] | (data[5] << 8));
            if (data.Length >= 8)
            {
                register.V = (uint)(data[6] | (data[7] << 8));
            }
        }
    }
}
