// Stand-in for the receiver card (a device outside the program) behind IDataAccessor: an
// in-memory card that keeps every byte written at its address and answers a read with the bytes
// it holds from that address on, so a read past what was written comes back short. A bin page
// (BinOperate.GetBinPage) is replayed write by write. With Connected false the card answers
// nothing, as an unplugged card does. Waits asked by the packages are not slept. Shown a colour
// frame (ImageQualityCommand.ColorFrameAddr), it reports the lit colours in capability bytes
// 371-373, as the image-quality collections wait for. Of(equipment) is the card of a selected
// equipment (one per controller address and card id), which the device selection hands on; such
// a card starts with its parameter blocks (0x02000000-0x02000823), software space, colour-adjust
// block (0x3A000000, 256 bytes) and gamut index (0x3A000300) at zero, but for a program of the
// plain (18-bit) image-engine link in its function list (byte 8 at 0x02000220).
using System;
using System.Collections.Generic;
using BRARARIO.ControllerMode.Equipment;
using Nova.SILayer.CommunicationProtocol;
using ProtocalLibComomon;
using ThirdGenProtocolLib;

namespace StandIns
{
    public class SimulatedReceiverCard : IDataAccessor
    {
        private static readonly Dictionary<string, SimulatedReceiverCard> _cards = new Dictionary<string, SimulatedReceiverCard>();
        private readonly Dictionary<uint, byte> _memory = new Dictionary<uint, byte>();

        public static SimulatedReceiverCard Of(AbstractEquipment equipment)
        {
            lock (_cards)
            {
                var key = equipment.IpAddress + "/" + equipment.Id;
                if (!_cards.TryGetValue(key, out var card))
                {
                    _cards[key] = card = new SimulatedReceiverCard();
                    var parameters = new byte[0x824];
                    parameters[0x220 + Commom.Helper.FunctionHelper.ImageLinkFunctionByte] = 0x01;
                    card.Write(ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr, parameters);
                    card.Write(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, new byte[ThirdGenerationAddressMappingScanBoard.SoftWareSpaceOccupancy]);
                    card.Write(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, new byte[ThirdGenerationAddressMappingScanBoard.ColorAdjustDataOccupancy]);
                    card.Write(ImageQuality.ImageQualityCommand.ColorGamutIndexAddr, new byte[1]);
                }
                return card;
            }
        }

        public bool Connected { get; set; } = true;

        public PackageResult SendData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000, bool X6 = false)
        {
            if (!Connected)
            {
                return PackageResult.Disconnect;
            }
            var request = (PackageRequestV3)package;
            Write(request.ScanboardAddr, request.DataThree ?? new byte[0]);
            if (request.ScanboardAddr == ImageQuality.ImageQualityCommand.ColorFrameAddr && request.DataThree?.Length > 0)
            {
                ShowColorFrame(request.DataThree[0]);
            }
            return PackageResult.Success;
        }

        public PackageResult SendBinData(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false)
        {
            if (!Connected)
            {
                return PackageResult.Disconnect;
            }
            var page = ((PackageRequestV3)package)?.DataThree;
            if (page == null)
            {
                return PackageResult.InvalidData;
            }
            int offset = 0;
            while (offset + 12 <= page.Length)
            {
                uint address = BitConverter.ToUInt32(page, offset);
                int length = (int)BitConverter.ToUInt32(page, offset + 4);
                offset += 12;
                if (offset + length > page.Length)
                {
                    return PackageResult.InvalidData;
                }
                var data = new byte[length];
                Array.Copy(page, offset, data, 0, length);
                Write(address, data);
                offset += length;
            }
            return offset == page.Length ? PackageResult.Success : PackageResult.InvalidData;
        }

        public PackageReadResult ReadData(PackageRequestV3 package, bool isPublicDevice, AbstractEquipment equipment = null, int timeout = 30000)
        {
            if (!Connected)
            {
                return new PackageReadResult { State = PackageResult.Disconnect };
            }
            var data = new List<byte>();
            for (uint i = 0; i < package.Length; i++)
            {
                byte value;
                if (!_memory.TryGetValue(package.ScanboardAddr + i, out value))
                {
                    break;
                }
                data.Add(value);
            }
            return new PackageReadResult { State = PackageResult.Success, Data = data.ToArray() };
        }

        /// <summary>
        /// The card shows a colour frame (1 red, 2 green, 3 blue, 4 white) and reports it in
        /// bytes 371-373 of its capability block: 0xFF for each colour lit.
        /// </summary>
        private void ShowColorFrame(byte color)
        {
            var flags = new byte[3];
            for (int i = 0; i < 3; i++)
            {
                flags[i] = (byte)(color == i + 1 || color == 4 ? 0xFF : 0);
            }
            Write(ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr + 371, flags);
        }

        private void Write(uint address, byte[] data)
        {
            for (uint i = 0; i < data.Length; i++)
            {
                _memory[address + i] = data[i];
            }
        }
    }
}
