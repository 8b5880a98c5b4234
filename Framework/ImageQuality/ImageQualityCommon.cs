using System;
using System.Collections.Generic;
using System.Linq;
using BRARARIO.ControllerMode.Equipment;
using Common.ImageQuality.Enum;
using Nova.SILayer.CommunicationProtocol;
using ProtocalLibComomon;
using ScanBoardAccessor;
using ThirdGenProtocolLib;

namespace ImageQuality
{
    /// <summary>
    /// The engine's way to the receiver cards: its command set.
    /// </summary>
    public class ImageQualityCommon
    {
        public static ImageQualityCommon Instance
        {
            get { return Singleton.NormalSingleton<ImageQualityCommon>.Instance; }
        }

        public ImageQualityCommand ImageQualityCommand { get; } = new ImageQualityCommand();
    }

    /// <summary>
    /// The image-quality commands of a receiver card: each builds its package and sends or reads
    /// it through SendScanBoardParameters.Instance.Accessor. Settings that a collection backs up
    /// and restores lie in the capability block at the offsets it restores them from (gamma
    /// byte 0, global brightness bytes 1/486, RGB brightness 2-4/483-485, colour adjust 304, gray
    /// depth 473, 24-bit link 472); the test frame (0x101), gray-coefficient switch (0x172) and
    /// 18-bit switch (0x19C) are where 018 writes them. The card reports a shown colour frame in
    /// bytes 371-373. Addresses no code of the tree shows are marked "ours".
    /// </summary>
    public class ImageQualityCommand
    {
        private const uint CapabilityAddr = ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr;
        public const uint SelfTestModeAddr = CapabilityAddr + 0x101;
        public const uint GrayCoefficientENAddr = CapabilityAddr + 0x172;
        public const uint XBitENAddr = CapabilityAddr + 0x19C;
        public const uint ColorAdjustEnableAddr = CapabilityAddr + 304;
        public const uint ImageLinkAddr = CapabilityAddr + 472;
        public const uint GrayDepthAddr = CapabilityAddr + 473;
        /// <summary>Ours: the colour of the frame the card shows in self-test mode.</summary>
        public const uint ColorFrameAddr = CapabilityAddr + 0x103;
        /// <summary>Ours: the fine-gray hit-screen switch (bit 0 on, bit 1 extended bits).</summary>
        public const uint HitScreenSwitchAddr = CapabilityAddr + 0x104;
        /// <summary>Ours: the 16-bit gray the card shows on R, G and B (hit screen / force).</summary>
        public const uint ScreenGrayAddr = CapabilityAddr + 0x180;
        /// <summary>Ours: the correction switch byte(s).</summary>
        public const uint CorrectionSwitchAddr = CapabilityAddr + 0x106;
        /// <summary>Ours: the brightness the brightness limiter (ABL) takes as full.</summary>
        public const uint ABLMeasureAddr = CapabilityAddr + 0x1F0;
        /// <summary>Ours: colour-adjust matrix (enable byte, nine 16-bit coefficients).</summary>
        public const uint ColorAdjustCoefficientAddr = 0x3A000200;
        /// <summary>Ours: the gamut index.</summary>
        public const uint ColorGamutIndexAddr = 0x3A000300;
        /// <summary>Ours: the dynamic booster (ABL coefficient and full scale, ABL, ITMO and EDE switches, EDE gain).</summary>
        public const uint DynamicBoosterAddr = 0x3A000400;
        /// <summary>18-bit gamma tables (low R/G/B, high R/G/B), as 018 sends them.</summary>
        public static readonly uint[] Gamma18BitAddr = { 0x2A000000, 0x2A000200, 0x2A000400, 0x2A000800, 0x2A000A00, 0x2A000C00 };
        /// <summary>Ours: the 16-bit gamma tables R/G/B.</summary>
        public static readonly uint[] Gamma16BitAddr = { 0x2A001000, 0x2A001200, 0x2A001400 };
        /// <summary>Ours: the gray magnitudes and the PWM quantise model.</summary>
        public const uint GrayMagnitudeAddr = 0x37000700;
        public const uint PwmQuantModelAddr = 0x37403700;
        private const int GammaTableLength = 0x200;

