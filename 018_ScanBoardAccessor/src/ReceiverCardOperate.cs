using System.Collections.Generic;
using System.Linq;
using Common.Public.Enums;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ScanBoard;

namespace ScanBoardAccessor
{
    /// <summary>
    /// Builds the receiver card's parameter blocks from the card model, and reads them back.
    /// </summary>
    public class ReceiverCardOperate
    {
        /// <summary>
        /// Length of the 0x02000000 parameter block.
        /// </summary>
        private const int Block02Length = 512;

        /// <summary>
        /// Length of the scan-CBB register block sent to 0x02000800.
        /// </summary>
        private const int CbbBlockLength = 1024;

        /// <summary>
        /// AutoFreVerion codes of byte 130 and the frequency versions they stand for.
        /// </summary>
        private static readonly Dictionary<byte, FreVerionEnum> AutoFreVersions = new Dictionary<byte, FreVerionEnum>
        {
            [1] = FreVerionEnum.F_2K2K,
            [3] = FreVerionEnum.F_4K2K,
            [5] = FreVerionEnum.F_2K1K,
            [6] = FreVerionEnum.F_1K1K,
        };

        public static ReceiverCardOperate Instance => Singleton.NormalSingleton<ReceiverCardOperate>.Instance;

        /// <summary>
        /// The 512-byte image of the 0x02000000 block: the inverse of
        /// ReceiverCardDataReadOperate.ScanBoardParamFromBytes for the values the card holds.
        /// Bytes the model has no value for stay 0.
        /// </summary>
        public byte[] Scanboard02Data(ReceiverCard card)
        {
            var data = new byte[Block02Length];
            var info = card?.ConstData?.CabinetConstructionInfo;
            if (info == null)
            {
                return data;
            }
            // Chip codes from 255 up are escaped: 255 here, the rest little-endian at 503..504.
            int chipCode = info.ModuleDriverChipType;
            if (chipCode < 255)
            {
                data[12] = (byte)chipCode;
            }
            else
            {
                data[12] = 255;
                PutUInt16(data, 503, chipCode - 255);
            }
            data[15] = (byte)info.ModuleDecodeChipType;
            data[103] = (byte)(info.ModuleDriverTypePro & 0x0F);
            PutUInt16(data, 23, info.Width);
            PutUInt16(data, 25, info.Height);
            GetRealPhysicalGroup(out List<byte> groups, info);
            data[27] = (byte)groups.Count;
            var module = info.ModuleInfos?.FirstOrDefault();
            if (module != null)
            {
                data[13] = module.ScanType ?? 0;
                data[16] = (byte)(module.ModuleGroupInfoArr?.Length ?? 0);
                // Module columns and rows of a regular cabinet: its size over the module's.
                data[21] = (byte)(module.PixelCols > 0 ? info.Width / module.PixelCols : 0);
                data[22] = (byte)(module.PixelRows > 0 ? info.Height / module.PixelRows : 0);
                PutUInt16(data, 29, module.ModulePointInfos?.Length ?? 0);
            }
            data[33] = (byte)(card.Scanboard02Info?.IsIrRegularNew == true ? 0x01 : 0x00);
            data[130] = AutoFreVersions.FirstOrDefault(p => p.Value == card.FreqVersion).Key;
            // Gray depths and magnitudes of the selected mode's first calibration.
            var modes = card.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList;
            var mode = modes?.FirstOrDefault(m => m.ModeName == card.Modes?.ElementAtOrDefault(card.SelectChipModelIndex)) ?? modes?.FirstOrDefault();
            var coef = mode?.PreciseGrayscaleCoefsList?.FirstOrDefault();
            if (coef != null)
            {
                data[472] = (byte)((coef.GrayExtendBit + coef.CollectGrayDepth) & 0x7F);
                data[473] = (byte)(coef.CollectGrayDepth & 0x7F);
                coef.Magnitude?.Take(9).ToArray().CopyTo(data, 474);
            }
            if (module != null)
            {
                // XM driver chips use a few of these bytes their own way.
                Helper.ToArray(card, ref data);
            }
            return data;
        }

        /// <summary>
        /// Copies the 0x02000000 block's values back into the card (the reverse of
        /// Scanboard02Data). For an rcfgx file only the driver and decode chip are taken; the
        /// file's own rcfg describes the cabinet.
        /// </summary>
        /// <param name="isReadBack">True when the block was read back from a card or file; the copy is the same either way.</param>
        public void Address200DataToScanBoard(byte[] data, ref ReceiverCard card, bool isReadBack, bool isRcfgx)
        {
            if (data == null || data.Length < Block02Length || card?.ConstData?.CabinetConstructionInfo == null)
            {
                return;
            }
            var info = card.ConstData.CabinetConstructionInfo;
            var module = info.ModuleInfos?.FirstOrDefault();
            int chipCode = data[12] < 255 ? data[12] : (data[504] << 8 | data[503]) + 255;
            byte driverTypePro = (byte)(data[103] & 0x0F);
            info.ModuleDriverChipType = chipCode;
            info.ModuleDriverTypePro = driverTypePro;
            info.ModuleDecodeChipType = data[15];
            if (module != null)
            {
                module.DriverChipType = chipCode;
                module.DriverTypePro = driverTypePro;
                module.DecodeChipType = (Nova.DMLayer.Common.ModuleDecodeType)data[15];
            }
            if (isRcfgx)
            {
                return;
            }
            info.Width = data[24] << 8 | data[23];
            info.Height = data[26] << 8 | data[25];
            if (module != null)
            {
                module.ScanType = data[13];
            }
            if (card.Scanboard02Info != null)
            {
                card.Scanboard02Info.IsIrRegularNew = (data[33] & 0x01) > 0;
            }
            card.FreqVersion = AutoFreVersions.TryGetValue(data[130], out var version) ? version : FreVerionEnum.F_Invalid;
        }

        /// <summary>
        /// The receiver card's data groups that modules are connected to (each module group's
        /// DataGroupInCabinet), ascending and without repeats; empty when the cabinet has none.
        /// </summary>
        public void GetRealPhysicalGroup(out List<byte> list, CabinetConstructionInfo info)
        {
            list = (info?.ModuleInfos ?? new ModuleInfo[0])
                .Where(m => m?.ModuleGroupInfoArr != null)
                .SelectMany(m => m.ModuleGroupInfoArr)
                .Where(g => g != null)
                .Select(g => (byte)g.DataGroupInCabinet)
                .Distinct()
                .OrderBy(g => g)
                .ToList();
        }

        /// <summary>
        /// A blank 1024-byte scan-CBB register block for 0x02000800. The card model holds none of
        /// its registers; the chip plug-in fills them (IReplacecbbAddress).
        /// </summary>
        public byte[] ScanboardCbbData(ReceiverCard card, bool isSmart = false)
        {
            return new byte[CbbBlockLength];
        }

        /// <summary>
        /// Takes a scan-CBB register block back into the card (the reverse of ScanboardCbbData):
        /// the card model holds none of its registers, so the chip plug-in reads them itself.
        /// </summary>
        public void AddressCbbDataToScanBoard(byte[] data, ref ReceiverCard card)
        {
        }

        /// <summary>
        /// Writes value little-endian into data[offset] and data[offset + 1].
        /// </summary>
        private static void PutUInt16(byte[] data, int offset, int value)
        {
            data[offset] = (byte)value;
            data[offset + 1] = (byte)(value >> 8);
        }
    }
}
