namespace Nova.DMLayer.Object.Cabinet
{
    /// <summary>
    /// Conversions between what is read from a receiver card and the cabinet model.
    /// </summary>
    public static class CabinetConvertHelper
    {
        /// <summary>
        /// The parameter areas read back from a receiver card.
        /// </summary>
        public class RecviverCardReadParam
        {
            /// <summary>
            /// The 0x02000000 area.
            /// </summary>
            public byte[] Address200Data { get; set; }
        }
    }
}
