using System.Threading;
using BRARARIO.ControllerMode.Equipment;
using ThirdGenProtocolLib;

namespace ProtocalLibComomon.Logic
{
    /// <summary>
    /// Polls the link to the receiver cards.
    /// </summary>
    public class PollingScannerLogic
    {
        /// <summary>
        /// The FPGA version register that every receiver card answers.
        /// </summary>
        private const uint PollAddress = 0x08000000;

        public static PollingScannerLogic Instance
        {
            get { return Singleton.NormalSingleton<PollingScannerLogic>.Instance; }
        }

        /// <summary>
        /// Reads the card up to tryCount times, interval ms apart, after waiting firstWait ms; true
        /// as soon as one read is answered.
        /// </summary>
        public bool CheckOneScannerState(int tryCount, int interval, int firstWait = 0, AbstractEquipment equipment = null)
        {
            var accessor = ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor;
            if (accessor == null)
            {
                return false;
            }
            if (firstWait > 0)
            {
                Thread.Sleep(firstWait);
            }
            for (int i = 0; i < tryCount; i++)
            {
                var package = new PackageRequestV3 { ScanboardAddr = PollAddress, Length = 1 };
                if (accessor.ReadData(package, equipment == null, equipment).State == PackageResult.Success)
                {
                    return true;
                }
                Thread.Sleep(interval);
            }
            return false;
        }
    }
}