        #region reads
        public Tuple<bool, byte[]> ReadScanBoardCapabilityParamData(AbstractEquipment equipment, int length = ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamOccupancy)
        {
            return Read(CapabilityAddr, length, equipment);
        }

        public Tuple<bool, byte[]> ReadScanSoftWareSpace(AbstractEquipment equipment)
        {
            return Read(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, ThirdGenerationAddressMappingScanBoard.SoftWareSpaceOccupancy, equipment);
        }

        public Tuple<bool, byte[]> GetCorrectionSwitch(AbstractEquipment equipment)
        {
            return Read(CorrectionSwitchAddr, CorrectionSwitchLength, equipment);
        }

        public Tuple<bool, byte[]> ReadColorGamutCoefficient(AbstractEquipment equipment)
        {
            return Read(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, ThirdGenerationAddressMappingScanBoard.ColorAdjustDataOccupancy, equipment);
        }

        /// <summary>
        /// The gray the card shows on one colour (1 red, 2 green, 3 blue), 16 bits.
        /// </summary>
        public Tuple<bool, byte[]> ReadScanBoardGrayGamma(AbstractEquipment equipment, bool isExtendBit, int color)
        {
            return Read(ScreenGrayAddr + (uint)(color - 1) * 2, 2, equipment);
        }

        public Tuple<bool, byte[]> ReadScanBoardData(AbstractEquipment equipment, uint address, int length)
        {
            return Read(address, length, equipment);
        }

        /// <summary>
        /// The 22bit+ switch: on when its low nibble is 5.
        /// </summary>
        public Tuple<PackageResult, bool> GetScannerXBitEN()
        {
            return ReadSwitch(XBitENAddr, value => (value & 0x0F) == 0x05);
        }

        /// <summary>
        /// The 18bit+ switch, which the card keeps in the 22bit+ switch byte.
        /// </summary>
        public Tuple<PackageResult, bool> Read18bitSwitc()
        {
            return GetScannerXBitEN();
        }

        public Tuple<PackageResult, bool> GetGrayCoefficientEN()
        {
            return ReadSwitch(GrayCoefficientENAddr, value => value != 0);
        }

        /// <summary>
        /// The low-gray extension (0x05 on) that SetScanner24BitEN writes.
        /// </summary>
        public Tuple<PackageResult, bool> GetLowGraySplitMode()
        {
            return ReadSwitch(ThirdGenerationAddressMappingScanBoard.LowGrayCorrectEnAddr, value => value == 0x05);
        }

        public Tuple<bool, byte[]> ReadColorGamutIndex()
        {
            return Read(ColorGamutIndexAddr, 1, null);
        }

        public Tuple<PackageResult, int> GetChipGrayDepth()
        {
            var read = Read(GrayDepthAddr, 1, null);
            return new Tuple<PackageResult, int>(read.Item1 ? PackageResult.Success : PackageResult.Failed, read.Item1 ? read.Item2[0] : 0);
        }

        public Tuple<bool, byte[], byte[], byte[]> Read16BitGammaTable(AbstractEquipment equipment)
        {
            var tables = ReadTables(Gamma16BitAddr, equipment);
            return tables == null
                ? new Tuple<bool, byte[], byte[], byte[]>(false, null, null, null)
                : new Tuple<bool, byte[], byte[], byte[]>(true, tables[0], tables[1], tables[2]);
        }

        public Tuple<bool, byte[], byte[], byte[], byte[], byte[], byte[]> Read18BitGammaTable(AbstractEquipment equipment)
        {
            var tables = ReadTables(Gamma18BitAddr, equipment);
            return tables == null
                ? new Tuple<bool, byte[], byte[], byte[], byte[], byte[], byte[]>(false, null, null, null, null, null, null)
                : new Tuple<bool, byte[], byte[], byte[], byte[], byte[], byte[]>(true, tables[0], tables[1], tables[2], tables[3], tables[4], tables[5]);
        }
        #endregion

