namespace Nova.LCT.GigabitSystem.Common
{
    public static class CustomTransform
    {
        /// <summary>
        /// Reads an irregular cabinet's layout block (0x05000000). Its layout is not known here,
        /// so no block is taken and the cabinet is read as a regular one.
        /// </summary>
        public static bool LoadIrCabinetPropFromData(byte[] data, out IrRegularCabinetProperty property)
        {
            property = null;
            return false;
        }
    }
}
