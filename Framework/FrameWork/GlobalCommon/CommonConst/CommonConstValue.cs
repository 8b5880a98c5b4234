namespace FrameWork.GlobalCommon.CommonConst
{
    /// <summary>
    /// The global-common name of the data layer's program-wide state: Instance is the same object
    /// as Nova.DMLayer.Object.CommonConstValue.Instance.
    /// </summary>
    public static class CommonConstValue
    {
        public static Nova.DMLayer.Object.CommonConstValue Instance
        {
            get { return Nova.DMLayer.Object.CommonConstValue.Instance; }
        }
    }
}
