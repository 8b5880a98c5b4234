using System;
using System.Collections.Generic;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.PDLayer.Plugins.ChipCommon.Helper
{
    /// <summary>
    /// Where a chip setting lives: bits startBit..endBit (high..low) of register index (0-based).
    /// </summary>
    public class RegisterAddressModel
    {
        public RegisterAddressModel(int index, int startBit, int endBit)
        {
            Index = index;
            StartBit = startBit;
            EndBit = endBit;
        }

        public int Index { get; }

        public int StartBit { get; }

        public int EndBit { get; }
    }

    /// <summary>
    /// Reads and writes a chip setting at its register address, on a register page, on the card's
    /// register groups, or as a notification to the host. Red, Green, Blue and V read their
    /// value; a choice of several colours reads red.
    /// </summary>
    public static class RegisterAddressHelper
    {
        /// <summary>
        /// The setting in the register of its index (Register.Index counts from 1).
        /// </summary>
        public static int GetRegisterValue(List<Register> registers, RegisterAddressModel address, RGBType rgbType = RGBType.Red)
        {
            var register = registers.Find(item => item.Index == address.Index + 1);
            return GetBits(rgbType, register.R, register.G, register.B, register.V, address);
        }

        public static int GetReceiveCardValue(ReceiverCard card, RegisterAddressModel address, RGBType rgbType = RGBType.Red)
        {
            var group = card.ConstData.ChipRegisterGroups[address.Index];
            return GetBits(rgbType, group.Red, group.Green, group.Blue, group.VRed, address);
        }

        public static void SaveRegisterValue(List<Register> registers, RegisterAddressModel address, RGBType rgbType, uint value)
        {
            registers.WriteRegister(rgbType, address.Index, (byte)address.StartBit, (byte)address.EndBit, value);
        }

        public static void SaveRecValue(ReceiverCard card, RegisterAddressModel address, RGBType rgbType, uint value)
        {
            card.WriteReceiverRegister(rgbType, address.Index, (byte)address.StartBit, (byte)address.EndBit, value);
        }

        public static void SaveRegisterAndRecValue(ReceiverCard card, List<Register> registers, RegisterAddressModel address, RGBType rgbType, uint value)
        {
            SaveRegisterValue(registers, address, rgbType, value);
            SaveRecValue(card, address, rgbType, value);
        }

        public static UCPropertyNotifyModel CreateNotify(RegisterAddressModel address, RGBType rgbType, int value)
        {
            return new UCPropertyNotifyModel { Index = address.Index, RGBType = rgbType, StartBitIndex = address.StartBit, EndBitIndex = address.EndBit, Value = value };
        }

        /// <summary>
        /// Tells the host (the page's UCPropertyNotify) to write the setting to the registers.
        /// </summary>
        public static void SaveToRegister(Action<List<UCPropertyNotifyModel>> notify, RegisterAddressModel address, RGBType rgbType, int value)
        {
            notify?.Invoke(new List<UCPropertyNotifyModel> { CreateNotify(address, rgbType, value) });
        }

        private static int GetBits(RGBType rgbType, uint red, uint green, uint blue, uint v, RegisterAddressModel address)
        {
            var value = rgbType == RGBType.Green ? green : rgbType == RGBType.Blue ? blue : rgbType == RGBType.V ? v : red;
            return (int)value.GetBitsValue(address.StartBit, address.EndBit);
        }
    }
}
