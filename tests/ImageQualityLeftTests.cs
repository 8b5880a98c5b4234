using System;
using System.IO;
using System.Text;
using Nova.Codec.KeyCodec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 015 left panel: the stand-alone program's saved file (SaveData / Init of
    /// ImageQualityLeft_VM_exe go through DataFileKeyCodec).
    /// </summary>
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
    }
}
