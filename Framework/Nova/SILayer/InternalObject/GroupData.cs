namespace Nova.SILayer.InternalObject
{
    /// <summary>
    /// One parameter group of a send.
    /// </summary>
    public class GroupData
    {
        public byte[] Data { get; set; }
    }
}
