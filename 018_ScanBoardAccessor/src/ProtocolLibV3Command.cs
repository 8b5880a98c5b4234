/*
 * Builds V3 protocol packages for scan boards and sends them through SendPackage or the shared
 * accessor, covering brightness, gamma, refresh rate and test, black and lock frames. Each command
 * packs its values into a small byte array, wraps it with GetPackage and returns the resulting
 * PackageResult. Settings come from the app configuration, and a missing or unparsable value falls
 * back to a default. SendNomalBright also appends its packages to binPackAge, so they build up
 * there across calls.
 */
using System;
using System.Text;
using ProtocalLibComomon;
using ThirdGenProtocolLib;
using ThirdGenProtocolLib.Common;
using Nova.DMLayer.Object.ScanBoard;
using System.Threading;
using BRARARIO.ControllerMode.Equipment;
using Nova.DMLayer.Object;
using Common.Log;
using Common.Params;
using System.Configuration;
using System.Collections.Generic;
using Common.Public;
using Nova.SILayer.CommunicationProtocol;
using Commom.Helper;


namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : IParamCommand
    {
        const int SCANCBB_RAMTABLE_COUNT = 26;

        public float FixValue { get; set; }

        public ReceiverCard card
        {
            get
            {
                return CommonConstValue.Instance.ReceiverCardInstance;
            }
        }

        /// <summary>
        /// A missing SaveCommand key makes ToString throw, and a value that is not a boolean makes
        /// Parse throw; both are caught, so either case reads as false.
        /// </summary>
        public bool IsSaveCMD
        {
            get
            {
                try
                {
                    return bool.Parse(ConfigurationManager.AppSettings["SaveCommand"].ToString());
                }
                catch
                {
                    return false;
                }
            }
        }

        public string CommandFile
        {
            get
            {
                return ConstPathValue.CMDFilePath;
            }
        }

        /// <summary>
        /// Falls back to 256 when the key is absent or is not an integer.
        /// </summary>
        public int CommandDataLength
        {
            get
            {
                try
                {
                    int length = int.Parse(ConfigurationManager.AppSettings["CommandDataLength"].ToString());
                    return length;
                }
                catch
                {
                    return 256;
                }
            }
        }

        public void SendFixVlaue(float data)
        {
            FixValue = data;
        }

        /// <summary>
        /// 常亮
        /// </summary>
        /// <param name="brightPercent">亮度百分比</param>
        /// <param name="isSendData">是否发送数据</param>
        /// <returns></returns>
        public PackageResult SendNomalBright(float brightPercent, bool isSendData = true)
        {
            // Scales the percent to a 12-bit code; for example, 50 gives 50*4095/100 = 2047.5,
            // which the uint cast truncates to 2047 (0x7FF).
            float ltgCode = (float)((uint)(brightPercent * 4095f / 100d));

            List<PackageRequestV3> list = new List<PackageRequestV3>();

            // Sends the top 8 bits of the code; 0x7FF >> 4 gives 0x7F.
            list.Add(GetPackage(new byte[] { (byte)((uint)ltgCode >> 4 & 0xFF) }, 33554433u, 0, 0, 0, 0));
            // Sends the low 4 bits in the upper nibble; 0x7FF << 4 masked with 0xF0 gives 0xF0.
            list.Add(GetPackage(new byte[] { (byte)((uint)ltgCode << 4 & 0xF0) }, 33554918u, 0, 0, 0, 0));

            // The packages are added to binPackAge even when isSendData is false.
            foreach (var item in list)
            {
                binPackAge.Add(item);
            }

            SetCardBrightness(brightPercent);

            if (isSendData)
            {
                // binPackAge and the card brightness are already updated when this check returns
                // NotCreated.
                if (SendScanBoardParameters.Instance.Accessor == null)
                {
                    return PackageResult.NotCreated;
                }
                return SendScanBoardParameters.Instance.Accessor.SendBinData((IPackage)list.ToBinPackage(), true, null, false);
            }
            return PackageResult.Successful;
        }

        public PackageResult SendGamma(double gammaValue, bool inCabinet)
        {
            // Without a receiver card, returns before any gamma data is built.
            if (card == null) return PackageResult.InvalidData;

            return SendGammaInfo(gammaValue, inCabinet, 2000);
        }

        /// <summary>
        /// A call with only testValue binds to this overload, because C# prefers the candidate that
        /// needs no omitted optional parameters.
        /// </summary>
        public PackageResult SendTestFrame(byte testValue)
        {
            return SendPackage(GetPackage(new byte[] { testValue }, 33554689u, 0, 0, 0, 0), true, null, false, 2000);
        }

        public PackageResult SendTestFrame(byte testValue, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Builds the same package as the overload above but passes the equipment list and
            // broadcast flag instead of true, null and false.
            return SendPackage(GetPackage(new byte[] { testValue }, 33554689u, 0, 0, 0, 0)
                , false, listEquip, isBroad, 2000);
        }

        /// <summary>
        /// 发送正常测试帧
        /// </summary>
        /// <returns></returns>
        public PackageResult SendNomalTestFrame()
        {
            // new byte[1] carries a single zero byte.
            return SendPackage(GetPackage(new byte[1], 33554689u, 0, 0, 0, 0), true, null, false, 2000);
        }

        public PackageResult SendNomalTestFrame(List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            return SendPackage(GetPackage(new byte[1], 33554689u, 0, 0, 0, 0), false, listEquip, isBroad, 2000);
        }

        public PackageResult SendBlackTestFrame(bool isBlack)
        {
            if (isBlack)
            {
                // 0xFF turns the black frame on, and a zero byte turns it off.
                return SendPackage(GetPackage(new byte[1] { 0xFF }, 33554688u, 0, 0, 0, 0), true, null, false, 2000);
            }
            else
            {
                return SendPackage(GetPackage(new byte[1], 33554688u, 0, 0, 0, 0), true, null, false, 2000);
            }
        }

        public PackageResult SendLockTestFrame(bool isLock)
        {
            if (isLock)
            {
                // Works like the black frame: 0xFF turns it on, zero turns it off.
                return SendPackage(GetPackage(new byte[1] { 0xFF }, 33554690u, 0, 0, 0, 0), true, null, false, 2000);
            }
            else
            {
                return SendPackage(GetPackage(new byte[1], 33554690u, 0, 0, 0, 0), true, null, false, 2000);
            }
        }

        /// <summary>
        /// 发送刷新率
        /// </summary>
        /// <param name="frequency">刷新率</param>
        /// <returns></returns>
        public PackageResult SendFrequency(int frequency)
        {
            // For example, 3840 gives 480, and 3844 gives 480.5, which Math.Round's default
            // to-even rounding turns into 480.
            double temp = frequency / 8f;

            int newLineTime = (int)Math.Round(temp, 0);

            byte[] multiArray = BitConverter.GetBytes(newLineTime);

            // Keeps only the low three bytes, so values of 2^24 or more lose their top byte.
            byte[] newLineTimeByte = new byte[3];

            newLineTimeByte[0] = multiArray[0];
            newLineTimeByte[1] = multiArray[1];
            newLineTimeByte[2] = multiArray[2];

            // The result of this first send is ignored; only the second send decides whether the
            // third runs.
            SendPackage(GetPackage(new byte[] { 0x05 }, 33554700u, 0, 0, 0, 0), true, null, false, 2000);

            PackageResult result = SendPackage(GetPackage(newLineTimeByte, 33554701u, 0, 0, 0, 0), true, null, false, 2000);

            if (result == PackageResult.Successful)
            {
                // Waits 20 ms before the final package, which is sent only after the line time was
                // sent successfully.
                System.Threading.Thread.Sleep(20);
                return SendPackage(GetPackage(new byte[1], 16777409u, 0, 0, 0, 0), true, null, false, 2000);
            }
            return result;
        }

    }
}
