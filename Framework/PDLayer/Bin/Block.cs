/*
 * One write a chip plug-in hands the host: Data goes to RegisterAddr on the receiver card.
 */
namespace PDLayer.Bin
{
    public class Block
    {
        public byte[] Data { get; set; }

        public uint RegisterAddr { get; set; }

        public int SleepTime { get; set; }

        public int OverTime { get; set; }

        public int AfterOverTime { get; set; }
    }
}
