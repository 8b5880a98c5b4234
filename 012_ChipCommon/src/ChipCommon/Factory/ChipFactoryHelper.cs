using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using Common.Public.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;

namespace ChipCommon.Factory
{
    /// <summary>
    /// The driver chips whose plug-ins are loaded, by chip code and series variant, with the
    /// plug-in class when it can be made; the chip host registers each plug-in it loads.
    /// </summary>
    public static class ChipFactoryHelper
    {
        /// <summary>
        /// The card frequency-data layouts (older first) each plug-in frequency version reads:
        /// 2.0 and 2.1, or 3.0 and 3.1 (the attribute names the family, not the minor version).
        /// </summary>
        private static readonly Dictionary<FreVerionEnum, FreVerionEnum[]> _cardVersions = new Dictionary<FreVerionEnum, FreVerionEnum[]>
        {
            { FreVerionEnum.V2, new[] { FreVerionEnum.F_2K2K, FreVerionEnum.F_2K1K } },
            { FreVerionEnum.V3, new[] { FreVerionEnum.F_4K2K, FreVerionEnum.F_1K1K } },
        };

        private static readonly Dictionary<(int, byte), Type> _chips = new Dictionary<(int, byte), Type>();

        /// <summary>
        /// Registers a loaded plug-in: chip code, series variant and its class (null when the
        /// class is not to be made here).
        /// </summary>
        public static void RegisterChip(int chipCode, byte typePro, Type pluginType = null)
        {
            lock (_chips)
            {
                _chips[(chipCode, typePro)] = pluginType;
            }
        }

        public static bool IsChipExists(int chipCode, byte typePro)
        {
            lock (_chips)
            {
                return _chips.ContainsKey((chipCode, typePro));
            }
        }

        /// <summary>
        /// Whether a plug-in is loaded for the chip in any series variant; chipCode (the code as
        /// read) stands for the chip when chipType is null.
        /// </summary>
        public static bool IsChipExists(ModuleChipType chipType, int chipCode)
        {
            int code = chipType?.ChipCode ?? chipCode;
            lock (_chips)
            {
                return _chips.Keys.Any(key => key.Item1 == code);
            }
        }

        /// <summary>
        /// Makes the plug-in registered for the chip (its code as text), initialised for the state,
        /// and makes it the card's chip (Chip and the only ChipList entry); isDefault is true when
        /// one was made. Decode chips are the plug-in's own and no UI is made here.
        /// </summary>
        public static void CreateUserControl(string chip, string decode, TransferState state, out bool isDefault, bool showUi)
        {
            isDefault = false;
            var type = GetPluginType(chip);
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            if (type == null || card == null)
            {
                return;
            }
            var plugin = Activator.CreateInstance(type);
            (plugin as IChipCommon)?.InitParam(state);
            card.ChipList = new List<object> { plugin };
            card.Chip = plugin;
            ChipCommon.ConstValue.NowSelectChipCommon = plugin as IChipCommon;
            isDefault = true;
        }

        /// <summary>
        /// Whether the chip's plug-in reads card frequency data of that layout; every plug-in
        /// reads F_Invalid (no frequency data).
        /// </summary>
        public static bool IsSupportFreVersion(string chip, FreVerionEnum version, bool flag)
        {
            var type = GetPluginType(chip);
            return type != null && (version == FreVerionEnum.F_Invalid || GetCardVersions(type).Contains(version));
        }

        /// <summary>
        /// The newest card frequency-data layout the chip's plug-in reads; F_Invalid for none.
        /// </summary>
        public static FreVerionEnum GetLastFrequencyVersion(ModuleChipType chipType)
        {
            var type = GetPluginType((string)chipType);
            return type == null ? FreVerionEnum.F_Invalid : GetCardVersions(type).DefaultIfEmpty(FreVerionEnum.F_Invalid).Last();
        }

        /// <summary>
        /// The plug-in class of the chip code, in the card's series variant when there is one,
        /// else in the lowest registered variant.
        /// </summary>
        private static Type GetPluginType(string chip)
        {
            int code;
            byte typePro = CommonConstValue.Instance.ReceiverCardInstance?.ConstData?.CabinetConstructionInfo?.ModuleDriverTypePro ?? 0;
            lock (_chips)
            {
                return !int.TryParse(chip, out code) ? null : _chips.Where(c => c.Key.Item1 == code && c.Value != null)
                    .OrderBy(c => c.Key.Item2 == typePro ? -1 : c.Key.Item2).Select(c => c.Value).FirstOrDefault();
            }
        }

        private static FreVerionEnum[] GetCardVersions(Type type)
        {
            var plugin = type.GetCustomAttribute<ChipPluginAttribute>();
            FreVerionEnum[] versions;
            return plugin != null && plugin.IsSupportFrequency && _cardVersions.TryGetValue(plugin.VsFreqVersion, out versions) ? versions : new FreVerionEnum[0];
        }
    }
}
