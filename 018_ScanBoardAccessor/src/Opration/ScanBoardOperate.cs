using System;
using System.Collections.Generic;
using System.Linq;
using ChipCommon.Helper;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SILayer.InternalObject;
using ScanBoardAccessor.CommonMode;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// Gathers what a full parameter send writes to the scan board, and records it as packages.
    /// </summary>
    public class ScanBoardOperate
    {
        /// <summary>
        /// The parts of the 0x02000000 block that are written, as (offset, length); the offset is
        /// also the address offset. Bytes 257 and 258 (0x02000101, 0x02000102) are left out: the
        /// senders drive those control registers themselves.
        /// </summary>
        private static readonly (int Offset, int Length)[] Block02Parts = { (0, 257), (259, 54), (330, 3), (335, 91), (458, 54) };

        public static ScanBoardOperate Instance => Singleton.NormalSingleton<ScanBoardOperate>.Instance;

        /// <summary>
        /// The data of a full send: the 0x02000000 block as group 0, and the card's RAM tables,
        /// of which the card model holds none. The flags select nothing the card model holds.
        /// </summary>
        public AllScanBoardObjectSendParam GetAllScanDBSendData(ReceiverCard card, bool isNCP, bool isSmart = false, bool b4 = false, bool b5 = false)
        {
            return new AllScanBoardObjectSendParam
            {
                GroupDataList = GetGroupDataList(card, false, false, false),
                RamTable = new List<byte[]>(),
            };
        }

        /// <summary>
        /// Records the send data as packages in ThirdGenerationScanBoardAccessorNew: the group-0
        /// block in its written parts. The lists are replaced on every call.
        /// </summary>
        public void ScanDBSendPackageList(AllScanBoardObjectSendParam data, ReceiverCard card, bool isSmart = false, bool b4 = false, bool b5 = false, bool isNCP = false)
        {
            var records = new List<ScanBoardRecordNoSendParams>();
            var block = data?.GroupDataList?.FirstOrDefault()?.Data;
            if (block != null && block.Length >= 512)
            {
                foreach (var (offset, length) in Block02Parts)
                {
                    var part = new byte[length];
                    Array.Copy(block, offset, part, 0, length);
                    records.Add(new ScanBoardRecordNoSendParams { ParamsData = part, ScanBdAddr = 0x02000000u + (uint)offset, DelayMillisecond = 50 });
                }
            }
            var accessor = Singleton.NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance;
            accessor.ScanBoardRecordNoSendParamsList = records;
            // The card model holds no big table (such as the 0x04000000 run-line table).
            accessor.BigDataNoSendParamsList = new List<ScanBoardRecordNoSendParams>();
        }

        /// <summary>
        /// The parameter groups: one group holding the 512-byte 0x02000000 block. The flags
        /// select nothing the card model holds.
        /// </summary>
        public List<GroupData> GetGroupDataList(ReceiverCard card, bool a, bool b, bool c)
        {
            return new List<GroupData> { new GroupData { Data = ReceiverCardOperate.Instance.Scanboard02Data(card) } };
        }

        /// <summary>
        /// The driver chip's register groups, 8 bytes each (R, G, B, VRed, low byte first), for
        /// 0x1B000000; null when the card has none.
        /// </summary>
        public byte[] GetRegGoups(ReceiverCard card)
        {
            return Converters.RegValueGroupsToBytes(card?.ConstData?.ChipRegisterGroups);
        }

        /// <summary>
        /// The card's RAM tables by index. The card model holds none, so this is empty.
        /// </summary>
        public Dictionary<int, byte[]> GetRamTable(ReceiverCard card)
        {
            return new Dictionary<int, byte[]>();
        }

        /// <summary>
        /// The OE table for 0x06000000. The card model holds none, so this is null.
        /// </summary>
        public byte[] GetOETable(ReceiverCard card)
        {
            return null;
        }

        /// <summary>
        /// The auto refresh-rate data for 0x03000800. The card model holds none, so this is null.
        /// </summary>
        public byte[] GetAutoAdjustRefreshRateData(ReceiverCard card)
        {
            return null;
        }
    }
}
