using System;
using System.Collections.Generic;
using Commom.Helper;
using Common.ImageQuality.CommonData;
using Nova.DMLayer.Object.ScanBoard;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// Reads the card's image-quality data, which it holds as objects or as their JSON text.
    /// </summary>
    public static class ImageQuiltyHelper
    {
        /// <summary>
        /// Each mode with its image-engine data; entries that don't read as both are left out.
        /// </summary>
        public static Dictionary<CollectModelParent, ImageEngineCollectInfo> GetConfigByJson(ReceiverCard card)
        {
            var configs = new Dictionary<CollectModelParent, ImageEngineCollectInfo>();
            if (card?.ChipListImageQuality == null)
            {
                return configs;
            }
            foreach (var item in card.ChipListImageQuality)
            {
                var mode = item.Key as CollectModelParent ?? AsJson(item.Key).FromJson<CollectModelParent>();
                var info = item.Value as ImageEngineCollectInfo ?? AsJson(item.Value).FromJson<ImageEngineCollectInfo>();
                if (mode != null && info != null)
                {
                    configs[mode] = info;
                }
            }
            return configs;
        }

        /// <summary>
        /// The card's hard parameters by mode name, added to the list.
        /// </summary>
        public static void GetModelCommonParams(ReceiverCard card, ref List<Tuple<string, ModelCommonParam>> list)
        {
            if (card?.ModelCommonParams == null)
            {
                return;
            }
            foreach (var item in card.ModelCommonParams)
            {
                var param = item as Tuple<string, ModelCommonParam> ?? AsJson(item).FromJson<Tuple<string, ModelCommonParam>>();
                if (param != null)
                {
                    list.Add(param);
                }
            }
        }

        private static string AsJson(object value)
        {
            return value as string ?? JsonHelper.ToJson(value);
        }
    }
}
