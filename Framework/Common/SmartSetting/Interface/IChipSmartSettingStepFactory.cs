/*
 * A single-method contract whose implementers return a list of whatever element type the caller
 * names.
 */
using System.Collections.Generic;

namespace Common.SmartSetting.Interface
{
    public interface IChipSmartSettingStepFactory
    {
        List<T> GetPackagesEnterDistributePoint<T>();
    }
}
