using System;
using System.IO;
using System.Text;
using Commom.Helper;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Nova.Codec.KeyCodec;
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
    /// WPF runs): the stand-alone program's saved file (SaveData / Init of
    /// ImageQualityLeft_VM_exe go through DataFileKeyCodec) and the bit-depth check before a run
    /// (CheckImageLink).
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ImageQualityLeftTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "iq-left-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        /// <summary>
        /// SaveData writes the collected info as JSON into the encrypted data file; Init finds no
        /// file at first, then reads back the frame rate it compares and the link it shows.
        /// </summary>
        [Fact]
        public void SavedCollectInfoLoadsBack()
        {
            string path = Path.Combine(_folder, "ImageQuality.dat");
            var info = new ImageEngineCollectInfo { GrayExtendBit = 2, ImageQualityConfig = new ImageQualityConfig { CollectHz = 60 }, FineGrayInfo = new LEDFineGrayInfo { CollectLink = ImageLink.Link22 } };
            Assert.False(DataFileKeyCodec.DecryptFiletoData(path, out _));

            Assert.True(DataFileKeyCodec.EncryptDatatoFile(Encoding.UTF8.GetBytes(JsonHelper.ToJson(info)), path));
            Assert.DoesNotContain("CollectHz", Encoding.UTF8.GetString(File.ReadAllBytes(path)));
            Assert.True(DataFileKeyCodec.DecryptFiletoData(path, out var bytes));
            var back = JsonHelper.FromJson<ImageEngineCollectInfo>(Encoding.UTF8.GetString(bytes));
            Assert.Equal(60, back.ImageQualityConfig.CollectHz);
            Assert.Equal(2, back.GrayExtendBit);
            Assert.Equal(22, ImageQualityHelper.GetIntImageLinkBit(back.FineGrayInfo.CollectLink));
        }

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
