/*
 * Turns a receiver card's read parameters into cabinet models in two steps.
 * LCTRegularCabinetToIrRegular builds a regular cabinet of equal modules from the card's size,
 * module grid and chip fields. LCTIrRegularCabinetToCabinet then turns that cabinet into a
 * CabinetConstructionInfo with one ModuleInfo per module, in the same order. The second step reads
 * the static ChipChannelCount, which every caller shares; it must be set for the current card
 * before the call, or each module's driver point count comes out as 0. RecviverCardReadParam
 * carries the card's raw parameter areas and scalar settings into the first step.
 */
using System;
using System.Linq;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.LCT.GigabitSystem.Common;

namespace Nova.DMLayer.Object.Cabinet
{
    /// <summary>
    /// Conversions between what is read from a receiver card and the cabinet model.
    /// </summary>
    public static class CabinetConvertHelper
    {
        /// <summary>
        /// The driver chip's channel count of the card being converted.
        /// </summary>
        public static ushort ChipChannelCount { get; set; }

        /// <summary>
        /// The card's regular cabinet: ModuelCols x ModuelRows modules of equal size, row by row;
        /// the modules of a row share that row's GroupNumInModule data groups (at least one).
        /// Null when the card has no modules.
        /// </summary>
        public static IrRegularCabinetProperty LCTRegularCabinetToIrRegular(RecviverCardReadParam p)
        {
            // Zero columns or rows would make the divisions below throw, so such a card yields
            // null rather than an empty cabinet.
            if (p == null || p.ModuelCols == 0 || p.ModuelRows == 0)
            {
                return null;
            }
            // Integer division. A 256-pixel-wide cabinet with 4 columns gives modules 64 wide, and
            // a width that is not a multiple of the column count is truncated.
            int width = p.CabinetWidth / p.ModuelCols;
            int height = p.CabinetHeight / p.ModuelRows;
            // A card that reports 0 groups still gives each row one data group, so a row r then
            // gets group r alone.
            int groups = Math.Max(1, (int)p.GroupNumInModule);
            // The cabinet keeps the card's full size, not the sum of the truncated module sizes.
            var cabinet = new IrRegularCabinetProperty { Width = p.CabinetWidth, Height = p.CabinetHeight };
            // Modules are added row by row, left to right, and LCTIrRegularCabinetToCabinet keeps
            // this order in ModuleInfos.
            for (int row = 0; row < p.ModuelRows; row++)
            {
                for (int col = 0; col < p.ModuelCols; col++)
                {
                    // Every module of a row gets the same consecutive groups. With 2 groups, row 0
                    // gets groups 0 and 1 and row 1 gets groups 2 and 3.
                    var module = new LEDModuleProperty
                    {
                        Width = width, Height = height, ScanCount = p.ScanCount,
                        DriverChipType = p.DriverChipID, DriverTypePro = p.DriverTypePro,
                        DecType = (DecodeType)p.DecodeType, DecodeTypePro = p.DecodeTypePro,
                        DataGroups = Enumerable.Range(row * groups, groups).ToList(),
                    };
                    // Only ModuleProperty is set on the wrapper.
                    cabinet.ModuleListInCabinet.Add(new ModuleInCabinet { ModuleProperty = module });
                }
            }
            return cabinet;
        }

        /// <summary>
        /// Sets the cabinet's size and one ModuleInfo per module, in the cabinet's order; false
        /// when the cabinet has no modules.
        /// </summary>
        public static bool LCTIrRegularCabinetToCabinet(IrRegularCabinetProperty ir, ref CabinetConstructionInfo info)
        {
            // Any null entry or null ModuleProperty rejects the whole cabinet, and info is then
            // left as the caller passed it.
            if (ir?.ModuleListInCabinet == null || ir.ModuleListInCabinet.Count == 0 || ir.ModuleListInCabinet.Any(m => m?.ModuleProperty == null))
            {
                return false;
            }
            // A caller's existing info keeps every property except Width, Height and ModuleInfos,
            // which are overwritten below.
            info = info ?? new CabinetConstructionInfo();
            info.Width = ir.Width;
            info.Height = ir.Height;
            // For example, a 16-channel chip at scan count 32 gives OneChipDriverPointNum 512.
            // Each module's data groups become one ModuleGroupInfo each, in the same order.
            info.ModuleInfos = ir.ModuleListInCabinet.Select(m => m.ModuleProperty).Select(m => new ModuleInfo
            {
                PixelCols = m.Width, PixelRows = m.Height, ScanType = (byte)m.ScanCount,
                // One chip drives each of its channels once per scan line.
                OneChipDriverPointNum = ChipChannelCount * m.ScanCount,
                DriverChipType = m.DriverChipType, DriverTypePro = m.DriverTypePro,
                DecodeChipType = (ModuleDecodeType)(int)m.DecType,
                ModuleGroupInfoArr = m.DataGroups.Select(g => new ModuleGroupInfo { DataGroupInCabinet = g }).ToArray(),
            }).ToArray();
            return true;
        }

