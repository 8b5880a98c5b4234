/*
 * Builds a byte buffer of the requested length with every byte set to 0xFF.
 */
using Common.Log;
using Frame.Utilities.Helper;
using Newtonsoft.Json;
using BRARARIO.ControllerMode.Enum;
using BRARARIO.ControllerMode.XxController;

namespace BRARARIO.ControllerNetworkLayer
{
    // 处理和控制器硬件打交道的帮助类
    public class XxControllerHelper
    {
        /// <summary>
        /// A length of zero gives an empty array; a negative length makes the array allocation
        /// throw.
        /// </summary>
        public static byte[] MakeClearPrimaryData(int parametersLength)
        {
            var bs = new byte[parametersLength];
            for (var i = 0; i < parametersLength; i++)
            {
                bs[i] = 0xFF;
            }

            return bs;
        }
    }
}
