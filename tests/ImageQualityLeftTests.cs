using System;
using Commom.Helper;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using ScanBoardAccessor;
using StandIns;
using ThirdGenProtocolLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 015 left panel: what its jobs rest on (its view models hold WPF types and load only where
    /// WPF runs, so its save and load of the collected info have no test here): the bit-depth
    /// check before a run (CheckImageLink).
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ImageQualityLeftTests
    {
        /// <summary>
        /// The cabinet tool's check before a run: the bound program's link (from its function
        /// list) against the link of the program the card runs (its function list at 0x02000220).
        /// </summary>
        [Fact]
        public void BitDepthCheckFindsTheCardRunningAnotherLink()
        {
            var card = new SimulatedReceiverCard();
            var savedCard = CommonConstValue.Instance.ReceiverCardInstance;
            var links = ConstFunctionListLinks();
            SendScanBoardParameters.Instance.Accessor = card;
            SendScanBoardParameters.Instance.ParamRead = new ProtocolLibV3ReadCommand();
            try
            {
                var bound = new byte[0x40];
                bound[FunctionHelper.ImageLinkFunctionByte] = 0x05;
                CommonConstValue.Instance.ReceiverCardInstance = new ReceiverCard();
                CommonConstValue.Instance.ReceiverCardInstance.Program.IniInfo.FunctionBytes = bound;
                Assert.Equal(3, FunctionHelper.GetIntImageLink());
                Assert.Equal("22/18", FunctionHelper.GetALLImageLinkBitStr());

                var running = new byte[0x40];
                running[FunctionHelper.ImageLinkFunctionByte] = 0x01;
                card.SendData(new PackageRequestV3 { ScanboardAddr = 0x02000220, DataThree = running });
                Assert.False(ImageQualityHelper.CheckProgramMatchDevice(FunctionHelper.GetIntImageLink(), SendScanBoardParameters.Instance.ParamRead.ReadFunctionList(), out int deviceLink));
                Assert.Equal(1, deviceLink);

                card.SendData(new PackageRequestV3 { ScanboardAddr = 0x02000220, DataThree = bound });
                Assert.True(ImageQualityHelper.CheckProgramMatchDevice(FunctionHelper.GetIntImageLink(), SendScanBoardParameters.Instance.ParamRead.ReadFunctionList(), out deviceLink));

                // Binding the program sets the link switches the 22bit effect settings choose by.
                FunctionHelper.ConvertToFunctionByByte(bound);
                Assert.Equal(Tuple.Create(false, true, false), ConstFunctionListLinks());
            }
            finally
            {
                CommonConstValue.Instance.ReceiverCardInstance = savedCard;
                Common.Params.ConstFunctionList.Instance.IsSupport20BitLink = links.Item1;
                Common.Params.ConstFunctionList.Instance.IsSupport22BitLink = links.Item2;
                Common.Params.ConstFunctionList.Instance.IsSupport24BitLink = links.Item3;
                SendScanBoardParameters.Instance.ParamRead = null;
                SendScanBoardParameters.Instance.Accessor = null;
            }
        }

        private static Tuple<bool, bool, bool> ConstFunctionListLinks()
        {
            var list = Common.Params.ConstFunctionList.Instance;
            return Tuple.Create(list.IsSupport20BitLink, list.IsSupport22BitLink, list.IsSupport24BitLink);
        }
    }
}