        // Irregular cabinets only: their run-line and point-table layouts are not known here, so
        // the modules keep the regular layout.
        public static void OperatePumpLinesInfo(Nova.LCT.GigabitSystem.Common.IrRegularCabinetProperty ir, Nova.DMLayer.Object.CabinetConstruction.CabinetConstructionInfo info)
        {
        }

        public static void UpdateMoudlePointTableFromScanRunLine(RecviverCardReadParam p, Nova.DMLayer.Object.CabinetConstruction.CabinetConstructionInfo info)
        {
        }

        public static void UpdateMoudlePointTable(RecviverCardReadParam p, Nova.DMLayer.Object.CabinetConstruction.CabinetConstructionInfo info)
        {
        }

        /// <summary>
        /// The parameter areas read back from a receiver card.
        /// </summary>
        public class RecviverCardReadParam
        {
            public byte[] Address0E00Data { get; set; }

            public byte[] Address200Offset400Data { get; set; }

            public byte[] Address3720ffset1280Data { get; set; }

            public byte AutoFreVerion { get; set; }

            public byte[] BPreciseGrayCoefData { get; set; }

            public byte[] BPreciseGrayCoefExtendData { get; set; }

            /// <summary>
            /// Pixel height of the whole cabinet; it is split evenly over ModuelRows.
            /// </summary>
            public ushort CabinetHeight { get; set; }

            public byte[] CabinetInfomation { get; set; }

            /// <summary>
            /// Pixel width of the whole cabinet; it is split evenly over ModuelCols.
            /// </summary>
            public ushort CabinetWidth { get; set; }

            public byte[] ChipAutoAdjustRefreshData { get; set; }

            public byte[] ChipAutoAdjustRefreshGrayExtendData { get; set; }

            /// <summary>
            /// LCTIrRegularCabinetToCabinet takes the channel count from the static
            /// ChipChannelCount, not from this property.
            /// </summary>
            public ushort ChipChannelCount { get; set; }

            public byte[] ChipRegGoupsData { get; set; }

            public byte[] CoeffcientOfCompress { get; set; }

            public byte[] ColorGamutData { get; set; }

            public ushort DExtendMode { get; set; }

            /// <summary>
            /// Cast directly to DecodeType, so its numeric values must match that enum.
            /// </summary>
            public byte DecodeType { get; set; }

            public byte DecodeTypePro { get; set; }

            public byte[] DivisionLutRAMNewData { get; set; }

            public int DoorCount { get; set; }

            public ushort DriverChipID { get; set; }

            public byte DriverTypePro { get; set; }

            public byte[] EvenPWMLUT { get; set; }

            public byte[] GPreciseGrayCoefData { get; set; }

            public byte[] GPreciseGrayCoefExtendData { get; set; }

            /// <summary>
            /// Data groups per module row; 0 is treated as 1.
            /// </summary>
            public ushort GroupNumInModule { get; set; }

            public byte[] GroupSwapInfoData { get; set; }

            public byte[] IrCabinetData { get; set; }

            public bool IsIrregular { get; set; }

            public bool IsLargePayLoad { get; set; }

            public bool IsNeedReadScanBoardLineTable { get; set; }

            public ushort LogicalTotalDataGroupNum { get; set; }

            public byte[] Magnitude { get; set; }

            /// <summary>
            /// Module columns of the regular grid; 0 gives no cabinet.
            /// </summary>
            public byte ModuelCols { get; set; }

            /// <summary>
            /// Module rows of the regular grid; 0 gives no cabinet.
            /// </summary>
            public byte ModuelRows { get; set; }

            public Nova.DMLayer.Common.ModuleCascadeDiretion ModuleCasDiretion { get; set; }

            public byte[] ModulePointTable { get; set; }

            public byte[] ModuleScanSequence { get; set; }

            public byte[] OddPWMLUT { get; set; }

            public byte[] PAMLUT { get; set; }

            public byte[] PAMLUT_B { get; set; }

            public byte[] PAMLUT_G { get; set; }

            public byte[] PAMLUT_R { get; set; }

            public byte[] PWMLUT { get; set; }

            public ushort PhysicalDataGroupNum { get; set; }

            public ushort PointNumPerDrive { get; set; }

            public byte[] ProgramVerData { get; set; }

            public byte[] RPreciseGrayCoefData { get; set; }

            public byte[] RPreciseGrayCoefExtendData { get; set; }

            public byte[] ScanBDPointTable { get; set; }

            /// <summary>
            /// Copied to every module and used as the multiplier of the chip channel count.
            /// </summary>
            public ushort ScanCount { get; set; }

            public byte[] SoftWareSpaceData { get; set; }

            public byte[] TempCalibrationNewData { get; set; }

            public ushort TotalPointInTable { get; set; }

            /// <summary>
            /// The 0x02000000 area.
            /// </summary>
            public byte[] Address200Data { get; set; }
        }
    }
}
