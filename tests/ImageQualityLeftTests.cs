using System;
using System.IO;
using System.Text;
using Commom.Helper;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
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
    /// ImageQualityLeft_VM_exe go through DataFileKeyCodec), the bit-depth check before a run
    /// (CheckImageLink) and the export's luminance check.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ImageQualityLeftTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "iq-left-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedFileDecryptsToWhatWasSavedAndNotInPlainText()
        {
            string path = Path.Combine(_folder, "ImageQuality.dat");
            byte[] json = Encoding.UTF8.GetBytes("{\"GrayExtendBit\":2,\"ImageQualityConfig\":{\"CollectHz\":60.0}}");

            Assert.True(DataFileKeyCodec.EncryptDatatoFile(json, path));
            Assert.DoesNotContain("GrayExtendBit", Encoding.UTF8.GetString(File.ReadAllBytes(path)));
            Assert.True(DataFileKeyCodec.DecryptFiletoData(path, out var back));
            Assert.Equal(json, back);
        }

        [Fact]
        public void MissingShortOrAlteredFileDoesNotDecrypt()
        {
            string path = Path.Combine(_folder, "ImageQuality.dat");
            Assert.False(DataFileKeyCodec.DecryptFiletoData(path, out var none));
            Assert.Null(none);

            Assert.True(DataFileKeyCodec.EncryptDatatoFile(Encoding.UTF8.GetBytes("{\"GrayExtendBit\":2}"), path));
            byte[] file = File.ReadAllBytes(path);
            file[file.Length - 1] ^= 0x01;
            File.WriteAllBytes(path, file);
            Assert.False(DataFileKeyCodec.DecryptFiletoData(path, out var altered));
            Assert.Null(altered);

            File.WriteAllBytes(path, new byte[] { (byte)'I', (byte)'Q', (byte)'D', (byte)'1', 0 });
            Assert.False(DataFileKeyCodec.DecryptFiletoData(path, out _));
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

        /// <summary>
        /// Export stops when a collected luminance is not a number or negative.
        /// </summary>
        [Fact]
        public void ExportRefusesAnIllegalLuminance()
        {
            var info = new ImageEngineCollectInfo { LEDBrightInfo = new LEDBrightInfo { BeforeCorrectBrightness = 800, AfterCorrectBrightness = 720 }, ColorGamutInfo = new LEDColorGamutInfo() };
            info.ColorGamutInfo.LEDColorGamnut.RedPoint = new OneColorPoint { X = 0.69, Y = 0.3, Lum = 210 };
            Assert.True(ImageQualityValueHelper.ImageLuminanceIllegal(info));

            info.ColorGamutInfo.LEDColorGamnut.RedPoint.Lum = double.NaN;
            Assert.False(ImageQualityValueHelper.ImageLuminanceIllegal(info));
            info.ColorGamutInfo.LEDColorGamnut.RedPoint.Lum = 210;
            info.LEDBrightInfo.PeakBrightness = -1;
            Assert.False(ImageQualityValueHelper.ImageLuminanceIllegal(info));
        }
    }
}
