using System;
using ChipCommon.Interfaces;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;

namespace ChipCommon.Instances
{
    /// <summary>
    /// The capability recalculation a plug-in names in its [ChipPlugin] UpdateCapabilityFullName:
    /// param is [capability, frame rate]; the capability runs its C# calculator for the rate.
    /// </summary>
    public class UpdateCapabilityByCharp : IUpdateCapability
    {
        public object UpdateCapability<T>(params object[] param)
        {
            var capability = param?.Length > 1 ? param[0] as Chip_CapabilityBaseV2_1 : null;
            capability?.UpdateCapability(Convert.ToSingle(param[1]));
            return capability;
        }
    }
}
