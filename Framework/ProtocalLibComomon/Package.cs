namespace ProtocalLibComomon
{
    /// <summary>
    /// One request to the receiver card; SleepTime is how long the sender waits after it (ms).
    /// </summary>
    public interface IPackage
    {
        int SleepTime { get; set; }
    }

    /// <summary>
    /// The result of sending or reading a package. Every name for success is 0, so results can
    /// be OR-ed and compared with 0; each failure has its own value.
    /// </summary>
    public enum PackageResult
    {
        Success = 0,
        PASS = 0,
        Ok = 0,
        OK = 0,
        RETURN_SUCCESS = 0,
        Result_Success = 0,
        Successful = 0,
        ERROR_NO_ERROR = 0,
        Failed = 1,
        AllError = 2,
        DecodeParamConflict = 3,
        Disconnect = 4,
        ERROR_EX = 5,
        ERROR_PARAM = 6,
        ERROR_POST_DATA = 7,
        ERROR_SERIAL_CLOSE = 8,
        Exception = 9,
        ExcuteError = 10,
        InvalidData = 11,
        LocalError = 12,
        NoDefine = 13,
        NoSupport = 14,
        NotCreated = 15,
        NotOpen = 16,
        ParamError = 17,
        ProtocolError = 18,
        UNDEFINNE = 19,
    }
}
