using System.Collections.Generic;
using ChipCommon.Helper;
using ScanBoardAccessor;
using ThirdGenProtocolLib;

namespace Nova.PDLayer.Plugins.ChipCommon.Helper
{
    /// <summary>
    /// Sends a chip's bad-point (dead-LED) configuration to the receiver cards: its register
    /// patterns, 8 bytes each, one after the other at the first special-register slot.
    /// </summary>
    public class GetBadPointHelper
    {
        public ProtocalLibComomon.PackageResult OnButtonSetConfig(List<byte[]> data, object extra = null)
        {
            var accessor = SendScanBoardParameters.Instance.Accessor;
            if (accessor == null || data == null)
            {
                return ProtocalLibComomon.PackageResult.ParamError;
            }
            var bytes = new List<byte>();
            data.ForEach(bytes.AddRange);
            return accessor.SendData(new PackageRequestV3 { ScanboardAddr = ChipRegisterHelper.GetScanAddr2_1(0), DataThree = bytes.ToArray() });
        }
    }
}
