using ProtocalLibComomon;

namespace ImageQuality
{
    /// <summary>
    /// The result of a card command, under the name the right panel compares with.
    /// </summary>
    public static class ResultFlag
    {
        public const PackageResult SUCCESS = PackageResult.Success;
    }
}
