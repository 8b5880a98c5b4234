namespace Singleton
{
    /// <summary>
    /// Base of the program's services: T.Instance is the one program-wide service, the same
    /// object as NormalSingleton&lt;T&gt;.Instance.
    /// </summary>
    public abstract class AbstractService<T> : NormalSingleton<T> where T : class
    {
    }
}
