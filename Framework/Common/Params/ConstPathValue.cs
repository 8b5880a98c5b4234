using System;
using System.IO;

namespace Common.Params
{
    /// <summary>
    /// Folders of the program's working files.
    /// </summary>
    public static class ConstPathValue
    {
        /// <summary>
        /// Where the receiver-card commands are saved when the setting SaveCommand is on.
        /// </summary>
        public static readonly string CMDFilePath = Path.Combine(AppContext.BaseDirectory, "CMD");

        /// <summary>
        /// Where program descriptions (.ini) are rewritten before export.
        /// </summary>
        public static readonly string PragramIniTempFilePath = Path.Combine(AppContext.BaseDirectory, "Temp", "ProgramIni") + Path.DirectorySeparatorChar;
    }
}
