/*
 * Reads image engine collection data from the receiver card held by CommonConstValue and derives
 * the panel's link mode from it. GetImageEngineCollectInfosFromCard converts each chip entry into
 * an ImageEngineCollectInfo, GetFirstImageInfoFromCard picks the first entry with FineGrayInfo,
 * and the link helpers read CollectLink from that entry. The optional default is used only when
 * the card or its chip list is missing.
 */
using System.Collections.Generic;
using System.Linq;
using Commom.Helper;
using Newtonsoft.Json;
using Nova.DMLayer.Object;
using Nova.SampleFrameWork.Common;

namespace Common.ImageQuality.Helper
{
    public static class ImageEngineHelper
    {
        /// <summary>
        /// 获取接收卡image
        /// </summary>
        /// <param name="defaultImageEngineCollectInfo"></param>
        /// <returns></returns>
        public static List<CommonData.ImageEngineCollectInfo> GetImageEngineCollectInfosFromCard(CommonData.ImageEngineCollectInfo defaultImageEngineCollectInfo = null)
        {
            var imageEngineCollectInfos = new List<CommonData.ImageEngineCollectInfo>();
            // The default applies only here; once a chip list exists, the default is ignored even
            // if the list is empty, and the result is then empty.
            if (CommonConstValue.Instance.ReceiverCardInstance == null || CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality == null)
            {
                if (defaultImageEngineCollectInfo != null)
                {
                    imageEngineCollectInfos.Add(defaultImageEngineCollectInfo);
                }
                return imageEngineCollectInfos;
            }
            foreach (var item in CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality)
            {
                CommonData.ImageEngineCollectInfo observerableReceiverCardImageEngineCollectInfo = null;
                // Entries may be stored as JSON text, as ready objects or as other objects; the
                // last kind is serialized and parsed back into the expected type.
                if (item.Value is string)
                {
                    observerableReceiverCardImageEngineCollectInfo = item.Value.ToString().FromJson<CommonData.ImageEngineCollectInfo>();
                }
                else
                {
                    if (item.Value is CommonData.ImageEngineCollectInfo)
                    {
                        observerableReceiverCardImageEngineCollectInfo = item.Value as CommonData.ImageEngineCollectInfo;
                    }
                    else
                    {
                        observerableReceiverCardImageEngineCollectInfo = JsonConvert.SerializeObject(item.Value).FromJson<CommonData.ImageEngineCollectInfo>();
                    }
                }

                // Entries are added as converted, in chip list order.
                imageEngineCollectInfos.Add(observerableReceiverCardImageEngineCollectInfo);
            }

            return imageEngineCollectInfos;
        }

        /// <summary>
        /// 获取第一个接收卡image信息
        /// </summary>
        /// <param name="defaultImageEngineCollectInfo"></param>
        /// <returns></returns>
        public static CommonData.ImageEngineCollectInfo GetFirstImageInfoFromCard(CommonData.ImageEngineCollectInfo defaultImageEngineCollectInfo = null)
        {
            // Returns the first entry that has FineGrayInfo, or null; null entries in the list are
            // skipped.
            return GetImageEngineCollectInfosFromCard(defaultImageEngineCollectInfo).FirstOrDefault(x => x != null && x.FineGrayInfo != null);
        }

        /// <summary>
        /// 获取当前接收卡的链路模式，并已经进行了兼容处理。靠此判断是24bit还是12bit
        /// </summary>
        /// <param name="defaultImageEngineCollectInfo"></param>
        /// <returns></returns>
        public static int GetCurrentImageLinkFromCard(CommonData.ImageEngineCollectInfo defaultImageEngineCollectInfo = null)
        {
            var imageEngineCollectInfos = GetFirstImageInfoFromCard(defaultImageEngineCollectInfo);
            // If no entry has FineGrayInfo, the result is 0.
            if (imageEngineCollectInfos == null)
            {
                return 0;
            }
            //这段代码的处理主要是兼容，在没有设置面板位深的时候读到是0MBit，但是全灰又存在，是12bit链路
            if (imageEngineCollectInfos.FineGrayInfo.CollectLink == 0 && imageEngineCollectInfos.FineGrayInfo.RGrayCoeffs.Any())
            {
                // For example, CollectLink 0 with two red gray coefficients returns 1, and with no
                // coefficients it returns 0.
                return 1;
            }
            // Otherwise the CollectLink enum value is returned as its integer.
            return (int)imageEngineCollectInfos.FineGrayInfo.CollectLink;
        }
        /// <summary>
        /// 判断面板是否是24Bit
        /// </summary>
        /// <param name="defaultImageEngineCollectInfo"></param>
        /// <returns></returns>
        public static bool Is24bitLink(CommonData.ImageEngineCollectInfo defaultImageEngineCollectInfo = null)
        {
            var imageEngineCollectInfos = GetFirstImageInfoFromCard(defaultImageEngineCollectInfo);
            // Only link values above 1 count as 24-bit; 0, 1 or no usable entry returns false.
            return imageEngineCollectInfos != null && imageEngineCollectInfos.FineGrayInfo != null && (int)imageEngineCollectInfos.FineGrayInfo.CollectLink>1;
        }
    }
}
