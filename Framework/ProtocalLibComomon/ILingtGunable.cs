using System;

namespace ProtocalLibComomon
{
    /// <summary>
    /// A colour meter: reads x, y and luminance (cd/m²) of what it points at.
    /// </summary>
    public interface ILingtGunable
    {
        bool IsConnected { get; }

        bool Read(out Tuple<double, double, double> xyLum);
    }

    /// <summary>
    /// The result of a card command, under the name the fine-gray collection compares with.
    /// </summary>
    public static class CmdErrCode
    {
        public const PackageResult NONE = PackageResult.Success;
    }
}
