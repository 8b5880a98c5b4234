using System.Configuration;

namespace Common.Params
{
    /// <summary>
    /// The program's own settings, read from its configuration file (appSettings).
    /// </summary>
    public class ToolConfig
    {
        /// <summary>
        /// The language the texts are shown in (zh-CN, the inline texts, when none is set).
        /// </summary>
        public string LastLangExtern { get; set; }

        /// <summary>
        /// Reads the settings of the configuration file; false when the file cannot be read.
        /// </summary>
        public static bool LoadConfigFile(string path, out ToolConfig config)
        {
            config = null;
            try
            {
                var file = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
                var language = file.AppSettings.Settings["LastLangExtern"]?.Value;
                config = new ToolConfig { LastLangExtern = string.IsNullOrEmpty(language) ? null : language };
                return true;
            }
            catch (ConfigurationErrorsException)
            {
                return false;
            }
        }
    }
}
