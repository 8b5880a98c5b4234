using System.Collections.Generic;
using ChipCommon.Model;
using Nova.DMLayer.Object.ScanBoard;

namespace ChipCommon.Factory
{
    public static class ImageEngineHelper
    {
        /// <summary>
        /// The image-engine packages a chip plug-in adds for one frequency. The plug-ins build
        /// their own packages (ICommunication2), so there are none to add here.
        /// </summary>
        public static List<T> GetImageEnginePackage<T>(ReceiverCard card, AddFrequencyModel frequency)
        {
            return new List<T>();
        }
    }
}
