using ProtocalLibComomon;

namespace Common.Net
{
    /// <summary>
    /// The result of a card command, under the name the colour-gamut collection compares with.
    /// </summary>
    public static class RtnCode
    {
        public const PackageResult Correct = PackageResult.Success;
    }
}
