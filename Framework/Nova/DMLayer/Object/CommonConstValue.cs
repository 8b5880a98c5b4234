using Nova.DMLayer.Object.ScanBoard;

namespace Nova.DMLayer.Object
{
    /// <summary>
    /// The program-wide state of the data layer: the receiver card being edited.
    /// </summary>
    public class CommonConstValue
    {
        public static CommonConstValue Instance { get; } = new CommonConstValue();

        public ReceiverCard ReceiverCardInstance { get; set; }
    }
}
