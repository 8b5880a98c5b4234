using Common.Log;

namespace Nova.SampleFrameWork.Log
{
    /// <summary>
    /// The framework's tagged log; entries go to the program log.
    /// </summary>
    public class DefaultLogger
    {
        public static DefaultLogger Instance { get; } = new DefaultLogger();

        public void Log(string tag, string message)
        {
            LogHelper.WriteLog(tag, message, ErrLevel.Debug);
        }
    }
}
