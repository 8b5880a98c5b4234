using Nova.DMLayer.Common;

namespace Common.SmartSetting.CommonData
{
    /// <summary>
    /// What a step of the smart-setting wizard hands the chip: the scan type it set.
    /// </summary>
    public class AutoSetStepParam
    {
        public ModuleScanType ScanType { get; set; }
    }
}
