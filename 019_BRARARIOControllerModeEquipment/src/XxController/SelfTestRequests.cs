using Newtonsoft.Json;

namespace BRARARIO.ControllerMode.XxController
{
    /// <summary>
    /// Read DataLen bytes at Address of a receiver card: the card is CardIndex on output
    /// OutputIndex (SubCardId for cards with sub-cards).
    /// </summary>
    public class SelfTestReadRequestV1
    {
        public int OutputIndex { get; set; }

        public int CardIndex { get; set; }

        public uint Address { get; set; }

        public int SubCardId { get; set; }

        public int DataLen { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return ToJson();
        }
    }

    /// <summary>
    /// Write Data at Address of a receiver card.
    /// </summary>
    public class SelfTestWriteRequestV1 : SelfTestReadRequestV1
    {
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Read DataLen bytes at Address of every receiver card.
    /// </summary>
    public class SelfTestReadRequestCard
    {
        public uint Address { get; set; }

        public int DataLen { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return ToJson();
        }
    }

    /// <summary>
    /// Write Data at Address of every receiver card.
    /// </summary>
    public class SelfTestWriteRequestCard : SelfTestReadRequestCard
    {
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Read dataLen bytes at address of the receiver card cardIndex on output outputIndex.
    /// </summary>
    public class SelfTestReadUServer
    {
        public SelfTestReadUServer(int outputIndex, int cardIndex, int address, int subCardId, int dataLen)
        {
            this.outputIndex = outputIndex;
            this.cardIndex = cardIndex;
            this.address = address;
            this.subCardId = subCardId;
            this.dataLen = dataLen;
        }

        public int outputIndex { get; set; }

        public int cardIndex { get; set; }

        public int address { get; set; }

        public int subCardId { get; set; }

        public int dataLen { get; set; }
    }

    /// <summary>
    /// Write data at address of the receiver card cardIndex on output outputIndex.
    /// </summary>
    public class SelfTestWriteUServer : SelfTestReadUServer
    {
        public SelfTestWriteUServer(int outputIndex, int cardIndex, int address, int subCardId, byte[] data)
            : base(outputIndex, cardIndex, address, subCardId, data?.Length ?? 0)
        {
            this.data = data;
        }

        public byte[] data { get; set; }
    }
}
