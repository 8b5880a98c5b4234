using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// The user's choices for one mode's image-quality collection.
    /// </summary>
    [Serializable]
    public class ImageQualityConfig
    {
    }
}
