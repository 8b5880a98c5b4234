using System;
using System.Collections.Generic;
using System.Linq;

namespace Nova.DMLayer.Object.CabinetConstruction
{
    /// <summary>
    /// How a cabinet is built: its size, its modules and their driver chip, and its file
    /// properties.
    /// </summary>
    [Serializable]
    public class CabinetConstructionInfo
    {
        public int ModuleDecodeChipType { get; set; }

        public float VsFreMax { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public ModuleInfo[] ModuleInfos { get; set; }

        public int ModuleScanType { get; set; }

        /// <summary>
        /// The driver chip's code and series variant.
        /// </summary>
        public int ModuleDriverChipType { get; set; }

        public byte ModuleDriverTypePro { get; set; }

        public CabinetPropertySet PropertySet { get; set; } = new CabinetPropertySet();

        public FilePropertySet FilePropertySet { get; set; } = new FilePropertySet();

        /// <summary>
        /// The most points a data group of the cabinet drives on one scan line: each module's
        /// points (its point table, else its pixels) over its scans, shared by its data groups,
        /// summed per data group; 0 when no module names its data groups.
        /// </summary>
        public int GetMaxSumOfScanPointInGroup()
        {
            var sums = new Dictionary<int, int>();
            foreach (var module in ModuleInfos ?? new ModuleInfo[0])
            {
                if (!(module.ScanType > 0) || !(module.ModuleGroupInfoArr?.Length > 0))
                {
                    continue;
                }
                var points = (module.ModulePointInfos?.Length ?? module.PixelCols * module.PixelRows) / module.ScanType.Value / module.ModuleGroupInfoArr.Length;
                foreach (var group in module.ModuleGroupInfoArr)
                {
                    sums[group.DataGroupInCabinet] = sums.GetValueOrDefault(group.DataGroupInCabinet) + points;
                }
            }
            return sums.Count == 0 ? 0 : sums.Values.Max();
        }
    }

    /// <summary>
    /// One module of a cabinet. SerialRGBCode gives, for serial-RGB chips, the colour carried
    /// by each of the four serial positions (2 bits each).
    /// </summary>
    [Serializable]
    public class ModuleInfo
    {
        public Nova.DMLayer.Common.ModuleDataDirectionType DataDirectionType { get; set; }

        public Nova.DMLayer.Common.ModuleDecodeType DecodeChipType { get; set; }

        public string DriverChipVersion { get; set; }

        public int IndexVirtualColor { get; set; }

        public bool IsVirtualMode { get; set; }

        public ModuleGroupInfo[] ModuleGroupInfoArr { get; set; }

        public string Name { get; set; }

        public int OneChipDriverPointNum { get; set; }

        public int PixelCols { get; set; }

        public int PixelRows { get; set; }

        public uint[] ScanABCDCode { get; set; }

        public Nova.DMLayer.Common.ModuleScreenDriverType ScreenDriverType { get; set; }

        public int SerialColorNum { get; set; }

        public int SerialDotsNumPerColor { get; set; }

        public int VirtualMode { get; set; }

        public byte[] VirtualModeRGB { get; set; }

        public byte[] SerialRGBCode { get; set; }

        public int DriverChipType { get; set; }

        public byte DriverTypePro { get; set; }

        /// <summary>
        /// How many rows are scanned in turn.
        /// </summary>
        public byte? ScanType { get; set; }

        /// <summary>
        /// The points of the module as text, as cabinet files keep them.
        /// </summary>
        public string ModulePointInfoStr { get; set; }

        public ModulePointInfo[] ModulePointInfos { get; set; }

        /// <summary>
        /// Reads ModulePointInfos from ModulePointInfoStr ("scan,position,x,y;..."), when it has any.
        /// </summary>
        public void FromModulePointInfoStr()
        {
            if (string.IsNullOrEmpty(ModulePointInfoStr))
            {
                return;
            }
            var points = ModulePointInfoStr.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            ModulePointInfos = Array.ConvertAll(points, point =>
            {
                var values = Array.ConvertAll(point.Split(','), int.Parse);
                return new ModulePointInfo { ScanIndex = values[0], PositionIndex = values[1], X = values[2], Y = values[3] };
            });
        }
    }

    [Serializable]
    public class ModulePointInfo
    {
        public int ScanIndex { get; set; }

        public int PositionIndex { get; set; }

        public int X { get; set; }

        public int Y { get; set; }
    }
}
