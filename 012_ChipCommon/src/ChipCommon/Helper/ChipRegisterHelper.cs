/*
 * Builds the byte payloads that carry LED driver-chip register values and wraps them in transport
 * packages for the connected equipment. Most encoders write 8 bytes per register, with R, G, B and
 * V as little-endian 16-bit words; chip-specific variants reorder, drop or add words. The package
 * builders read the connection mode from the SelectedEquipmentManager singleton on every call.
 * Small and UDP get PackageRequestV4 with a tag and offset, while USB and MultCard get
 * PackageRequestV3 with an absolute scan-board address. The destination area follows the chip
 * plugin's VsFreqVersion: per-slot areas from the static StartAddr/AddrInterval fields, or
 * frequency-based offsets from GetScanAddr2. RegisterTo02Address and
 * AnalysisChipRelatedDataToRegister write and read the same six fixed offsets of one buffer.
 */
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Log;
using Common.Public.Enums;
using FourthGenProtocolLib;
using Newtonsoft.Json.Linq;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using ProtocalLibComomon;
using BRARARIO.ControllerMode.Equipment;
using Singleton;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ThirdGenProtocolLib;

namespace ChipCommon.Helper
{
    /// <summary>
    /// Holds only static members. The public static address fields are the shared state: every
    /// address helper reads them, so changing one moves every address computed afterwards.
    /// </summary>
    public class ChipRegisterHelper
    {
        /// <summary>
        /// Stride between per-slot areas: slot n starts n * 0x10000 past StartAddr in GetScanAddr,
        /// and past 0x400 in the Small/UDP V3 offsets.
        /// </summary>
        public static uint AddrInterval = 0x10000;
        /// <summary>
        /// Base of the per-slot areas used by GetScanAddr and GetScanAddr2_1. The Small/UDP V3
        /// branches use 0x400, which matches the low bits of this base.
        /// </summary>
        public static uint StartAddr = 0x37000400;
        /// <summary>
        /// Base added to GetScanAddr2's frequency offset for V2 on USB/MultCard. The Small/UDP V2
        /// branches add 0x800 instead, which matches the low bits of this value.
        /// </summary>
        public static uint StartAddr2 = 0x37000800;

        /// <summary>
        /// Offsets for the frequencies this table knows. They rise by 0x2800 per entry in ascending
        /// key order, and GetScanAddr2 continues that spacing from 0x1e000 (one step past 240's
        /// 0x1b800) for frequencies outside the table. Keys are compared as floats with FixedValue,
        /// so only an exact value matches.
        /// </summary>
        private static Dictionary<int, uint> FrequencyAddressOffsetMapping = new Dictionary<int, uint>()
        {
            {24,0x00000000 },
            {25,0x00002800 },
            {30,0x00005000 },
            {48,0x00007800 },
            {50,0x0000a000 },
            {60,0x0000c800 },
            {72,0x0000f000 },
            {75,0x00011800 },
            {100,0x00014000 },
            {120,0x00016800 },
            {144,0x00019000 },
            {240,0x0001b800 },
        };

        /// <summary>
        /// Start of slot selcetIndex: StartAddr + selcetIndex * AddrInterval. For example, index 2
        /// gives 0x37000400 + 0x20000 = 0x37020400. int times uint is computed as long and then
        /// cast back to uint.
        /// </summary>
        public static uint GetScanAddr(int selcetIndex)
        {
            return (uint)(StartAddr + selcetIndex * AddrInterval);
        }

        public static uint GetScanAddr(int selcetIndex, int start)
        {
            return (uint)(StartAddr + selcetIndex * AddrInterval);
        }

        /// <summary>
        /// 频率补偿地址
        /// </summary>
        /// <returns></returns>
        public static uint GetScanAddr2(IChipCommon chipCommon, int index = -1)
        {
            // Stays 0 when the index is not inside FrequencyDefaults or the list is null. 0 is
            // also the offset of the 24 entry.
            uint addr = 0u;
            // The default of -1 means the currently selected slot. GetPackages2 passes its own
            // list index so that each list gets its own frequency's offset.
            index = index < 0 ? chipCommon.SelectIndex : index;
            if (chipCommon.FrequencyDefaults?.Count > index && chipCommon.FrequencyDefaults != null)
            {
                // Float copies of the table keys, so they can be compared directly with FixedValue
                // in Contains and FindIndex.
                var listKeys = new List<float>();
                foreach (var key in FrequencyAddressOffsetMapping.Keys)
                {
                    listKeys.Add(key);
                }

                // The frequencies missing from the table, sorted ascending; an unmapped
                // frequency's rank here decides its offset. For example, defaults {60, 90, 200}:
                // only 90 and 200 are unmapped, giving 90 rank 0 and 200 rank 1.
                var defaultValue = chipCommon.FrequencyDefaults.Where(item => !listKeys.Contains(item.FixedValue));
                var lsitDefaults = defaultValue.OrderBy(t => t.FixedValue).ToList();
                var selectFrequencyValue = chipCommon.FrequencyDefaults[index];
                // Only used as a found/not-found test. A non-negative result means the frequency
                // is one of the table keys.
                var indexk = listKeys.FindIndex(c => c == selectFrequencyValue.FixedValue);

                if (indexk >= 0)
                {
                    // FixedValue equals a key exactly on this path, so the int cast recovers that
                    // key for the dictionary lookup.
                    addr = FrequencyAddressOffsetMapping[(int)selectFrequencyValue.FixedValue];
                }
                else
                {
                    // FindIndex returns the first match, so a frequency listed twice in
                    // FrequencyDefaults gets the same rank and therefore the same offset.
                    var tindex = lsitDefaults.FindIndex(c => c.FixedValue == selectFrequencyValue.FixedValue);
                    if (tindex >= 0)
                    {
                        // Unmapped frequencies follow the table with the same 0x2800 spacing.
                        // Continuing the example: 90 gets 0x1e000 and 200 gets 0x1e000 + 0x2800 =
                        // 0x20800.
                        addr = (uint)(0x0001e000 + tindex * 0x2800);
                    }
                    else
                    {
                        addr = 0x0001e000;
                    }
                }
            }
            return addr;
        }

        /// <summary>
        /// 获取一组寄存器包
        /// </summary>
        /// <param name="register"></param>
        /// <returns></returns>
        public static IPackage Get02AddressGroupPackage(Model.Register register, uint addrOffset)
        {
            // A null register produces no package, so callers must handle a null result.
            if (register == null)
            {
                return null;
            }

            // A single register always encodes to 8 bytes: R, G, B and V as little-endian words.
            var data = GetSpecialGroupBytes(new List<Model.Register>() { register });
            if (data == null || data.Length == 0)
            {
                return null;
            }
            var tempData = new byte[data.Length];

            // From offset 0x158 up, the area holds 6-byte records (see RegisterTo02Address), so
            // the copy below drops the V word. Lower offsets keep all 8 bytes.
            if (addrOffset >= 0x158)
            {
                tempData = new byte[6];
            }
            Array.Copy(data, tempData, tempData.Length);

            IPackage rponse = null;
            // The mode is read fresh on every call. A mode outside the four handled cases leaves
            // the result null.
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    // Small/UDP address the area by tag 0xa0 and a relative offset. USB/MultCard
                    // use the absolute address 0x02000000 + offset; for example, 0x8d becomes
                    // 0x0200008d.
                    rponse = new PackageRequestV4 { DataFour = tempData, TagAddr = 0xa0, Offset = (int)addrOffset };
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                    rponse = new PackageRequestV3 { DataThree = tempData, ScanboardAddr = 0x02000000 + addrOffset };
                    break;

            }