        #region screen
        public PackageResult SetSelfTestMode(byte mode, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { mode }, SelfTestModeAddr, listEquip, isBroad);
        }

        public PackageResult SetSpecifyColorFrame(LEDColorType color, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)color }, ColorFrameAddr, listEquip, isBroad);
        }

        /// <summary>
        /// Shows one colour (white: all three, none: black) at a gray level, extended bits.
        /// </summary>
        public PackageResult ForceToScreen(LEDColorType color, int gray, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            Func<int, int> level = c => color == LEDColorType.White || (int)color == c ? gray : 0;
            return ForceToScreen(Tuple.Create(level(1), level(2), level(3)), listEquip, isBroad);
        }

        /// <summary>
        /// Shows a mixed colour: the R, G and B gray levels.
        /// </summary>
        public PackageResult ForceToScreen(Tuple<int, int, int> grays, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            var data = new byte[6];
            var levels = new[] { grays.Item1, grays.Item2, grays.Item3 };
            for (int i = 0; i < 3; i++)
            {
                data[i * 2] = (byte)levels[i];
                data[i * 2 + 1] = (byte)(levels[i] >> 8);
            }
            return Send(data, ScreenGrayAddr, listEquip, isBroad);
        }

        public PackageResult GrayCollectionHitScreen(LEDColorType color, int gray, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return ForceToScreen(color, gray, listEquip, isBroad);
        }

        public PackageResult ColorTemptureCollectionHitScreen(uint gray, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return ForceToScreen(LEDColorType.White, (int)gray, listEquip, isBroad);
        }

        public PackageResult SetFineGrayHitScreenSwitch(bool isOpen, bool isExtendBit, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)((isOpen ? 1 : 0) | (isExtendBit ? 2 : 0)) }, HitScreenSwitchAddr, listEquip, isBroad);
        }

        public PackageResult SetFineGrayHitScreenSwitch(bool isOpen, bool isExtendBit, bool isBroad)
        {
            return SetFineGrayHitScreenSwitch(isOpen, isExtendBit, null, isBroad);
        }
        #endregion

        #region brightness and switches
        public PackageResult SetGlobalBrightness(uint brightness, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return SendBrightness(brightness, 1, 486, listEquip, isBroad);
        }

        public PackageResult SetRGBBrightness(Tuple<uint, uint, uint> brightness, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return SendBrightness(brightness.Item1, 2, 483, listEquip, isBroad)
                | SendBrightness(brightness.Item2, 3, 484, listEquip, isBroad)
                | SendBrightness(brightness.Item3, 4, 485, listEquip, isBroad);
        }

        public PackageResult SetColorAdjustEnable(byte enable, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { enable }, ColorAdjustEnableAddr, listEquip, isBroad);
        }

        public PackageResult SetCorrectionSwitch(byte[] data, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(data, CorrectionSwitchAddr, listEquip, isBroad);
        }

        /// <summary>
        /// Correction off (0x00) or on (0x01).
        /// </summary>
        public PackageResult SetCorrectionSwitch(bool isOpen, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return SetCorrectionSwitch(new[] { (byte)(isOpen ? 1 : 0) }, listEquip, isBroad);
        }

        public PackageResult SetGrayCoefficientEN(byte enable, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { enable }, GrayCoefficientENAddr, listEquip, isBroad);
        }

        public PackageResult SetScannerXBitEN(bool isOpen, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)(isOpen ? 0x05 : 0x00) }, XBitENAddr, listEquip, isBroad);
        }

        /// <summary>
        /// The card's output bits (low 7 bits) and the high-bit link switch (bit 7); low-gray
        /// extension at its own address (0x05 on).
        /// </summary>
        public PackageResult SetScanner24BitEN(bool isOpen, bool isImage24bit, bool isLowGrayExtend, byte outputBit = 0, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)((outputBit & 0x7F) | (isOpen && isImage24bit ? 0x80 : 0)) }, ImageLinkAddr, listEquip, isBroad)
                | Send(new[] { (byte)(isLowGrayExtend ? 0x05 : 0x00) }, ThirdGenerationAddressMappingScanBoard.LowGrayCorrectEnAddr, listEquip, isBroad);
        }

        /// <summary>
        /// The start-address alignment word of the 24-bit link: bytes 32-35 of the card's block at
        /// 0x02000800.
        /// </summary>
        public PackageResult SetScanner24BitCBBAlign(byte[] data, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(data, CapabilityAddr + 0x820, listEquip, isBroad);
        }

        /// <summary>
        /// The software space as a bin the card replays (one write at its address).
        /// </summary>
        public byte[] GetBinFileBytes(byte[] softWareSpace)
        {
            return new ScanBoardAccessor.Opration.BinOperate().GetBinPage(new List<PackageRequestV3> { new PackageRequestV3 { ScanboardAddr = ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, DataThree = softWareSpace } });
        }

        /// <summary>
        /// The 22bit+ switch byte as a whole: low nibble 5 on / 4 off, bit width in the high nibble.
        /// </summary>
        public PackageResult SetScannerXBitEN(byte mode, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { mode }, XBitENAddr, listEquip, isBroad);
        }

        /// <summary>
        /// The 18bit+ switch (0x05 on), at the place the card reports it (capability byte 412).
        /// </summary>
        public PackageResult Set18bitSwitc(byte[] data, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(data, XBitENAddr, listEquip, isBroad);
        }

        public PackageResult SetABLCoef(int coefficient, int fullScale, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)coefficient, (byte)fullScale }, DynamicBoosterAddr, listEquip, isBroad);
        }

        public PackageResult SetABLSwitch(bool isOpen, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)(isOpen ? 1 : 0) }, DynamicBoosterAddr + 2, listEquip, isBroad);
        }

        public PackageResult SetItmoSwitch(bool isOpen, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)(isOpen ? 1 : 0) }, DynamicBoosterAddr + 3, listEquip, isBroad);
        }

        public PackageResult SetEdeSwitch(bool isOpen, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)(isOpen ? 1 : 0) }, DynamicBoosterAddr + 4, listEquip, isBroad);
        }

        public PackageResult SetEdeGain(int gain, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)gain }, DynamicBoosterAddr + 5, listEquip, isBroad);
        }

        public PackageResult SetGrayDepth(byte grayDepth, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { grayDepth }, GrayDepthAddr, listEquip, isBroad);
        }

        public PackageResult SetABLMeasure(int brightness, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(BitConverter.GetBytes(brightness), ABLMeasureAddr, listEquip, isBroad);
        }

        /// <summary>
        /// Writes at the start of the soft space, or at the address given in hex ("060003d2").
        /// </summary>
        public PackageResult SendDataToScanSoftWareSpace(byte[] data, List<AbstractEquipment> listEquip = null, bool isBroad = false, string addrHex = null)
        {
            return Send(data, addrHex == null ? ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr : Convert.ToUInt32(addrHex, 16), listEquip, isBroad);
        }
        #endregion

        #region tables and coefficients
        public PackageResult Set16BitGammaTable(Tuple<byte[], byte[], byte[]> gammaTable, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return SendTables(new[] { gammaTable.Item1, gammaTable.Item2, gammaTable.Item3 }, Gamma16BitAddr, listEquip, isBroad);
        }

        /// <summary>
        /// One colour's 16-bit table (R, G or B), or all three for any other colour.
        /// </summary>
        public PackageResult Set16BitGammaTable(Tuple<byte[], byte[], byte[]> gammaTable, LEDColorType color, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            var tables = new[] { gammaTable.Item1, gammaTable.Item2, gammaTable.Item3 };
            if (color >= LEDColorType.Red && color <= LEDColorType.Blue)
            {
                tables = tables.Select((table, i) => i + 1 == (int)color ? table : null).ToArray();
            }
            return SendTables(tables, Gamma16BitAddr, listEquip, isBroad);
        }

        public PackageResult Set18BitGammaTable(Tuple<byte[], byte[], byte[], byte[], byte[], byte[]> gammaTable, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return SendTables(new[] { gammaTable.Item1, gammaTable.Item2, gammaTable.Item3, gammaTable.Item4, gammaTable.Item5, gammaTable.Item6 }, Gamma18BitAddr, listEquip, isBroad);
        }

        public PackageResult UpLoadColorGamutCoefficient(byte[] data, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(data, ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, listEquip, isBroad);
        }

        /// <summary>
        /// The colour-adjust matrix with its enable byte; the enable is also the card's colour-adjust
        /// switch (SetColorAdjustEnable), the one the collections turn off and restore.
        /// </summary>
        public PackageResult UpLoadColorAdjustCoefficient(bool isEnable, short[] coefficients, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            var data = new byte[1 + coefficients.Length * 2];
            data[0] = (byte)(isEnable ? 1 : 0);
            for (int i = 0; i < coefficients.Length; i++)
            {
                data[1 + i * 2] = (byte)coefficients[i];
                data[2 + i * 2] = (byte)(coefficients[i] >> 8);
            }
            return Send(data, ColorAdjustCoefficientAddr, listEquip, isBroad) | SetColorAdjustEnable(data[0], listEquip, isBroad);
        }

        public PackageResult SendColorGamutIndex(int index, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return Send(new[] { (byte)index }, ColorGamutIndexAddr, listEquip, isBroad);
        }

        /// <summary>
        /// R, G and B coefficient tables at the first frequency's addresses, or from addr on (the
        /// scan-CBB place) when addr is not 0.
        /// </summary>
        public PackageResult UpLoadGrayCoefficient(Tuple<byte[], byte[], byte[]> coefficients, ImageLink link, List<AbstractEquipment> listEquip = null, bool isBroad = false, uint addr = 0)
        {
            uint first = addr != 0 ? addr : ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr;
            uint step = ThirdGenerationAddressMappingScanBoard.GGrayScaleCoefAddr - ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr;
            return SendTables(new[] { coefficients.Item1, coefficients.Item2, coefficients.Item3 }, new[] { first, first + step, first + 2 * step }, listEquip, isBroad);
        }

        public PackageResult UpLoadGrayMagnitude(byte[] magnitudes, ImageLink link, List<AbstractEquipment> listEquip = null, bool isBroad = false, uint addr = 0)
        {
            return Send(magnitudes, addr != 0 ? addr : GrayMagnitudeAddr, listEquip, isBroad);
        }

        public PackageResult UpLoadGrayMagnitudeCBB(byte[] magnitudes, ImageLink link, List<AbstractEquipment> listEquip = null, bool isBroad = false, uint addr = 0)
        {
            return UpLoadGrayMagnitude(magnitudes, link, listEquip, isBroad, addr);
        }

        /// <summary>
        /// The scan-CBB magnitudes of the window's Send, given the card's block at 0x02000800 as
        /// read before the send (its alignment word, bytes 32-35, is what SetScanner24BitCBBAlign
        /// sets); the tree shows no other use of the block, so the magnitudes go where
        /// UpLoadGrayMagnitudeCBB puts them.
        /// </summary>
        public PackageResult UpLoadGrayMagnitudeCBBAlign(byte[] scannerAlign, byte[] magnitudes, ImageLink link, List<AbstractEquipment> listEquip = null, bool isBroad = false, uint addr = 0)
        {
            return UpLoadGrayMagnitudeCBB(magnitudes, link, listEquip, isBroad, addr);
        }

        /// <summary>
        /// The skip-gray setting of a mode (switch, R and G levels, B level) at its address.
        /// </summary>
        public PackageResult UploadSkipGray(byte[] skipGray, uint addr)
        {
            return Send(skipGray, addr, null, false);
        }

        public PackageResult UpLoadGray24BitPwmLut(Tuple<byte[], byte[], byte[]> pwmLut, byte[] quantilizeModel, List<AbstractEquipment> listEquip = null, bool isBroad = false, uint addr = 0)
        {
            var lutAddr = new[] { ThirdGenerationAddressMappingScanBoard.EvenPWMLUTAddr, ThirdGenerationAddressMappingScanBoard.OddPWMLUTAddr, ThirdGenerationAddressMappingScanBoard.PWMLUTAddr };
            return SendTables(new[] { pwmLut.Item1, pwmLut.Item2, pwmLut.Item3 }, lutAddr, listEquip, isBroad)
                | Send(quantilizeModel, PwmQuantModelAddr, listEquip, isBroad);
        }
        #endregion

        private static int CorrectionSwitchLength
        {
            get { return SendScanBoardParameters.Instance.Param is ProtocolLibV4Command ? 2 : 1; }
        }

        /// <summary>
        /// A 12-bit brightness stored as value &lt;&lt; 4: high byte at one offset, low at another.
        /// </summary>
        private PackageResult SendBrightness(uint brightness, int highOffset, int lowOffset, List<AbstractEquipment> listEquip, bool isBroad)
        {
            uint value = brightness << 4;
            return Send(new[] { (byte)(value >> 8) }, CapabilityAddr + (uint)highOffset, listEquip, isBroad)
                | Send(new[] { (byte)value }, CapabilityAddr + (uint)lowOffset, listEquip, isBroad);
        }

        private PackageResult SendTables(byte[][] tables, uint[] addresses, List<AbstractEquipment> listEquip, bool isBroad)
        {
            var result = PackageResult.Success;
            for (int i = 0; i < tables.Length; i++)
            {
                if (tables[i] != null && tables[i].Length > 0)
                {
                    result |= Send(tables[i], addresses[i], listEquip, isBroad);
                }
            }
            return result;
        }

        private PackageResult Send(byte[] data, uint address, List<AbstractEquipment> listEquip, bool isBroad)
        {
            if (data == null)
            {
                return PackageResult.ParamError;
            }
            var package = new PackageRequestV3 { DataThree = data, ScanboardAddr = address };
            return SendScanBoardParameters.Instance.Accessor.SendData(package, listEquip == null, listEquip, isBroad, 2000);
        }

        /// <summary>
        /// The gamma tables at the addresses given; null when one does not read.
        /// </summary>
        private byte[][] ReadTables(uint[] addresses, AbstractEquipment equipment)
        {
            var tables = new byte[addresses.Length][];
            for (int i = 0; i < addresses.Length; i++)
            {
                var read = Read(addresses[i], GammaTableLength, equipment);
                if (!read.Item1)
                {
                    return null;
                }
                tables[i] = read.Item2;
            }
            return tables;
        }

        private Tuple<PackageResult, bool> ReadSwitch(uint address, Func<byte, bool> isOn)
        {
            var read = Read(address, 1, null);
            return new Tuple<PackageResult, bool>(read.Item1 ? PackageResult.Success : PackageResult.Failed, read.Item1 && isOn(read.Item2[0]));
        }

        private Tuple<bool, byte[]> Read(uint address, int length, AbstractEquipment equipment)
        {
            var package = new PackageRequestV3 { ScanboardAddr = address, Length = length };
            var result = SendScanBoardParameters.Instance.Accessor.ReadData(package, equipment == null, equipment, 2000);
            bool ok = result != null && result.State == PackageResult.Success && result.Data != null && result.Data.Length == length;
            return new Tuple<bool, byte[]>(ok, ok ? result.Data : null);
        }
    }
}
