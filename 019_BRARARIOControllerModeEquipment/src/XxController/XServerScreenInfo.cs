/*
 * Holds a screen's current frame rate; the display parameters have no fields.
 */
namespace BRARARIO.ControllerMode.XxController
{
    public class XServerScreenInfo
    {
        public double CurrentFrameRate { get; set; }
    }

    public class XServerDisplayParams
    {
    }
}
