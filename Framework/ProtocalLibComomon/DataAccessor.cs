using System;
using System.Collections.Generic;
using BRARARIO.ControllerMode.Equipment;
using ThirdGenProtocolLib;

namespace ProtocalLibComomon
{
    /// <summary>
    /// The way to the receiver cards: writes a package's bytes at its address, or a bin page of
    /// many writes, and reads bytes back.
    /// </summary>
    public interface IDataAccessor
    {
        PackageResult SendData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000, bool X6 = false);

        PackageResult SendBinData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false);

        /// <summary>
        /// Reads package.Length bytes from package.ScanboardAddr.
        /// </summary>
        PackageReadResult ReadData(PackageRequestV3 package, bool isPublicDevice, AbstractEquipment equipment = null, int timeout = 30000);
    }

    /// <summary>
    /// The parameter commands of a receiver card generation.
    /// </summary>
    public interface IParamCommand
    {
        PackageResult SolidParam(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, byte[] data = null);
    }

    /// <summary>
    /// The parameter reads of a receiver card generation.
    /// </summary>
    public interface IParamReadCommand
    {
        Tuple<PackageResult, byte[]> ReadFunctionList();
    }

    public class PackageReadResult
    {
        public PackageResult State { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Which step of a card read failed.
        /// </summary>
        public ReadFailType ReadFailParamType { get; set; }
    }

    public enum ReadFailType
    {
        None,
        Read01000000Error,
        Read02000000Error,
        Read04000000Error,
        Read05000000Error,
        ChipCodeNotExists,
        ParsingReceiverCardBinFail,
        ParsingGRGBCoefficientError,
        ParsingAutoFreParamError,
        AutoFrequencyDataReadError,
        ScreenDriverTypeErrorByRcfgx,
    }
}
