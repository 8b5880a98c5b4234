namespace ScanBoardAccessor
{
    /// <summary>
    /// The fourth-generation receiver-card commands. Callers only ask whether the command set in
    /// use is this one, whose gamma tables are four times larger.
    /// </summary>
    public class ProtocolLibV4Command
    {
    }
}
