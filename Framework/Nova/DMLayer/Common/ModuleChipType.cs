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
    }

    public enum ModuleStatusType
    {
        Normal = 0,
    }
}
