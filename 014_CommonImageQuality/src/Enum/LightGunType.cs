/*
 * Byte enum in which CA410 has no explicit value and so takes 1, after Unknown 0.
 */
using System;

namespace Common.ImageQuality.Enum
{
    public enum LightGunType:byte
    {
        Unknown = 0,
        /// <summary>
        /// CA-410
        /// </summary>
        CA410

    }

}
