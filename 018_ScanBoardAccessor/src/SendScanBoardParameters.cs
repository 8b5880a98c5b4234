using ProtocalLibComomon;

namespace ScanBoardAccessor
{
    /// <summary>
    /// The receiver-card access that the program shares: the way to the cards and the commands of
    /// the card generation in use.
    /// </summary>
    public class SendScanBoardParameters
    {
        private IParamCommand _param;
        private IParamReadCommand _paramRead;

        public static SendScanBoardParameters Instance
        {
            get { return Singleton.NormalSingleton<SendScanBoardParameters>.Instance; }
        }

        public IDataAccessor Accessor { get; set; }

        /// <summary>
        /// Made at first use, after Accessor is set: the command keeps the accessor it is made with.
        /// </summary>
        public IParamCommand Param
        {
            get { return _param ?? (_param = new ProtocolLibV3Command()); }
            set { _param = value; }
        }

        public IParamReadCommand ParamRead
        {
            get { return _paramRead ?? (_paramRead = new ProtocolLibV3ReadCommand()); }
            set { _paramRead = value; }
        }

        /// <summary>
        /// The gamma the card tables are built with.
        /// </summary>
        public float GammaValue { get; set; } = 2.8f;

        /// <summary>
        /// Whether the receiver cards belong to a cabinet, so that gamma can be sent.
        /// </summary>
        public bool HaveCabinet { get; set; }

        /// <summary>
        /// Handed to the chip's gamma script with the gamma parameters.
        /// </summary>
        public object Brightness { get; set; }
    }
}
