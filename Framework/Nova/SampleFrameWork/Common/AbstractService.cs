namespace Nova.SampleFrameWork.Common
{
    public abstract class AbstractService<T> : NormalSingleton<T> where T : class
    {
    }
}
