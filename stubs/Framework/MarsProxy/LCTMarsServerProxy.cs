// Stand-in for the Mars server proxy (outside the program), which reaches serial-port
// controllers. The controllers are given by the setting "MarsEquipments"
// ("PortName,ModelIdHex,ModuleIdHex,SenderCount;..."); the sender card of each controller
// (readType 0) and each receiver card behind it (readType 1, by sender, output port and board
// index) is an in-memory register space that WriteData fills and ReadData answers from.
// A read of a board that was never written fails, as an absent board does. Each configured
// controller starts with the registers the card scan reads: output 0 linked, version 4.1.0.9,
// and one receiver card on output 0 of each sender (model 0x3456, 256 x 128, boot block at zero). The window program
// names the same proxy under SI.MarsProxy.Mars (at the end of this file).
using System;
using System.Collections.Generic;
using System.Configuration;
using BRARARIO.MarsProxy.Mode;

namespace BRARARIO.MarsProxy.Mars
{
    public class LCTMarsServerProxy
    {
        private readonly Dictionary<string, Dictionary<uint, byte>> _boards = new Dictionary<string, Dictionary<uint, byte>>();

        public static LCTMarsServerProxy Instance
        {
            get { return Singleton.NormalSingleton<LCTMarsServerProxy>.Instance; }
        }

        public LCTMarsServerProxy()
        {
            ResetProxy();
        }

        /// <summary>
        /// True while the program walks the equipment list.
        /// </summary>
        public bool IsEquipsForeach { get; set; }

        public List<Equipment> Equipments { get; private set; } = new List<Equipment>();

        /// <summary>
        /// Reads the equipment list from the setting again.
        /// </summary>
        public void ResetProxy()
        {
            var equipments = new List<Equipment>();
            var setting = ConfigurationManager.AppSettings["MarsEquipments"];
            foreach (var entry in (setting ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split(',');
                var equipment = new Equipment
                {
                    PortName = parts[0].Trim(),
                    ModelId = parts.Length > 1 ? Convert.ToInt32(parts[1].Trim(), 16) : 0,
                    ModuleID = parts.Length > 2 ? parts[2].Trim() : "0",
                    Count = parts.Length > 3 ? int.Parse(parts[3]) : 1,
                };
                StartRegisters(equipment);
                equipments.Add(equipment);
            }
            Equipments = equipments;
        }

        /// <summary>
        /// Gives a controller that has no registers yet its link state, version and cards.
        /// </summary>
        private void StartRegisters(Equipment equipment)
        {
            byte[] held;
            if (ReadData(out held, 0x04000004, 4, equipment))
            {
                return;
            }
            var link = new byte[512];
            link[31] = 0b0001;
            WriteData(link, 0x02000000, equipment);
            WriteData(new byte[] { 4, 1, 0, 9 }, 0x04000004, equipment);
            for (byte sender = 0; sender < equipment.Count; sender++)
            {
                WriteData(new byte[] { 0x56, 0x34 }, 0x000000, equipment, 0, 0, sender, 0x01);
                WriteData(new byte[256], 0x08000000, equipment, 0, 0, sender, 0x01);
                WriteData(new byte[] { 0x00, 0x01, 0x80, 0x00 }, 0x02000017, equipment, 0, 0, sender, 0x01);
            }
        }

        public void CloseServer()
        {
            lock (_boards)
            {
                _boards.Clear();
            }
        }

        private static string Key(Equipment equipment, byte port, ushort index, byte senderIndex, byte readType)
        {
            return $"{equipment?.PortName}/{readType}/{senderIndex}/{port}/{index}";
        }

        /// <summary>
        /// Writes data at the address of one board.
        /// </summary>
        public bool WriteData(byte[] data, uint address, Equipment equipment, byte port = 0, ushort index = 0, byte senderIndex = 0, byte readType = 0)
        {
            lock (_boards)
            {
                var key = Key(equipment, port, index, senderIndex, readType);
                if (!_boards.TryGetValue(key, out var memory))
                {
                    _boards[key] = memory = new Dictionary<uint, byte>();
                }
                for (var i = 0; i < data.Length; i++)
                {
                    memory[address + (uint)i] = data[i];
                }
                return true;
            }
        }

        /// <summary>
        /// Reads length bytes at the address of one board; bytes never written read as 0.
        /// </summary>
        public bool ReadData(out byte[] data, uint address, int length, Equipment equipment, byte port = 0, ushort index = 0, int timeoutMs = 3000, string tag = "", byte senderIndex = 0, byte readType = 0)
        {
            data = null;
            lock (_boards)
            {
                if (!_boards.TryGetValue(Key(equipment, port, index, senderIndex, readType), out var memory))
                {
                    return false;
                }
                data = new byte[length];
                for (var i = 0; i < length; i++)
                {
                    memory.TryGetValue(address + (uint)i, out data[i]);
                }
                return true;
            }
        }
    }
}

namespace SI.MarsProxy.Mars
{
    /// <summary>
    /// The same Mars proxy under the library's older namespace (the window program names it so).
    /// </summary>
    public static class LCTMarsServerProxy
    {
        public static BRARARIO.MarsProxy.Mars.LCTMarsServerProxy Instance
        {
            get { return BRARARIO.MarsProxy.Mars.LCTMarsServerProxy.Instance; }
        }
    }
}
