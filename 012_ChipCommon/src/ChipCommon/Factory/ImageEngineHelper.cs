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
        /// The colour-management block of the first coefficient set that holds one, as a package
        /// to the card's colour-adjust area (a Block or a PackageRequestV3); none when no set holds
        /// one, or for a package type addressed otherwise.
        /// </summary>
        public static List<T> GetColorGamutPackageList<T>(List<Nova.DMLayer.Object.PreciseGrayscaleCoef> coefs)
        {
            var list = new List<T>();
            var data = coefs?.Find(coef => coef?.IsHaveColorGamut == true && coef.ColorManageData?.Length > 0)?.ColorManageData;
            uint address = Nova.SILayer.CommunicationProtocol.ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr;
            if (data != null && typeof(T) == typeof(PDLayer.Bin.Block))
            {
                list.Add((T)(object)ScanBoardAccessor.SendPackage.GetBlock(data, address, 0, 0, 0));
            }
            else if (data != null && typeof(T) == typeof(ThirdGenProtocolLib.PackageRequestV3))
            {
                list.Add((T)(object)new ThirdGenProtocolLib.PackageRequestV3 { ScanboardAddr = address, DataThree = data });
            }
            return list;
        }
    }
}
