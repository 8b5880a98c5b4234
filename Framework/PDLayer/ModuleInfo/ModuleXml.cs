using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ChipCommon.Factory;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Module;

namespace PDLayer.ModuleInfo
{
    /// <summary>
    /// Reads the legacy module files (.module, XML): the module's name, folder id, driver chip
    /// code and variant, as elements of the root.
    /// </summary>
    public static class ModuleXml
    {
        public static bool DeserializeXml(string path, ref LEDModuleObject module)
        {
            try
            {
                return Read(XDocument.Load(path), ref module);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DeserializeXml(byte[] data, ref LEDModuleObject module)
        {
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    return Read(XDocument.Load(stream), ref module);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool Read(XDocument document, ref LEDModuleObject module)
        {
            var root = document.Root;
            string Value(string name) => root.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;
            var name = Value("Name");
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            module = new LEDModuleObject
            {
                Name = name,
                FolderID = Value("FolderID") ?? string.Empty,
                DriverChipType = new ModuleChipType(int.TryParse(Value("DriverChipType"), out var chip) ? chip : 0),
                DriverTypePro = byte.TryParse(Value("DriverTypePro"), out var pro) ? pro : (byte)0,
            };
            return true;
        }
    }

    public static class ModuleHelper
    {
        /// <summary>
        /// Whether a chip plug-in for this driver chip is loaded.
        /// </summary>
        public static bool IsSupportCurrentChip(ModuleChipType chipType, byte typePro)
        {
            return ChipFactoryHelper.IsChipExists((int)chipType, typePro);
        }
    }

    public static class ModuleUtil
    {
        /// <summary>
        /// The module as an irregular (per-point) module. The properties kept in the library
        /// (name, folder, driver chip) are the same in both forms, so it is a copy.
        /// </summary>
        public static LEDModuleObject ConvertRegularModuleToIrRegularModule(LEDModuleObject module)
        {
            if (module == null)
            {
                return null;
            }
            return new LEDModuleObject { Name = module.Name, FolderID = module.FolderID, DriverChipType = module.DriverChipType, DriverTypePro = module.DriverTypePro };
        }
    }
}
