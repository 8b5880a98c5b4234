namespace Nova.SampleFrameWork.Common
{
    /// <summary>
    /// The framework's name for the program-wide instance of T; the same object as
    /// Singleton.NormalSingleton&lt;T&gt;.Instance. As a base class it gives T a static Instance.
    /// </summary>
    public class NormalSingleton<T> where T : class
    {
        public static T Instance
        {
            get { return Singleton.NormalSingleton<T>.Instance; }
        }
    }
}
