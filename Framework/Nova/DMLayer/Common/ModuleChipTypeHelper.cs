using System.Linq;
using System.Reflection;

namespace Nova.DMLayer.Common
{
    public static class ModuleChipTypeHelper
    {
        /// <summary>
        /// The chip's name without its "Chip_" prefix, or its code when the chip has no name.
        /// </summary>
        /// <summary>
        /// The chip type of a chip code.
        /// </summary>
        public static ModuleChipType Parse(int chipCode)
        {
            return (ModuleChipType)chipCode;
        }

        public static string GetChipName(ModuleChipType chipType)
        {
            var named = typeof(ModuleChipType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(field => field.FieldType == typeof(ModuleChipType) && Equals(field.GetValue(null), chipType));
            return named == null ? chipType.ChipCode.ToString() : named.Name.Replace("Chip_", string.Empty);
        }
    }
}
