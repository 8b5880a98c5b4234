using System;

namespace Nova.DMLayer.Common
{
    /// <summary>
    /// A driver-chip type, by its chip code. Kept as a class of named values so that it
    /// converts to and from its code.
    /// </summary>
    [Serializable]
    public class ModuleChipType
    {
        // The chips the code names. Their codes come from the chip database, which is not in the
        // tree; negative codes keep them apart from every code a card reports.
        public static readonly ModuleChipType Chip_CFD535A = new ModuleChipType(-1);
        public static readonly ModuleChipType Chip_CFD555B = new ModuleChipType(-2);
        public static readonly ModuleChipType Chip_ICND1069 = new ModuleChipType(-3);
        public static readonly ModuleChipType Chip_ICND2165 = new ModuleChipType(-4);
        public static readonly ModuleChipType Chip_MBI5754B = new ModuleChipType(-5);
        public static readonly ModuleChipType Chip_MBI5756 = new ModuleChipType(-6);
        public static readonly ModuleChipType Chip_MBI5850 = new ModuleChipType(-7);
        public static readonly ModuleChipType Chip_SM16389SF = new ModuleChipType(-8);
        public static readonly ModuleChipType DP = new ModuleChipType(-9);

        public ModuleChipType()
        {
        }

        public ModuleChipType(int chipCode)
        {
            ChipCode = chipCode;
        }

        public int ChipCode { get; set; }

        public static explicit operator int(ModuleChipType chipType)
        {
            return chipType?.ChipCode ?? 0;
        }

        public static explicit operator ModuleChipType(int chipCode)
        {
            return new ModuleChipType(chipCode);
        }

        /// <summary>
        /// The chip code and series variant a chip goes by in its chip group. Codes are not
        /// grouped further here, so both stand as they are.
        /// </summary>
        public static void ConvertGroupChipId(int chipId, byte typePro, out int groupChipId, out byte groupTypePro)
        {
            groupChipId = chipId;
            groupTypePro = typePro;
        }

        /// <summary>
        /// Chip types are equal when their codes are.
        /// </summary>
        public static bool operator ==(ModuleChipType first, ModuleChipType second)
        {
            return first?.ChipCode == second?.ChipCode;
        }

        public static bool operator !=(ModuleChipType first, ModuleChipType second)
        {
            return !(first == second);
        }

        public override bool Equals(object obj)
        {
            return obj is ModuleChipType other && other.ChipCode == ChipCode;
        }

        public override int GetHashCode()
        {
            return ChipCode;
        }

        /// <summary>
        /// The chip code as text.
        /// </summary>
        public static explicit operator string(ModuleChipType chipType)
        {
            return chipType?.ToString();
        }

        public override string ToString()
        {
            return ChipCode.ToString();
        }
    }

    public enum ModuleDecodeType
    {
        None = 0,
    }

    public enum ModuleScreenDriverType
    {
        ShowDriver = 0,
        Linear_Decode_138_RMX8649 = 1,
        Serial = 2,
        Chip48Shift = 3,
        SingleDriver = 4,
        Serial16Bit = 5,
        Driver3 = 6,
        CONSTANT_CURRENT_ND = 7,
        CFD656A_PRO = 8,
    }

    public enum ModuleStatusType
    {
        Normal = 0,
    }
}
