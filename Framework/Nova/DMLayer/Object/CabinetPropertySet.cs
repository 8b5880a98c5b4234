using System;

namespace Nova.DMLayer.Object
{
    /// <summary>
    /// Physical properties of a cabinet.
    /// </summary>
    [Serializable]
    public class CabinetPropertySet
    {
        public FourthCorrectParameter FourthCorrectParameter { get; set; } = new FourthCorrectParameter();

        public FunctionFlagPropertySet FunctionFlagPropertySet { get; set; } = new FunctionFlagPropertySet();

        public float? PointSpacing { get; set; }

        public double RatedPower { get; set; }

        public float Weight { get; set; }

        /// <summary>
        /// The state of a cabinet library file (old format).
        /// </summary>
        public enum CabinetFileStatus
        {
            Normal = 0,
        }

        public double? WidthPhysicalSize { get; set; }

        public double? HeightPhysicalSize { get; set; }
    }

    /// <summary>
    /// What a cabinet file says of itself: name, state, report and who made it.
    /// </summary>
    [Serializable]
    public class FilePropertySet
    {
        public string Description { get; set; }

        public string Name { get; set; }

        public Nova.SampleFrameWork.Utilities.NcfPackageUtils.CabinetFileStatusNew NewState { get; set; }

        /// <summary>
        /// The file name of the cabinet's test report image in the library folder.
        /// </summary>
        public string CabinetReportName { get; set; }

        public string ClientOrderNo { get; set; }

        public string Manufacturer { get; set; }

        public int AmendmentNum { get; set; }
    }

    /// <summary>
    /// Driver-chip series and the M3 series' variants.
    /// </summary>
    public enum EnumChipSeries : byte
    {
        M3 = 3,
    }

    public enum EnumProM3 : byte
    {
        M3UPro = 1,
    }
}
