using System.Collections.Generic;
using System.Linq;
using ChipCommon.Model;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SILayer.CommunicationProtocol;
using PDLayer.Bin;
using ScanBoardAccessor;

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

        /// <summary>
        /// The card's colour-management block (the one a card read gives back as its colour-gamut
        /// data) from the first frequency's coefficients that have a colour gamut, as a Block;
        /// none when no coefficient has one, or for other package types (no tag of that area is
        /// known).
        /// </summary>
        public static List<TSource> GetColorGamutPackageList<TSource>(List<PreciseGrayscaleCoef> list)
        {
            var packages = new List<TSource>();
            var colorData = list?.FirstOrDefault(coef => coef != null && coef.IsHaveColorGamut && coef.ColorManageData?.Length > 0)?.ColorManageData;
            if (colorData != null && typeof(TSource) == typeof(Block))
            {
                packages.Add((TSource)(object)SendPackage.GetBlock(colorData, ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, 0, 0, 0));
            }
            return packages;
        }
    }
}
