/*
 * Adjusts a receiver card's default register groups by driver type. When the card's first module
 * has driver type 1, red, green and blue of group 7 each get the same SetBitsValue(…, 7, 7, 1)
 * update.
 */
namespace Chip_DP3365SCBB_Pro
{
using System;

using Nova.DMLayer.Object.RegValue;
using Nova.PDLayer.Plugins.ChipCommon;

internal static class ChipModifyDefaultHelper
{
    /// <summary>
    /// 修改默认设置
    /// </summary>
    public static void ModifyRegisterDefault(
        Nova.DMLayer.Object.ScanBoard.ReceiverCard card,
        RegValueGroup[] regGroups)
    {
        // Returns without change on null input or when fewer than 41 groups are given.
        if (card == null || regGroups == null || regGroups.Length < 41)
        {
            return;
        }
        var curDriverType = card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverTypePro;
        if (curDriverType == 1)
        {
            regGroups[7].Red = UIntOperation.SetBitsValue(regGroups[7].Red, 7, 7, 1);
            regGroups[7].Green = UIntOperation.SetBitsValue(regGroups[7].Green, 7, 7, 1);
            regGroups[7].Blue = UIntOperation.SetBitsValue(regGroups[7].Blue, 7, 7, 1);
        }
    }
}
}