            return rponse;
        }



        /// <summary>
        /// 获取一组寄存器包
        /// </summary>
        /// <param name="registerList"></param>
        /// <returns></returns>
        public static IPackage GetSpecialGroupPackage(List<Model.Register> registerList, IChipCommon chipCommon)
        {
            // Encodes every register as 8 bytes, then picks one destination from the connection
            // mode and the plugin's VsFreqVersion.
            var ss = GetSpecialGroupBytes(registerList);
            IPackage rponse = null;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    // V3 targets the selected slot, V2 the frequency-based area, and any other
                    // version, including V4, the common area (tag 0x1c or 0x1b000000).
                    if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V3)
                    {
                        // Relative form of GetScanAddr. For example, SelectIndex 1 gives 0x400 +
                        // 0x10000 = 0x10400.
                        rponse = new PackageRequestV4 { DataFour = ss, TagAddr = 0xa2, Offset = (int)(0x400 + chipCommon.SelectIndex * AddrInterval) };
                    }
                    else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V2)
                    {
                        // Relative form of GetScanAddr2 + StartAddr2. For example, a selected
                        // frequency of 25 gives 0x2800 + 0x800 = 0x3000.
                        rponse = new PackageRequestV4 { DataFour = ss, TagAddr = 0xa9, Offset = (int)(GetScanAddr2(chipCommon) + 0x800) };
                    }
                    else
                    {
                        // No Offset is set for the common area, so it keeps whatever default
                        // PackageRequestV4 has.
                        rponse = new PackageRequestV4 { DataFour = ss, TagAddr = 0x1c };
                    }
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                    if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V3)
                    {
                        // The USB/MultCard branches build the same destinations as the Small/UDP
                        // ones above, but as absolute addresses through GetScanAddr and
                        // StartAddr2.
                        rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = GetScanAddr(chipCommon.SelectIndex) };
                    }
                    else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V2)
                    {
                        rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = GetScanAddr2(chipCommon) + StartAddr2 };

                    }
                    else
                    {
                        rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = 0x1b000000 };
                    }
                    break;

            }

            return rponse;
        }

        /// <summary>
        /// Unlike GetSpecialGroupPackage, this version also appends the common-area package after
        /// the slot package. The list therefore holds two packages for V2/V3 and one for other
        /// versions, in slot-then-common order. It is empty for an unhandled mode.
        /// </summary>
        public static List<IPackage> GetSpecialGroupPackageTest(List<Model.Register> registerList, IChipCommon chipCommon)
        {
            var ss = GetSpecialGroupBytes(registerList);
            IPackage rponse = null;
            List<IPackage> list = new List<IPackage>();
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V3)
                    {
                        rponse = new PackageRequestV4 { DataFour = ss, TagAddr = 0xa2, Offset = (int)(0x400 + chipCommon.SelectIndex * AddrInterval) };
                        list.Add(rponse);
                    }
                    else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V2)
                    {
                        rponse = new PackageRequestV4 { DataFour = ss, TagAddr = 0xa9, Offset = (int)(GetScanAddr2(chipCommon) + 0x800) };
                        list.Add(rponse);
                    }
                    // Runs for every version. This is where the common area gets the same data as
                    // the slot.
                    rponse = new PackageRequestV4 { DataFour = ss, TagAddr = 0x1c };
                    list.Add(rponse);

                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                    if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V3)
                    {
                        list.Add(new PackageRequestV3 { DataThree = ss, ScanboardAddr = GetScanAddr(chipCommon.SelectIndex) });
                    }
                    else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V2)
                    {
                        list.Add(new PackageRequestV3 { DataThree = ss, ScanboardAddr = GetScanAddr2(chipCommon) + StartAddr2 });
                    }

                    // Same common-area write as the Small/UDP branch, as an absolute address.
                    rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = 0x1b000000 };
                    list.Add(rponse);
                    break;

            }
            return list;
        }



        /// <summary>
        /// Builds a fresh list; the packages come from GetPackages, in its fixed order.
        /// </summary>
        public static List<IPackage> GetSpecialNormalGroupPackages(List<Model.Register> registerList, IChipCommon chipCommon)
        {
            var data = GetSpecialGroupBytes(registerList);
            List<IPackage> listPackage = new List<IPackage>();

            GetPackages(chipCommon, data, listPackage);

            return listPackage;
        }



        /// <summary>
        /// Appends to the caller's list and returns that same instance, so several calls can build
        /// up one package sequence.
        /// </summary>
        public static List<IPackage> GetSpecialNormalGroupPackages2_1(List<Model.Register> registerList, IChipCommon chipCommon, List<IPackage> listPackage)
        {
            var data = GetSpecialGroupBytes(registerList);

            GetPackages(chipCommon, data, listPackage);

            return listPackage;
        }
        /// <summary>
        /// A list's position in the array is used as its frequency slot index: element 0 goes to
        /// slot 0, element 1 to slot 1, and so on.
        /// </summary>
        public static List<IPackage> GetSpecialNormalGroupPackages2_1(List<Model.Register>[] registerLists, IChipCommon chipCommon, List<IPackage> listPackage)
        {

            var index = 0;
            foreach (var item in registerLists)
            {
                var data = GetSpecialGroupBytes(item);

                GetPackages2(chipCommon, data, listPackage, index);
                index++;
            }
            return listPackage;
        }
        /// <summary>
        /// All four connection modes get PackageRequestV3 here, including Small and UDP. Other
        /// modes add nothing.
        /// </summary>
        private static void GetPackages(IChipCommon chipCommon, byte[] data, List<IPackage> listPackage)
        {
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    {
                        //所有板子读寄存器地址到对应区域，防止其它的逆向读出来数据到一起
                        listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = 0x1b000000 });
                        // The first two packages write the same data to two fixed areas before any
                        // version-specific slot package. GetPackages2 never writes the 0x37200e80
                        // area.
                        listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = 0x37200e80 });

                        if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V3)
                        {
                            // For example, 150 registers make 1200 bytes: the first 1024 go to
                            // GetScanAddr(SelectIndex) and the remaining 176 go 0x2000 past it.
                            if (data.Length > 1024)//大于128个寄存器，需要分两次送
                            {
                                var tempdata = new byte[1024];
                                Array.Copy(data, tempdata, 1024);
                                listPackage.Add(new PackageRequestV3 { DataThree = tempdata, ScanboardAddr = GetScanAddr(chipCommon.SelectIndex) });
                                tempdata = new byte[data.Length - 1024];
                                Array.Copy(data, 1024, tempdata, 0, data.Length - 1024);
                                // Only one split is made, so any data past 2048 bytes still
                                // travels in this second chunk.
                                listPackage.Add(new PackageRequestV3 { DataThree = tempdata, ScanboardAddr = GetScanAddr(chipCommon.SelectIndex) + 0x2000 });
                            }
                            else
                            {
                                listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = GetScanAddr(chipCommon.SelectIndex) });
                            }
                        }
                        else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V2)
                            listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = GetScanAddr2(chipCommon) + StartAddr2 });
                        else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V4)
                            listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = GetScanAddr2_1(chipCommon.SelectIndex) });
                    }
                    break;
            }
        }
        /// <summary>
        /// registerLists are indexed per frequency slot. Only the list whose index equals
        /// SelectIndex also goes to the 0x1b000000 area; each list goes to its own slot.
        /// </summary>
        private static void GetPackages2(IChipCommon chipCommon, byte[] data, List<IPackage> listPackage, int index)
        {
            // Small/UDP use PackageRequestV4. For V4 or any other version, the only package added
            // here is the tag 0x1c one.
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V3)
                    {
                        // On Small/UDP every list is also written to tag 0x1c.
                        listPackage.Add(new PackageRequestV4 { DataFour = data, TagAddr = 0xa2, Offset = (int)(0x400 + index * AddrInterval) });
                    }
                    else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V2)
                    {
                        // Passes the list index, so this list is placed at its own frequency's
                        // offset rather than the selected one's.
                        listPackage.Add(new PackageRequestV4 { DataFour = data, TagAddr = 0xa9, Offset = (int)(GetScanAddr2(chipCommon, index) + 0x800) });
                    }
                    listPackage.Add(new PackageRequestV4 { DataFour = data, TagAddr = 0x1c });
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                    //所有板子读寄存器地址到对应区域，防止其它的逆向读出来数据到一起
                    if (chipCommon.SelectIndex == index)
                        listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = 0x1b000000 });
                    // The USB/MultCard slot packages use index where GetPackages uses SelectIndex.
                    // Otherwise they follow the same version rules.
                    if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V3)
                    {
                        // Same 1024-byte split as in GetPackages, with the second chunk placed
                        // 0x2000 past slot index's start.
                        if (data.Length > 1024)//大于128个寄存器，需要分两次送
                        {
                            var tempdata = new byte[1024];
                            Array.Copy(data, tempdata, 1024);
                            listPackage.Add(new PackageRequestV3 { DataThree = tempdata, ScanboardAddr = GetScanAddr(index) });
                            tempdata = new byte[data.Length - 1024];
                            Array.Copy(data, 1024, tempdata, 0, data.Length - 1024);
                            listPackage.Add(new PackageRequestV3 { DataThree = tempdata, ScanboardAddr = GetScanAddr(index) + 0x2000 });
                        }
                        else
                        {
                            listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = GetScanAddr(index) });
                        }
                    }
                    else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V2)
                        listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = GetScanAddr2(chipCommon, index) + StartAddr2 });
                    else if (chipCommon.ChipPlugin.VsFreqVersion == FreVerionEnum.V4)
                        listPackage.Add(new PackageRequestV3 { DataThree = data, ScanboardAddr = GetScanAddr2_1(index) });
                    break;
            }
        }
        /// <summary>
        /// Sends 6-byte records without the V word, then appends one trailing command after all
        /// data packages, so that command is last in the sequence.
        /// </summary>
        public static List<IPackage> GetSpecialGroupPackages(List<Model.Register> registerList, IChipCommon chipCommon)
        {
            // With 6-byte records, the 1024-byte split in GetPackages falls after 170 whole
            // registers and the first 4 bytes of the 171st.
            var data = GetSpecialGroupBytesOfSixRegister(registerList);


            List<IPackage> listPackage = new List<IPackage>();
            GetPackages(chipCommon, data, listPackage);

            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    // Small/UDP form of the trailing command: payload {0x01, 0x00} on tag 0x94
                    // with Offset -1.
                    listPackage.Add(new PackageRequestV4 { DataFour = new byte[] { 0x01, 0x00 }, TagAddr = 0x94, Offset = -1 });
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                    // USB/MultCard form: a single 0x01 byte written to 0x01000090.
                    listPackage.Add(new PackageRequestV3 { DataThree = new byte[] { 0x01 }, ScanboardAddr = 0x01000090 });
                    break;
            }
            return listPackage;
        }
        /// <summary>
        /// Builds a one-byte zero payload with SleepTime 1200 for the current mode. It returns null
        /// when the mode is not one of the four handled cases.
        /// </summary>
        public static IPackage GetFramChage()
        {
            IPackage rponse = null;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    rponse = new PackageRequestV4 { DataFour = new byte[1], TagAddr = 0xa3, Offset = -1, SleepTime = 1200 };
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                    rponse = new PackageRequestV3 { DataThree = new byte[1], ScanboardAddr = 0x010000c1, SleepTime = 1200 };
                    break;
            }
            return rponse;
        }

        /// <summary>
        /// Slot start for V4: the stride is 0x2000 instead of AddrInterval. For example, index 3
        /// gives 0x37000400 + 0x6000 = 0x37006400.
        /// </summary>
        public static uint GetScanAddr2_1(int selcetIndex)
        {

            return (uint)(StartAddr + (selcetIndex) * 0x2000);
        }

        /// <summary>
        /// 获取一组寄存器包
        /// </summary>
        /// <param name="registerList"></param>
        /// <returns></returns>
        public static IPackage GetSpecialGroupPackage(List<Model.Register> registerList)
        {
            // Writes only to the common area: tag 0x1c, or 0x1b000000. There is no version check
            // and no slot package.
            var ss = GetSpecialGroupBytes(registerList);
            IPackage rponse = null;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    rponse = new PackageRequestV4 { DataFour = ss, TagAddr = 0x1c };
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                    rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = 0x1b000000 };
                    break;

            }

            return rponse;
        }

        /// <summary>
        /// The caller supplies both destinations; the connection mode decides whether address or
        /// tag/offset is used. A rejected start/end range makes the byte helper return null, and
        /// that null becomes the payload.
        /// </summary>
        public static IPackage GetSpecialGroupPackage(List<Model.Register> registerList, int start, int end, uint address, uint tag, int offset)
        {
            var ss = GetSpecialGroupBytes(registerList, start, end);
            IPackage rponse = null;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    rponse = new PackageRequestV4 { DataFour = ss, TagAddr = tag, Offset = offset };
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                    rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = address };
                    break;

            }

            return rponse;
        }

        public static IPackage GetSpecialGroupPackage(List<Model.Register> registerList, uint address, uint tag, int offset)
        {
            // Encodes the whole list as 8-byte records before wrapping it for the current mode.
            var ss = GetSpecialGroupBytes(registerList);
            IPackage rponse = null;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    rponse = new PackageRequestV4 { DataFour = ss, TagAddr = tag, Offset = offset };
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                    rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = address };
                    break;

            }

            return rponse;
        }


        /// <summary>
        /// The bytes are sent exactly as given; no register encoding takes place.
        /// </summary>
        public static IPackage GetSpecialGroupPackage(byte[] data, uint address, uint tag, int offset)
        {
            IPackage rponse = null;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    rponse = new PackageRequestV4 { DataFour = data, TagAddr = tag, Offset = offset };
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                    rponse = new PackageRequestV3 { DataThree = data, ScanboardAddr = address };
                    break;

            }

            return rponse;
        }

        /// <summary>
        /// Builds one 8-byte record. Bytes 6 and 7 stay zero because V is not copied.
        /// </summary>
        public static IPackage GetSpecialGroupPackage(Model.Register reg, uint address, uint tag, int offset)
        {
            byte[] ss = new byte[8];
            ss[0] = (byte)(reg.R & 0xff);
            ss[1] = (byte)((reg.R & 0xff00) >> 8);
            ss[2] = (byte)(reg.G & 0xff);
            ss[3] = (byte)((reg.G & 0xff00) >> 8);
            ss[4] = (byte)(reg.B & 0xff);
            ss[5] = (byte)((reg.B & 0xff00) >> 8);
            IPackage rponse = null;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.Small:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.UDP:
                    rponse = new PackageRequestV4 { DataFour = ss, TagAddr = tag, Offset = offset };
                    break;
                case BRARARIO.ControllerMode.EquipmentConnectionMode.USB:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.MultCard:
                    rponse = new PackageRequestV3 { DataThree = ss, ScanboardAddr = address };
                    break;

            }

            return rponse;

        }

        #region Private Method

        /// <summary>
        /// 8 bytes per register: R, G, B, V, each as its low 16 bits in little-endian order. For
        /// example, R = 0x1234 gives bytes 0x34, 0x12. An empty list gives an empty array, and a
        /// null list throws on Count.
        /// </summary>
        public static byte[] GetSpecialGroupBytes(List<Model.Register> registerList)
        {
            byte[] data = new byte[registerList.Count * 8];
            for (int i = 0; i < registerList.Count; i++)
            {
                data[i * 8] = (byte)(registerList[i].R & 0xff);
                data[i * 8 + 1] = (byte)((registerList[i].R & 0xff00) >> 8);
                data[i * 8 + 2] = (byte)(registerList[i].G & 0xff);
                data[i * 8 + 3] = (byte)((registerList[i].G & 0xff00) >> 8);
                data[i * 8 + 4] = (byte)(registerList[i].B & 0xff);
                data[i * 8 + 5] = (byte)((registerList[i].B & 0xff00) >> 8);
                data[i * 8 + 6] = (byte)(registerList[i].V & 0xff);
                data[i * 8 + 7] = (byte)((registerList[i].V & 0xff00) >> 8);
            }
            return data;
        }

        /// <summary>
        /// Same layout as GetSpecialGroupBytes minus the V word, so each record is 6 bytes and
        /// record i starts at i * 6.
        /// </summary>
        public static byte[] GetSpecialGroupBytesOfSixRegister(List<Model.Register> registerList)
        {
            byte[] data = new byte[registerList.Count * 6];
            for (int i = 0; i < registerList.Count; i++)
            {
                data[i * 6] = (byte)(registerList[i].R & 0xff);
                data[i * 6 + 1] = (byte)((registerList[i].R & 0xff00) >> 8);
                data[i * 6 + 2] = (byte)(registerList[i].G & 0xff);
                data[i * 6 + 3] = (byte)((registerList[i].G & 0xff00) >> 8);
                data[i * 6 + 4] = (byte)(registerList[i].B & 0xff);
                data[i * 6 + 5] = (byte)((registerList[i].B & 0xff00) >> 8);
            }
            return data;
        }

        public static byte[] GetSpecialGroupBytes(List<Model.Register> registerList, int start, int end)
        {
            // Accepts 0 <= start <= end <= Count; anything else returns null. For example, with 10
            // registers, start 2 and end 5 give an 80-byte array in which only bytes 16-21, 24-29
            // and 32-37 are filled.
            if (!((start >= 0 && end <= registerList.Count && start <= end)) || end < 0)
                return null;
            // The array is sized for the whole list, not just the range, so each register keeps
            // its own position. Records outside the range, and the V bytes of every record, stay
            // zero.
            byte[] data = new byte[registerList.Count * 8];
            for (int i = start; i < end; i++)
            {
                data[i * 8] = (byte)(registerList[i].R & 0xff);
                data[i * 8 + 1] = (byte)((registerList[i].R & 0xff00) >> 8);
                data[i * 8 + 2] = (byte)(registerList[i].G & 0xff);
                data[i * 8 + 3] = (byte)((registerList[i].G & 0xff00) >> 8);
                data[i * 8 + 4] = (byte)(registerList[i].B & 0xff);
                data[i * 8 + 5] = (byte)((registerList[i].B & 0xff00) >> 8);
            }
            return data;
        }

        public static byte[] GetOneGroupBytes(int regiseteIndex, List<Model.Register> registers)
        {
            // An index past the end, or a null list, returns null instead of throwing.
            if (registers == null || regiseteIndex > registers.Count - 1)
                return null;
            byte[] data = new byte[8];
            // The byte casts keep only the low 8 bits, so this gives the same little-endian R, G,
            // B, V layout as the masked version.
            data[0] = (byte)(registers[regiseteIndex].R);
            data[1] = (byte)(registers[regiseteIndex].R >> 8);
            data[2] = (byte)(registers[regiseteIndex].G);
            data[3] = (byte)(registers[regiseteIndex].G >> 8);
            data[4] = (byte)(registers[regiseteIndex].B);
            data[5] = (byte)(registers[regiseteIndex].B >> 8);
            data[6] = (byte)(registers[regiseteIndex].V);
            data[7] = (byte)(registers[regiseteIndex].V >> 8);
            return data;
        }

        public static byte[] GetOneGroupBytes(int regiseteIndex, RegValueGroup[] registers)
        {
            // Same 8-byte layout, with VRed as the fourth word.
            if (registers == null || regiseteIndex > registers.Length - 1)
                return null;
            byte[] data = new byte[8];
            data[0] = (byte)(registers[regiseteIndex].Red);
            data[1] = (byte)(registers[regiseteIndex].Red >> 8);
            data[2] = (byte)(registers[regiseteIndex].Green);
            data[3] = (byte)(registers[regiseteIndex].Green >> 8);
            data[4] = (byte)(registers[regiseteIndex].Blue);
            data[5] = (byte)(registers[regiseteIndex].Blue >> 8);
            data[6] = (byte)(registers[regiseteIndex].VRed);
            data[7] = (byte)(registers[regiseteIndex].VRed >> 8);
            return data;
        }

        /// <summary>
        /// One 8-byte framed word per group, built by GetSendDataBytes with the group index as the
        /// register address. Null, empty or missing groups return null.
        /// </summary>
        public static byte[] GetICND2076CroupsBytes(ReceiverCard scanboard)
        {
            if (scanboard == null || scanboard.ConstData.ChipRegisterGroups == null || scanboard.ConstData.ChipRegisterGroups.Length == 0)
                return null;
            var reg = scanboard.ConstData.ChipRegisterGroups;
            byte[] data = new byte[reg.Length * 8];
            for (int i = 0; i < reg.Length; i++)
            {
                // GetValue packs Red, Green and Blue into one number, which GetSendDataBytes
                // unpacks again into words with the index and checksum added.
                var regvalue = GetSendDataBytes(i, GetValue(reg[i]));
                Array.Copy(regvalue, 0, data, i * 8, regvalue.Length);
            }
            return data;
        }

        /// <summary>
        /// Produces 5 records (40 bytes) from groups 2, 3, 4, 5 and 8; groups 0, 1, 6 and 7 are
        /// never written. The fifth record comes from group 8 or from group 2, depending on the
        /// test below. The code needs at least nine groups.
        /// </summary>
        public static byte[] GetMY9758ACroupsBytes(ReceiverCard scanboard)
        {
            int specialStart = 2;
            int specialRegCount = 4;
            // (9 - 4) * 8 = 40 bytes, one 8-byte record for each of the five groups visited.
            byte[] regvalue = new byte[(9 - specialRegCount) * 8];
            // When UIntOperation.GetBitsValue(group 6 Blue, 15, 8) is non-zero, Part1 fills the
            // fifth record from group 8. Otherwise Part2 fills it from group 2.
            if (UIntOperation.GetBitsValue(scanboard.ConstData.ChipRegisterGroups[6].Blue, 15, 8) != 0)
            {
                // The loop visits i = 2, 3, 4, 5 and 8. Groups 2-5 become records 0-3 (i -
                // specialStart), and i = 8 becomes record 4 (i - specialRegCount).
                for (int i = specialStart; i < 9; i++)
                {
                    if (i == 6 || i == 7)
                        continue;
                    JudgeGetSpecialGroupBytesPart1(scanboard.ConstData, specialStart, specialRegCount, regvalue, i);
                }
            }
            else
            {
                for (int i = specialStart; i < 9; i++)
                {
                    if (i == 6 || i == 7)
                        continue;
                    JudgeGetSpecialGroupBytesPart2(scanboard.ConstData, specialStart, specialRegCount, regvalue, i);
                }
            }
            return regvalue;
        }


        /// <summary>
        /// Records are in group order, except that groups 0 and 1 swap places. Each record holds
        /// Red, Green, Blue and VRed as little-endian words. Null or empty groups return null.
        /// </summary>
        public static byte[] GetMBI5864CroupsBytes(ReceiverCard scanboard)
        {

            if (scanboard == null || scanboard.ConstData.ChipRegisterGroups == null || scanboard.ConstData.ChipRegisterGroups.Length == 0)
                return null;
            var reg = scanboard.ConstData.ChipRegisterGroups;
            byte[] data = new byte[reg.Length * 8];
            for (int i = 0; i < scanboard.ConstData.ChipRegisterGroups.Length; i++)
            {
                // 1 - i maps group 0 to record 1 and group 1 to record 0.
                if (i == 0 || i == 1)
                {
                    data[(1 - i) * 8] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].Red & 0xFF);
                    data[(1 - i) * 8 + 1] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].Red >> 8) & 0xFF);
                    data[(1 - i) * 8 + 2] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].Green & 0xFF);
                    data[(1 - i) * 8 + 3] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].Green >> 8) & 0xFF);
                    data[(1 - i) * 8 + 4] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].Blue & 0xFF);
                    data[(1 - i) * 8 + 5] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].Blue >> 8) & 0xFF);
                    data[(1 - i) * 8 + 6] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].VRed & 0xFF);
                    data[(1 - i) * 8 + 7] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].VRed >> 8) & 0xFF);
                }
                else
                {
                    data[(i) * 8] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].Red & 0xFF);
                    data[(i) * 8 + 1] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].Red >> 8) & 0xFF);
                    data[(i) * 8 + 2] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].Green & 0xFF);
                    data[(i) * 8 + 3] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].Green >> 8) & 0xFF);
                    data[(i) * 8 + 4] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].Blue & 0xFF);
                    data[(i) * 8 + 5] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].Blue >> 8) & 0xFF);
                    data[(i) * 8 + 6] = (byte)(scanboard.ConstData.ChipRegisterGroups[i].VRed & 0xFF);
                    data[(i) * 8 + 7] = (byte)((scanboard.ConstData.ChipRegisterGroups[i].VRed >> 8) & 0xFF);
                }

            }
            return data;
        }



        /// <summary>
        /// Fills one record for index i. For i = 8 it writes group 2 into record 4, so group 2
        /// appears both in record 0 and in record 4.
        /// </summary>
        private static void JudgeGetSpecialGroupBytesPart2(ReceiverCardConstData receiverConstData, int specialStart, int specialRegCount, byte[] regvalue, int i)
        {
            if (i == 8)
            {
                regvalue[(i - specialRegCount) * 8] = (byte)receiverConstData.ChipRegisterGroups[2].Red;
                regvalue[(i - specialRegCount) * 8 + 1] = (byte)(receiverConstData.ChipRegisterGroups[2].Red >> 8);
                regvalue[(i - specialRegCount) * 8 + 2] = (byte)receiverConstData.ChipRegisterGroups[2].Green;
                regvalue[(i - specialRegCount) * 8 + 3] = (byte)(receiverConstData.ChipRegisterGroups[2].Green >> 8);
                regvalue[(i - specialRegCount) * 8 + 4] = (byte)receiverConstData.ChipRegisterGroups[2].Blue;
                regvalue[(i - specialRegCount) * 8 + 5] = (byte)(receiverConstData.ChipRegisterGroups[2].Blue >> 8);
                regvalue[(i - specialRegCount) * 8 + 6] = (byte)receiverConstData.ChipRegisterGroups[2].VRed;
                regvalue[(i - specialRegCount) * 8 + 7] = (byte)(receiverConstData.ChipRegisterGroups[2].VRed >> 8);
            }
            else
            {
                regvalue[(i - specialStart) * 8] = (byte)receiverConstData.ChipRegisterGroups[i].Red;
                regvalue[(i - specialStart) * 8 + 1] = (byte)(receiverConstData.ChipRegisterGroups[i].Red >> 8);
                regvalue[(i - specialStart) * 8 + 2] = (byte)receiverConstData.ChipRegisterGroups[i].Green;
                regvalue[(i - specialStart) * 8 + 3] = (byte)(receiverConstData.ChipRegisterGroups[i].Green >> 8);
                regvalue[(i - specialStart) * 8 + 4] = (byte)receiverConstData.ChipRegisterGroups[i].Blue;
                regvalue[(i - specialStart) * 8 + 5] = (byte)(receiverConstData.ChipRegisterGroups[i].Blue >> 8);
                regvalue[(i - specialStart) * 8 + 6] = (byte)receiverConstData.ChipRegisterGroups[i].VRed;
                regvalue[(i - specialStart) * 8 + 7] = (byte)(receiverConstData.ChipRegisterGroups[i].VRed >> 8);
            }
        }

        /// <summary>
        /// Fills one record for index i. For i = 8 it writes group 8 itself into record 4; other
        /// indices go to record i - specialStart.
        /// </summary>
        private static void JudgeGetSpecialGroupBytesPart1(ReceiverCardConstData receiverConstData, int specialStart, int specialRegCount, byte[] regvalue, int i)
        {
            if (i == 8)
            {
                regvalue[(i - specialRegCount) * 8] = (byte)receiverConstData.ChipRegisterGroups[i].Red;
                regvalue[(i - specialRegCount) * 8 + 1] = (byte)(receiverConstData.ChipRegisterGroups[i].Red >> 8);
                regvalue[(i - specialRegCount) * 8 + 2] = (byte)receiverConstData.ChipRegisterGroups[i].Green;
                regvalue[(i - specialRegCount) * 8 + 3] = (byte)(receiverConstData.ChipRegisterGroups[i].Green >> 8);
                regvalue[(i - specialRegCount) * 8 + 4] = (byte)receiverConstData.ChipRegisterGroups[i].Blue;
                regvalue[(i - specialRegCount) * 8 + 5] = (byte)(receiverConstData.ChipRegisterGroups[i].Blue >> 8);
                regvalue[(i - specialRegCount) * 8 + 6] = (byte)receiverConstData.ChipRegisterGroups[i].VRed;
                regvalue[(i - specialRegCount) * 8 + 7] = (byte)(receiverConstData.ChipRegisterGroups[i].VRed >> 8);
            }
            else
            {
                regvalue[(i - specialStart) * 8] = (byte)receiverConstData.ChipRegisterGroups[i].Red;
                regvalue[(i - specialStart) * 8 + 1] = (byte)(receiverConstData.ChipRegisterGroups[i].Red >> 8);
                regvalue[(i - specialStart) * 8 + 2] = (byte)receiverConstData.ChipRegisterGroups[i].Green;
                regvalue[(i - specialStart) * 8 + 3] = (byte)(receiverConstData.ChipRegisterGroups[i].Green >> 8);
                regvalue[(i - specialStart) * 8 + 4] = (byte)receiverConstData.ChipRegisterGroups[i].Blue;
                regvalue[(i - specialStart) * 8 + 5] = (byte)(receiverConstData.ChipRegisterGroups[i].Blue >> 8);
                regvalue[(i - specialStart) * 8 + 6] = (byte)receiverConstData.ChipRegisterGroups[i].VRed;
                regvalue[(i - specialStart) * 8 + 7] = (byte)(receiverConstData.ChipRegisterGroups[i].VRed >> 8);
            }
        }

        /// <summary>
        /// Bytes 0-1 hold the top word's low 12 bits, with regAddr's low 4 bits in bits 8-11 and
        /// the top nibble of byte 1 later replaced by a checksum. Bytes 2-3 and 4-5 hold the next
        /// two words, and bytes 6-7 stay zero.
        /// </summary>
        private static byte[] GetSendDataBytes(int regAddr, ulong regData)
        {
            ushort temp;
            byte[] data = new byte[8];

            temp = (ushort)(regData >> 32);
            // Clears bits 8-11 and ORs in the address. The mask on the next line then drops
            // everything above bit 11, so only regAddr's low 4 bits survive.
            temp = (ushort)((temp & 0xf0ff) | (regAddr << 8));
            temp &= 0xfff;
            data[0] = (byte)temp;
            data[1] = (byte)(temp >> 8);

            temp = (ushort)(regData >> 16);
            data[2] = (byte)temp;
            data[3] = (byte)(temp >> 8);

            temp = (ushort)(regData);
            data[4] = (byte)temp;
            data[5] = (byte)(temp >> 8);

            // The checksum is taken while byte 1's top nibble is still zero. For example, Red
            // 0x0015 at index 3 gives bytes 0x15, 0x03, and the checksum is 5^1^3 = 7.
            var checkSum = CaculatrCheckSum(data);

            // Placing the checksum in byte 1's top nibble makes the XOR of all 16 nibbles zero.
            // Continuing the example, byte 1 becomes 0x73.
            data[1] = (byte)((data[1] & 0x0f) | (checkSum << 4));

            return data;
        }


        /// <summary>
        /// XOR of every 4-bit nibble in data, so the result is always 0-15. Null or empty input
        /// returns 0. For example, {0x15, 0x03} gives 7.
        /// </summary>
        public static byte CaculatrCheckSum(byte[] data)
        {
            byte sum = 0;
            if (data == null)
                return sum;
            for (int i = 0; i < data.Length; i++)
            {
                // Folds the low nibble and the high nibble of each byte into the running XOR.
                sum = (byte)((sum) ^ (data[i] & 0x0f) ^ ((data[i] & 0xf0) >> 4));
            }
            return sum;
        }



        /// <summary>
        /// Red goes to bits 32 and up, Green to bits 16 and up, and Blue to the low bits.
        /// GetSendDataBytes cuts each back out as a 16-bit word.
        /// </summary>
        public static UInt64 GetValue(RegValueGroup reg)
        {
            UInt64 data = (((UInt64)reg.Red) << 32)
                          + (((UInt64)reg.Green) << 16)
                          + reg.Blue;
            return data;
        }

        /// <summary>
        /// Writes registers 0 to registerCount - 1 of register[0].Registers at fixed offsets,
        /// stopping at the count. Only register[0] is used, and counts above 6 act as 6. Writing
        /// all six needs data to be at least 0x164 bytes long.
        /// </summary>
        public static void RegisterTo02Address(ref byte[] data, List<RegisterModel> register, int registerCount)
        {
            if (registerCount < 1)
                return;
            var temp = GetOneGroupBytes(0, register[0].Registers);
            // The first four registers go to the non-sequential offsets 0x8d, 0xea, 0x71 and 0xf5,
            // as full 8-byte records.
            Array.Copy(temp, 0, data, 0x8d, temp.Length);

            if (registerCount < 2)
                return;
            var temp2 = GetOneGroupBytes(1, register[0].Registers);
            Array.Copy(temp2, 0, data, 0xea, temp2.Length);

            if (registerCount < 3)
                return;
            var temp3 = GetOneGroupBytes(2, register[0].Registers);
            Array.Copy(temp3, 0, data, 0x71, temp3.Length);

            if (registerCount < 4)
                return;
            var temp4 = GetOneGroupBytes(3, register[0].Registers);
            Array.Copy(temp4, 0, data, 0xf5, temp4.Length);

            if (registerCount < 5)
                return;
            var temp5 = GetOneGroupBytes(4, register[0].Registers);

            // From 0x158 on, the records are 6 bytes without V, so 0x158 + 6 = 0x15e is the next
            // record. Get02AddressGroupPackage trims to 6 bytes at these offsets.
            Array.Copy(temp5, 0, data, 0x158, 6);

            if (registerCount < 6)
                return;
            var temp6 = GetOneGroupBytes(5, register[0].Registers);

            Array.Copy(temp6, 0, data, 0x15e, 6);

        }

        /// <summary>
        /// Reverse of RegisterTo02Address: reads the same offsets and lengths from Address200Data
        /// into register[0].Registers, in the same order, with the same early stop on
        /// registerCount.
        /// </summary>
        public static void AnalysisChipRelatedDataToRegister(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, List<RegisterModel> register, int registerCount)
        {
            var data = readScanBoardParam.Address200Data;
            byte[] tempData = new byte[8];
            if (registerCount < 1)
                return;
            // tempData is reused for every register. Each copy overwrites the first 8 bytes, or
            // the first 6 bytes for the last two.
            Array.Copy(data, 0x8d, tempData, 0, tempData.Length);
            ReadScanBoardParamHelper.BytesToRegister(tempData, register[0].Registers[0]);

            if (registerCount < 2)
                return;
            Array.Copy(data, 0xea, tempData, 0, tempData.Length);
            ReadScanBoardParamHelper.BytesToRegister(tempData, register[0].Registers[1]);

            if (registerCount < 3)
                return;
            Array.Copy(data, 0x71, tempData, 0, tempData.Length);
            ReadScanBoardParamHelper.BytesToRegister(tempData, register[0].Registers[2]);

            if (registerCount < 4)
                return;
            Array.Copy(data, 0xf5, tempData, 0, tempData.Length);
            ReadScanBoardParamHelper.BytesToRegister(tempData, register[0].Registers[3]);

            if (registerCount < 5)
                return;
            // Only 6 bytes are read here, matching the 6-byte records that RegisterTo02Address
            // writes at 0x158 and 0x15e.
            Array.Copy(data, 0x158, tempData, 0, 6);
            ReadScanBoardParamHelper.BytesToRegister(tempData, register[0].Registers[4]);


            if (registerCount < 6)
                return;
            Array.Copy(data, 0x15e, tempData, 0, 6);
            ReadScanBoardParamHelper.BytesToRegister(tempData, register[0].Registers[5]);

        }

        /// <summary>
        /// 16 bytes per group: an 8-byte header followed by Red, Green, Blue and VRed as
        /// little-endian words. j and i both advance by 8, so group n's header starts at 16 * n and
        /// its data at 16 * n + 8.
        /// </summary>
        public static byte[] GetTBS3267ACroupsBytes(ReceiverCard scanboard)
        {
            byte[] regvalue = new byte[scanboard.ConstData.ChipRegisterGroups.Length * 8 * 2];
            int j = 0;
            int i = 8;
            int count = 0;
            foreach (var reg in scanboard.ConstData.ChipRegisterGroups)
            {
                // Header pattern is (0, n) repeated four times. For example, group 1 gives bytes
                // 16-23 = 00 01 00 01 00 01 00 01. count is cast to byte, so it wraps after 255.
                regvalue[j + i - 8] = 0;
                regvalue[j + i + 1 - 8] = (byte)(count);
                regvalue[j + i + 2 - 8] = 0;
                regvalue[j + i + 3 - 8] = (byte)(count);
                regvalue[j + i + 4 - 8] = 0;
                regvalue[j + i + 5 - 8] = (byte)(count);
                regvalue[j + i + 6 - 8] = 0;
                regvalue[j + i + 7 - 8] = (byte)(count);
                // Data words follow directly after the header, at offset header + 8.
                regvalue[j + i] = (byte)(reg.Red & 0xFF);
                regvalue[j + i + 1] = (byte)((reg.Red >> 8) & 0xFF);

                regvalue[j + i + 2] = (byte)(reg.Green & 0xFF);
                regvalue[j + i + 3] = (byte)((reg.Green >> 8) & 0xFF);

                regvalue[j + i + 4] = (byte)(reg.Blue & 0xFF);
                regvalue[j + i + 5] = (byte)((reg.Blue >> 8) & 0xFF);

                regvalue[j + i + 6] = (byte)(reg.VRed & 0xFF);
                regvalue[j + i + 7] = (byte)((reg.VRed >> 8) & 0xFF);
                j += 8;
                i += 8;
                count++;
            }
            return regvalue;
        }

        /// <summary>
        /// Same 16-byte layout as GetTBS3267ACroupsBytes, except that the header's even bytes are
        /// 0x59 instead of 0.
        /// </summary>
        public static byte[] GetTBS5268ACroupsBytes(ReceiverCard scanboard)
        {
            byte[] regvalue = new byte[scanboard.ConstData.ChipRegisterGroups.Length * 8 * 2];
            int j = 0;
            int i = 8;
            int count = 0;
            foreach (var reg in scanboard.ConstData.ChipRegisterGroups)
            {
                // Header pattern is (0x59, n) four times, with n wrapping after 255.
                regvalue[j + i - 8] = 0x59;
                regvalue[j + i + 1 - 8] = (byte)(count);
                regvalue[j + i + 2 - 8] = 0x59;
                regvalue[j + i + 3 - 8] = (byte)(count);
                regvalue[j + i + 4 - 8] = 0x59;
                regvalue[j + i + 5 - 8] = (byte)(count);
                regvalue[j + i + 6 - 8] = 0x59;
                regvalue[j + i + 7 - 8] = (byte)(count);
                regvalue[j + i] = (byte)(reg.Red & 0xFF);
                regvalue[j + i + 1] = (byte)((reg.Red >> 8) & 0xFF);

                regvalue[j + i + 2] = (byte)(reg.Green & 0xFF);
                regvalue[j + i + 3] = (byte)((reg.Green >> 8) & 0xFF);

                regvalue[j + i + 4] = (byte)(reg.Blue & 0xFF);
                regvalue[j + i + 5] = (byte)((reg.Blue >> 8) & 0xFF);

                regvalue[j + i + 6] = (byte)(reg.VRed & 0xFF);
                regvalue[j + i + 7] = (byte)((reg.VRed >> 8) & 0xFF);
                j += 8;
                i += 8;
                count++;
            }
            return regvalue;
        }

        /// <summary>
        /// Uses only the Red field of groups 0-16, three per register, plus group 0's VRed. It
        /// needs at least 17 groups and returns null otherwise.
        /// </summary>
        public static byte[] GetCFD656AGroupBytes(ReceiverCard scanboard)
        {
            var regs = scanboard.ConstData.ChipRegisterGroups;
            if (regs == null || regs.Length < 17)
                return null;
            // For example, the third register carries groups 6, 7 and 8's Red. The last one
            // carries only groups 15 and 16, with B = 0.
            var regList = new List<Model.Register>()
            {
                new Model.Register(){ R = regs[0].Red, G = regs[1].Red, B = regs[2].Red, V = regs[0].VRed },
                new Model.Register(){ R = regs[3].Red, G = regs[4].Red, B = regs[5].Red, V = 0 },
                new Model.Register(){ R = regs[6].Red, G = regs[7].Red, B = regs[8].Red, V = 0 },
                new Model.Register(){ R = regs[9].Red, G = regs[10].Red, B = regs[11].Red, V = 0 },
                new Model.Register(){ R = regs[12].Red, G = regs[13].Red, B = regs[14].Red, V = 0 },
                new Model.Register(){ R = regs[15].Red, G = regs[16].Red, B = 0, V = 0 }
            };
            // Six registers at 8 bytes each give a 48-byte payload.
            return GetSpecialGroupBytes(regList);
        }

        /// <summary>
        /// One 8-byte record per group: Red's low word, its bitwise complement, two zero bytes,
        /// then VRed's low word. Green and Blue are not written. For some groups, Red's high byte
        /// first comes from a table chosen by the module's serial RGB code.
        /// </summary>
        public static byte[] GetSM16719CroupsBytes(ReceiverCard scanboard)
        {
            var regs = WriteRegisterHelper.CopyRegValueGroup(scanboard.ConstData.ChipRegisterGroups);
            byte[] data = new byte[regs.Length * 8];
            byte serialPacked = 0;
            // serialPacked stays 0 when there is no module info or the code has fewer than 4
            // entries. 0 is not a table key, so no high bytes are replaced.
            if (scanboard.ConstData?.CabinetConstructionInfo?.ModuleInfos != null && scanboard.ConstData.CabinetConstructionInfo.ModuleInfos.Length != 0)
            {
                var serialRGBCode = scanboard.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode;
                if (serialRGBCode != null && serialRGBCode.Length >= 4)
                {
                    // Packs the first four codes at 2 bits each, with entry 0 lowest. For example,
                    // {0, 1, 2, 3} gives 0 | 4 | 32 | 192 = 0xE4, which selects the first table
                    // below.
                    serialPacked = (byte)(serialRGBCode[0] | (serialRGBCode[1] << 2) | (serialRGBCode[2] << 4) | (serialRGBCode[3] << 6));
                }
            }
            byte[] highs;
            bool hasHighTable = TryGetSm16719SerialColorNumHighTable(serialPacked, out highs);
            for (int i = 0; i < regs.Length; i++)
            {
                var reg = regs[i];
                uint red = reg.Red;
                uint vRed = reg.VRed;
                int slot;
                // Only groups 14-19 and 21-23 map to a table slot. Group 20 and all others keep
                // their Red unchanged.
                if (hasHighTable && TryGetSm16719SerialColorNumHighSlot(i, out slot))
                {
                    // Moves the table byte into bits 8-15 so that the merge can replace Red's high
                    // byte.
                    uint highByte = (uint)highs[slot] << 8;
                    red = MergeSm16719RegChannelHighByte(reg.Red, highByte);
                }
                ushort value = (ushort)(red & 0xFFFF);
                // ~ gives the complement of the 16-bit value. For example, 0x1234 gives 0xEDCB, so
                // bytes 0-3 are 34 12 CB ED.
                ushort inverted = (ushort)~value;
                int offset = i * 8;
                data[offset] = (byte)(value & 0xFF);
                data[offset + 1] = (byte)((value >> 8) & 0xFF);
                data[offset + 2] = (byte)(inverted & 0xFF);
                data[offset + 3] = (byte)((inverted >> 8) & 0xFF);
                // Bytes 4 and 5 are always zero in this layout.
                data[offset + 4] = 0;
                data[offset + 5] = 0;
                data[offset + 6] = (byte)(vRed & 0xFF);
                data[offset + 7] = (byte)((vRed >> 8) & 0xFF);
            }
            return data;
        }

        /// <summary>
        /// Six packed codes each have a nine-byte table of high bytes, indexed by the slots from
        /// TryGetSm16719SerialColorNumHighSlot. Any other value returns false with a null table.
        /// </summary>
        private static bool TryGetSm16719SerialColorNumHighTable(byte serialPacked, out byte[] highs9)
        {
            switch (serialPacked)
            {
                case 0xE4:
                    highs9 = new byte[] { 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x17, 0x18, 0x19 };
                    return true;
                case 0xD8:
                    highs9 = new byte[] { 0x10, 0x12, 0x11, 0x13, 0x15, 0x14, 0x17, 0x19, 0x18 };
                    return true;
                case 0xE1:
                    highs9 = new byte[] { 0x11, 0x10, 0x12, 0x14, 0x13, 0x15, 0x18, 0x17, 0x19 };
                    return true;
                case 0xC9:
                    highs9 = new byte[] { 0x11, 0x12, 0x10, 0x14, 0x15, 0x13, 0x18, 0x19, 0x17 };
                    return true;
                case 0xD2:
                    highs9 = new byte[] { 0x12, 0x10, 0x11, 0x15, 0x13, 0x14, 0x19, 0x17, 0x18 };
                    return true;
                case 0xC6:
                    highs9 = new byte[] { 0x12, 0x11, 0x10, 0x15, 0x14, 0x13, 0x19, 0x18, 0x17 };
                    return true;
            }
            highs9 = null;
            return false;
        }

        /// <summary>
        /// Maps groups 14-16 to slots 0-2, 17-19 to slots 3-5 and 21-23 to slots 6-8. For example,
        /// group 22 gives slot 7. Any other index returns false with slot 0.
        /// </summary>
        private static bool TryGetSm16719SerialColorNumHighSlot(int registerIndex, out int slotIndex)
        {
            if (registerIndex >= 14 && registerIndex <= 16)
            {
                slotIndex = registerIndex - 14;
                return true;
            }
            if (registerIndex >= 17 && registerIndex <= 19)
            {
                slotIndex = 3 + (registerIndex - 17);
                return true;
            }
            if (registerIndex >= 21 && registerIndex <= 23)
            {
                slotIndex = 6 + (registerIndex - 21);
                return true;
            }
            slotIndex = 0;
            return false;
        }

        /// <summary>
        /// Keeps every bit of keepLowFrom except bits 8-15, which come from highByteFrom. For
        /// example, 0x12AB with 0x1500 gives 0x15AB.
        /// </summary>
        private static uint MergeSm16719RegChannelHighByte(uint keepLowFrom, uint highByteFrom)
        {
            return (keepLowFrom & 0xFFFF00FF) | (highByteFrom & 0xFF00);
        }
        #endregion Private Method
    }
}
