using System;
using System.Collections.Generic;

namespace PDLayer.LibManage.Models
{
    /// <summary>
    /// What a cabinet package (.ncf/.ncp) holds, as its manifest says.
    /// </summary>
    public class CabinetLibFile
    {
        public string PackageFullName { get; set; }

        public string PackageName { get; set; }

        /// <summary>
        /// The manifest's format version.
        /// </summary>
        public string Note { get; set; }

        public string Version { get; set; }

        public string PublishingTime { get; set; }

        public string Issue { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// The NcfPackageUtils.PackageType of the package.
        /// </summary>
        public int PublishingType { get; set; }

        /// <summary>
        /// How many cabinet files (.rcfgx2) the package holds.
        /// </summary>
        public int FileNum { get; set; }
    }

    /// <summary>
    /// A rule for naming exported NCP files; the default rule (Id "1") cannot be edited.
    /// </summary>
    public class NcpNameRule
    {
        public string Id { get; set; }

        public bool Editable { get; set; } = true;
    }

    /// <summary>
    /// A naming rule with its parts in order; kept as JSON in NCPNameRule/&lt;Id&gt;.ncpr.
    /// </summary>
    public class NcpNameRuleDetail : NcpNameRule
    {
        public string RuleName { get; set; }

        public List<NcpNameRuleItem> Rules { get; set; } = new List<NcpNameRuleItem>();

        public DateTime AddDate { get; set; }
    }

    /// <summary>
    /// One part of a file name: its place and what it shows.
    /// </summary>
    public class NcpNameRuleItem
    {
        public int Number { get; set; }

        public NcpNameRuleItemType ItemType { get; set; }
    }

    /// <summary>
    /// What a part of an NCP file name shows. Rule files keep the number, so the order stays.
    /// </summary>
    public enum NcpNameRuleItemType
    {
        Manufacturer,
        CabinetName,
        CabinetSize,
        ResolutionRatio,
        ClientOrderNo,
        RevisionNo,
        DriverIC,
        ScanCount,
        ViewRefreshRate,
        GrayScale,
        MaxFrameRate,
        PeakBrightness,
        ExportNcpDate,
        ExportNcpAuthor,
        ExportSoftwareVer,
    }
}
