namespace Common.Public.Enums
{
    /// <summary>
    /// Tokens of the program's Messenger messages.
    /// </summary>
    public enum MessengerToken
    {
        /// <summary>
        /// The controller's frame rate changed; the message is the rate.
        /// </summary>
        UpdateLopFrame,
        CapParam_ValueChange,
        ScreenModuleMsg,
        ModuleDataChanged,
        RECEIVERCOUNT_CHANGE,
        RebootWindowTitle,
        ReceiverFreDclkFreseting,
        UpdateAddFreqModel,
    }
}
