using System.Collections.Generic;

namespace ChipCommon.Factory
{
    /// <summary>
    /// The driver chips whose plug-ins are loaded, by chip code and series variant; the chip host
    /// registers each plug-in it loads.
    /// </summary>
    public static class ChipFactoryHelper
    {
        private static readonly HashSet<(int, byte)> _chips = new HashSet<(int, byte)>();

        public static void RegisterChip(int chipCode, byte typePro)
        {
            lock (_chips)
            {
                _chips.Add((chipCode, typePro));
            }
        }

        public static bool IsChipExists(int chipCode, byte typePro)
        {
            lock (_chips)
            {
                return _chips.Contains((chipCode, typePro));
            }
        }
    }
}
