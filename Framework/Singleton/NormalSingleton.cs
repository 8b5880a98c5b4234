using System;

namespace Singleton
{
    /// <summary>
    /// The one program-wide instance of T, made on first use (a private constructor is allowed).
    /// Nova.SampleFrameWork.Common.NormalSingleton&lt;T&gt;, Singleton&lt;T&gt; and a class's own
    /// Instance all hand out this same object.
    /// </summary>
    public class NormalSingleton<T> where T : class
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance
        {
            get { return _instance.Value; }
        }
    }

    /// <summary>
    /// Base class that gives T a static Instance.
    /// </summary>
    public class Singleton<T> : NormalSingleton<T> where T : class
    {
    }
}
