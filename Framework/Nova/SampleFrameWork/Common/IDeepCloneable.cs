namespace Nova.SampleFrameWork.Common
{
    /// <summary>
    /// A type that makes a deep copy of itself.
    /// </summary>
    public interface IDeepCloneable<T>
    {
        T Clone();
    }

    /// <summary>
    /// A type that copies all of its state into another instance; false when it cannot.
    /// </summary>
    public interface IDeepCopyReferenceType<T>
    {
        bool CopyTo(T obj);
    }
}
