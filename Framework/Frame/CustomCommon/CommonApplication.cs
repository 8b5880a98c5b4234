namespace Frame.CustomCommon
{
    /// <summary>
    /// How the program was started (its command line).
    /// </summary>
    public class CommonApplication
    {
        public class ConstValue
        {
            /// <summary>
            /// Started by the host program ("LCT"): it connects to the device it was given and
            /// leaves the Mars server running on exit.
            /// </summary>
            public static bool isLCTStartImage;

            /// <summary>
            /// The device list looks for every controller, not only the one given.
            /// </summary>
            public static bool IsFindAllControl = true;

            /// <summary>
            /// The port of the device given on the command line.
            /// </summary>
            public static string DeviceName;

            /// <summary>
            /// Demo: send and solidify touch no device.
            /// </summary>
            public static bool IsDemoTest;
        }
    }
}
