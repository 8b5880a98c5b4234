namespace Common.Public.Enums
{
    /// <summary>
    /// Why a receiver-card update failed: no reason (无) or no route to the controller (路由不通).
    /// </summary>
    public enum UpdateFailEnum
    {
        无 = 0,
        路由不通 = 1,
    }
}
