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
        /// Where program descriptions (.ini) are rewritten before export.
        /// </summary>
        public static readonly string PragramIniTempFilePath = Path.Combine(AppContext.BaseDirectory, "Temp", "ProgramIni") + Path.DirectorySeparatorChar;
    }
}
