using System.Runtime.CompilerServices;
using System.Text;

namespace Framework
{
    internal static class CodePages
    {
        /// <summary>
        /// The libraries read packages whose names are in GBK or the OEM code page.
        /// </summary>
        [ModuleInitializer]
        internal static void Register()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
