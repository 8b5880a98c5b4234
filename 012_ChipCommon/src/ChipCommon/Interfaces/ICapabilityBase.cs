using System.Collections.Generic;
using ChipCommon.Model;

namespace ChipCommon.Interfaces
{
    /// <summary>
    /// The parameter set of one frame rate of a chip.
    /// </summary>
    public interface ICapabilityBase
    {
        void Init(object chip, List<Register> regs, AddFrequencyModel frequencyModel, bool isFirst = true);
    }
}
