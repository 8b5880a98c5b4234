namespace BRARARIO.ControllerMode.Enum
{
    /// <summary>
    /// What a hardware-lock request does; its name is sent as the request's method: Get reads
    /// the lock, Reset releases it.
    /// </summary>
    public enum HwlockMode
    {
        Get,
        Reset,
    }
}
