/*
 * Keeps a concurrent table of controller records keyed by address, and builds those records from
 * two sources. Network controllers are queried over HTTP through XxControllerHwController and
 * XxControllerCabinetController. Serial equipment is read register by register through
 * LCTMarsServerProxy. The HTTP path gathers hardware detail, cards, IP settings, lock state and
 * cabinet lists, and trims the cabinets to the limit from EquipmentAuthorizingService. The serial
 * path reads a version block, finds linked ports from a status block, then walks each port's chain
 * of boards until a read fails. Built records are only returned; storing them is a separate
 * AddControllerInfo call.
 */
using Common.Log;
using BRARARIO.ControllerMode.XxController;
using Singleton;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Frame.Utilities.Helper;
using System;
using Newtonsoft.Json;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Enum;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.MarsProxy.Mode;
using BRARARIO.MarsProxy.Mars;
using BRARARIO.MarsProxy.Commom;

namespace BRARARIO.ControllerNetworkLayer
{
    /// <summary>
    /// 芯片控制器管理容器
    /// 多个显示屏就有多个芯片控制器
    /// 每一个控制器管理一个指定的显示屏
    /// </summary>
    public class XxControllerInfoManagerService : AbstractService<XxControllerInfoManagerService>
    {
        /// <summary>
        /// Keyed by ControllerInfo.IpAddress, which holds the port name for serial records; an
        /// entry added with an existing key replaces the old one.
        /// </summary>
        private ConcurrentDictionary<string, XxControllerInfo> _xxControllerInfoTable =
                    new ConcurrentDictionary<string, XxControllerInfo>();
        private static string Tag = "XxControllerInfoManagerService";

        /// <summary>
        /// 返回当前有的控制器
        /// </summary>
        public List<XxControllerInfo> ControllerInfoList
        {
            get
            {
                // Copies the values into a new list, so later adds or clears do not change a list
                // already returned; the XxControllerInfo objects themselves are shared.
                List<XxControllerInfo> list = new List<XxControllerInfo>();
                foreach (XxControllerInfo item in _xxControllerInfoTable.Values)
                {
                    list.Add(item);
                }
                return list;
            }
        }

        /// <summary>
        /// 清空控制器容器
        /// </summary>
        public void Clear()
        {
            _xxControllerInfoTable.Clear();
        }

        public XxControllerInfo GetControllerInfo(string ip)
        {
            if (_xxControllerInfoTable.ContainsKey(ip))
            {
                return _xxControllerInfoTable[ip];
            }

            return null;
        }

        /// <summary>
        /// True only when a controller is registered for ip and every receiver card id resolves
        /// through GetReceiverCardInfo. A null or empty id list with a known controller gives true;
        /// the first unresolved id returns false at once.
        /// </summary>
        public bool Check(string ip, List<ulong> receiverCardIdList)
        {
            if (receiverCardIdList == null)
            {
                receiverCardIdList = new List<ulong>();
            }

            var curController = GetControllerInfo(ip);
            if (curController == null)
            {
                return false;
            }

            foreach (var item in receiverCardIdList)
            {
                JsonCabinetBasicProp basicProp;
                JsonCabinetInfo cabinetInfo;

                if (curController.GetReceiverCardInfo(item, out basicProp, out cabinetInfo) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 添加控制器到容器中
        /// 如果存在则覆盖
        /// </summary>
        public void AddControllerInfo(XxControllerInfo controllerInfo)
        {
            if (controllerInfo == null)
            {
                return;
            }

            // ControllerInfo must be set, because its IpAddress becomes the key.
            _xxControllerInfoTable[controllerInfo.ControllerInfo.IpAddress] = controllerInfo;
        }

        /// <summary>
        /// Reads over HTTP in a fixed order: hardware detail, cards, IP settings, lock state, then
        /// cabinets. controllerInfo is always a fresh instance, even when false is returned. With
        /// flag false, the method returns true right after the lock state and skips every cabinet
        /// step.
        /// </summary>
        public bool GetXxControllerHwInfo(XxDeviceInfo deviceInfo, out XxControllerInfo controllerInfo, bool flag = true)
        {
            LogHelper.WriteLog(new MsgInfo
            {
                Caption = $"XxControllerInfoManagerService.GetXxControllerHwInfo Start",
                Content = $"deviceInfo{deviceInfo == null}",
                ErrLevel = ErrLevel.错误
            });
            controllerInfo = new XxControllerInfo();
            try
            {
                var controllerDetailInfo = NormalSingleton<XxControllerHwController>.Instance.GetHw(deviceInfo);
                if (controllerDetailInfo == null) return false;
                // The IP is overwritten with the address used for the requests, so
                // AddControllerInfo keys the record by that address.
                controllerDetailInfo.IpAddress = deviceInfo.Ip;

                // 如果custom为空设置为Name属性
                if (string.IsNullOrEmpty(controllerDetailInfo.CustomName))
                {
                    controllerDetailInfo.CustomName = controllerDetailInfo.Name;
                }
                controllerInfo.ControllerInfo = controllerDetailInfo;
                controllerInfo.ModelId = controllerDetailInfo.ModelID;

                // Output cards are requested only when the protocol version is 1.1 or higher;
                // otherwise CardsInfo stays null.
                var result = NormalSingleton<XxControllerHwController>.Instance.GetHwVersion(deviceInfo);
                if (result)
                {
                    var resultCards = NormalSingleton<XxControllerHwController>.Instance.GetHwCards(deviceInfo);
                    controllerInfo.ControllerInfo.CardsInfo = resultCards;

                }
                else
                {
                    controllerInfo.ControllerInfo.CardsInfo = null;
                }

                var ipAddress = NormalSingleton<XxControllerHwController>.Instance.GetHwIpAddress(deviceInfo.Ip);
                // A missing IP-address reply is a failure, whereas a null lock state below is
                // stored as is.
                if (ipAddress == null) return false;
                controllerInfo.ConnectionMode = deviceInfo.ConnectionMode;
                controllerInfo.IpAddressData = ipAddress;

                var lockState =  NormalSingleton<XxControllerHwController>.Instance.SetHwLock(deviceInfo.Ip, HwlockMode.Get);
                controllerInfo.LockState = lockState;
                if (!flag)
                {
                    return true;
                }
                // Called before the cabinet lists are read; its return value is not checked.
                NormalSingleton<XxControllerCabinetController>.Instance.MxPostCabinetStateOp(deviceInfo.Ip, 1);

                //获取所有基础箱体数据
                var baseinfoList = NormalSingleton<XxControllerCabinetController>.Instance
                    .GetCabinetBaseinfo(deviceInfo.Ip);
                // A null base-info list is a failure, but a null cabinet list further down is
                // replaced with an empty one.
                if (baseinfoList == null)
                {
                    return false;
                }
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = $"XxControllerCabinetController.GetXxControllerHwInfo",
                    Content = $"获取箱体数-{baseinfoList.Count}",
                    ErrLevel = ErrLevel.错误
                });
                
                
                var userVerList = new List<string>();
                if (baseinfoList.Count > 0)
                {
                    foreach (var item in baseinfoList)
                    {
                        userVerList.Add(item.UserVer);
                    }
                }

                // Sorted in place by Id, so the full list stored later is in Id order too, and the
                // trimmed list keeps the lowest Ids.
                baseinfoList.Sort((JsonCabinetBasicProp basicProp1, JsonCabinetBasicProp basicProp2) =>
                {
                    return basicProp1.Id.CompareTo(basicProp2.Id);
                });

                var baseinfoList1 = new List<JsonCabinetBasicProp>();
                // A limit of -1 means no limit, and both stored lists become the same object.
                // Otherwise at most that many entries are copied: 10 cabinets with a limit of 6
                // keep the first six sorted entries, and 0 or any other negative limit leaves the
                // list empty.
                if (NormalSingleton<BRARARIO.ControllerMode.Equipment.EquipmentAuthorizingService>.Instance.Authorizing() == -1)
                {
                    baseinfoList1 = baseinfoList;
                }
                else
                {
                    int length = baseinfoList.Count;
                    if (length > NormalSingleton<BRARARIO.ControllerMode.Equipment.EquipmentAuthorizingService>.Instance.Authorizing())
                    {
                        length = NormalSingleton<BRARARIO.ControllerMode.Equipment.EquipmentAuthorizingService>.Instance.Authorizing();
                    }

                    for (int i = 0; i < length; i++)
                    {
                        baseinfoList1.Add(baseinfoList[i]);
                    }
                }


                var cabinetInfoList = NormalSingleton<XxControllerCabinetController>.Instance.GetCabinet(deviceInfo.Ip);
                if (cabinetInfoList == null)
                {
                    cabinetInfoList = new List<JsonCabinetInfo>();
                }
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = $"XxControllerCabinetController.GetXxControllerHwInfo",
                    Content = $"获取箱体数cabinetInfoList-{cabinetInfoList.Count}",
                    ErrLevel = ErrLevel.错误
                });
                
                
                cabinetInfoList.Sort((JsonCabinetInfo cabinetInfo1, JsonCabinetInfo cabinetInfo2) =>
                {
                    return cabinetInfo1.ID.CompareTo(cabinetInfo2.ID);
                });

                // Same trimming as the base-info list, with the same limit.
                var cabinetInfoList1 = new List<JsonCabinetInfo>();
                if (NormalSingleton<BRARARIO.ControllerMode.Equipment.EquipmentAuthorizingService>.Instance.Authorizing() == -1)
                {
                    cabinetInfoList1 = cabinetInfoList;
                }
                else
                {
                    int length = cabinetInfoList.Count;
                    if (length > NormalSingleton<BRARARIO.ControllerMode.Equipment.EquipmentAuthorizingService>.Instance.Authorizing())
                    {
                        length = NormalSingleton<BRARARIO.ControllerMode.Equipment.EquipmentAuthorizingService>.Instance.Authorizing();
                    }

                    for (int i = 0; i < length; i++)
                    {
                        cabinetInfoList1.Add(cabinetInfoList[i]);
                    }
                }

                // With no limit, each trimmed/full pair refers to one list object.
                controllerInfo.CabinetBaseinfoList = baseinfoList1;
                controllerInfo.CabinetBaseinfoListAll = baseinfoList;
                controllerInfo.CabinetInfoList = cabinetInfoList1;
                controllerInfo.CabinetInfoListAll = cabinetInfoList;

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "XxControllerInfoManagerService.GetXxControllerHwInfo",
                    Content = "获取接收卡信息异常" + ex.Message + "\n" + ex.StackTrace,
                    ErrLevel = ErrLevel.信息
                });

                return false;
            }
          

            
        }

        /// <summary>
        /// Builds a serial record from direct register reads; the port name fills both the custom
        /// name and the IP field, so it becomes the table key and the prefix of every board's Id2.
        /// There is no failure result: a failed read only leaves fields unset.
        /// </summary>
        public (XxControllerInfo, List<MarsControllerEquipment>) GetMarsControllerHwInfo(Equipment equipment, bool isLctImage = false)
        {
            LogHelper.WriteLog(new MsgInfo
            {
                Caption = $"XxControllerInfoManagerService.GetMarsControllerHwInfo Start",
                ErrLevel = ErrLevel.错误
            });
            var controllerInfo = new XxControllerInfo();
            controllerInfo.ConnectionMode = EquipmentConnectionMode.Serial;
            controllerInfo.ModelId = (ushort)equipment.ModelId;
            controllerInfo.ControllerInfo = new ControllerDetailInfo();
            controllerInfo.ControllerInfo.CustomName = equipment.PortName;
            controllerInfo.ControllerInfo.IpAddress = equipment.PortName;

            //-----------------以下为设置的硬件信息
            var address = 0x04000004;
            // By default four bytes are read from the first address, with the version starting at
            // offset 0.
            var lenth = 4;
            int CardOff = 0;

            /*读取关机状态*/
            byte[] reply;
            // A one-byte reply of exactly 0x55 switches to a 256-byte read from the second
            // address, with the version at offset 4. Any other reply or a failed read keeps the
            // defaults.
            LCTMarsServerProxy.Instance.ReadData(out reply, 0x1F, 1, equipment);
            if (reply != null && reply.Length == 1)
            {
                if (reply[0] == 0x55)
                {
                    address = 0x18201000;
                    lenth = 256;
                    CardOff = 4;
                }
            }

            byte[] b;
            var pread1 = LCTMarsServerProxy.Instance.ReadData(out b, (uint)address, lenth, equipment);
            // HwVersion is set only when the reply has exactly the requested length.
            if (b != null && b.Length == lenth)
            {

                string strReceMcuCardData = ((NSCardType)Convert.ToInt16(equipment.ModuleID, 16)).ToString() + " V" + Convert.ToString(b[0 + CardOff], 10) + "." + Convert.ToString(b[1 + CardOff], 10) + "." + Convert.ToString(b[2 + CardOff], 10) + "." + Convert.ToString(b[3 + CardOff], 10);
                controllerInfo.ControllerInfo.HwVersion = strReceMcuCardData;
            }

            controllerInfo.LockState = new LockState();
            var ret = GetScandBoards(controllerInfo, equipment, isLctImage);
            return (controllerInfo, ret);
        }

        public XxControllerInfo GetMarsControllerHwInfoNoCards(Equipment equipment)
        {
            var controllerInfo = new XxControllerInfo();
            controllerInfo.ConnectionMode = EquipmentConnectionMode.Serial;
            controllerInfo.ModelId = (ushort)equipment.ModelId;
            controllerInfo.ControllerInfo = new ControllerDetailInfo();
            controllerInfo.ControllerInfo.CustomName = equipment.PortName;
            controllerInfo.ControllerInfo.IpAddress = equipment.PortName;
            controllerInfo.LockState = new LockState();
            return controllerInfo;
        }

        /// <summary>
        /// 得到连接状态
        /// </summary>
        /// <param name="portNum">端口数量</param>
        private bool GetProtStates(int portNum, Equipment equipment, ref List<int> linkStates)
        {
            byte[] btReply = null;

            // One 512-byte status read. The low nibble of bytes 31, 159, 294 and 295 gives the
            // links of ports 0 to 3, 4 to 7, 8 to 11 and 12 to 15. Example: byte 31 = 0x05 and
            // byte 159 = 0x03 add ports 0, 2, 4 and 5.
            var pread = LCTMarsServerProxy.Instance.ReadData(out btReply, 0x02000000, 512, equipment, 0, 0, 5000);
            if (pread)
            {
                var linkData = btReply[31] & 0x0F;
                linkStates.AddRange(GetLinkStates(linkData));
                linkData = (btReply[287 - 128] & 0x0F);
                linkStates.AddRange(GetLinkStates(linkData).Select(x => x + 4));
                linkData = (btReply[422 - 128] & 0x0F);
                linkStates.AddRange(GetLinkStates(linkData).Select(x => x + 8));
                linkData = (btReply[423 - 128] & 0x0F);
                linkStates.AddRange(GetLinkStates(linkData).Select(x => x + 12));
                // Beyond 16 ports, a second read supplies one byte per group of four: 20 ports
                // need 1 byte, and 26 ports need ceil(10/4) = 3, where byte i covers ports 16+4i
                // to 19+4i. If that read fails the method returns false, although the first 16
                // ports are already in linkStates.
                if (portNum > 16)
                {
                    var length = (int)Math.Ceiling((portNum - 16) / (float)(4));
                    byte[] reply1 = null;
                    var read = LCTMarsServerProxy.Instance.ReadData(out reply1, 0x02010000, length, equipment);
                    if (read)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            var linkData1 = reply1[i] & 0x0F;
                            linkStates.AddRange(GetLinkStates(linkData1).Select(x => x + 16 + i * 4));
                        }
                    }
                    else
                        return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获得所有单元板信息
        /// </summary>
        public List<MarsControllerEquipment> GetScandBoards(XxControllerInfo controllerInfo, Equipment equipment, bool isLctImage = false)
        {
            // Equipment with more than one sender takes the H-series scan, which skips the
            // link-status read and probes every port.
            if (equipment.Count > 1)
            {
                return GetScandBoardsHSeries(controllerInfo, equipment);
            }
            var portNum = PortNumHelper.GetPortNumber(equipment.ModelId);

            //扫描到的灯板集合
            var scanList = new List<MarsControllerEquipment>();
            //得到连接状态
            var linkStates = new List<int>();
            // If the link status cannot be read, no board is scanned and the list comes back
            // empty.
            if (GetProtStates(portNum, equipment, ref linkStates) == false) return scanList;
            // Port numbers arrive in ascending order, so the first one at or past the model's port
            // count ends the inner loop and drops the rest.
            for (byte k = 0; k < equipment.Count; k++)
            {
                for (byte j = 0; j < linkStates.Count; j++)
                {
                    if (linkStates[j] >= portNum)
                    {
                        break;
                    }

                    GetCards(controllerInfo, equipment, scanList, k, (byte)linkStates[j], isLctImage);
                }
            }

            return scanList;
        }

        public List<MarsControllerEquipment> GetScandBoardsHSeries(XxControllerInfo controllerInfo, Equipment equipment)
        {
            var portNum = PortNumHelper.GetPortNumber(equipment.ModelId);
            
            //扫描到的灯板集合
            var scanList = new List<MarsControllerEquipment>();
            #region for
            // Every port of every sender is probed, so an empty port is only detected by its first
            // module read failing.
            for (byte k = 0; k < equipment.Count; k++)
            {
                for (byte j = 0; j < portNum; j++)
                {
                    GetCards(controllerInfo, equipment, scanList, k, j);
                }
            }
            #endregion
            return scanList;
        }

        /// <summary>
        /// Walks the boards behind one port (i) of one sender (j), with board index s starting at
        /// 0. Each pass reads module data and, when that succeeds, the boot version, cabinet info
        /// and resolution, then adds one entry. The loop continues only while the last read of the
        /// pass succeeds: a failed module read ends it, and so does a failed resolution read after
        /// that board is added.
        /// </summary>
        private static void GetCards(XxControllerInfo controllerInfo, Equipment equipment,
                                       List<MarsControllerEquipment> scanList, byte j, byte i, bool isLctImage = false)
        {
            ushort s = 0;
            var booleanpRead = true;
            while (booleanpRead)
            {
                /*读取模块型号*/
                byte[] mcuCardData;
                booleanpRead = LCTMarsServerProxy.Instance.ReadData(out mcuCardData, 0x000000, 16, equipment, i, s, 1500, "", j, 0x01);

                /*读取16进制软硬件版本号*/

                if (booleanpRead)
                {
                    string strReceMcuCardData = "";
                    bool boot;
                    byte[] btBootReply;
                    boot = LCTMarsServerProxy.Instance.ReadData(out btBootReply, 0x08000000, 256, equipment, i, s, 1500, "", j, 0x01);
                    if (boot)
                    {
                        // Bytes 4 to 7 in lowercase hex without padding: 0x01, 0x0A, 0x00, 0x10
                        // give "1.a.0.10". If the boot read fails, the string stays empty.
                        strReceMcuCardData = btBootReply[4].ToString("x") + "." + btBootReply[5].ToString("x") + "." + btBootReply[6].ToString("x") + "." + btBootReply[7].ToString("x");
                    }

                    // Bytes from offset 8 are read as ASCII with NUL characters removed; a null
                    // boot reply gives an empty code.
                    string CodeHexStr = btBootReply == null ? "" : System.Text.Encoding.ASCII.GetString(btBootReply.Skip(8).ToArray()).Trim().Replace("\0", "");

                    // Little-endian: bytes 0x34, 0x12 give module id 0x1234.
                    var moduleId = (ushort)(mcuCardData[0] + (mcuCardData[1] << 8));

                    // Looked up from the module id together with the program code, falling back to
                    // "unknown" when nothing is found.
                    var cardName = NormalSingleton<ScanBoardProgramVersionReader>.Instance
                                                .GetScanBoardNameByModuleID(moduleId, CodeHexStr);
                    if (string.IsNullOrWhiteSpace(cardName))
                    {
                        cardName = "unknown";
                    }

                    var jsonCabinetInfo = new JsonCabinetInfo();

                    byte[] btReply;
                    booleanpRead = LCTMarsServerProxy.Instance.ReadData(out btReply, 0x06000200, 256, equipment, i, s, 1500, "", j, 0x01);
                    // Text is accepted only when byte 0 is 0x5A: manufacturer comes from bytes 160
                    // to 191 and cabinet type from bytes 192 to 223, both trimmed.
                    if (booleanpRead && btReply[0] == 0x5A)
                    {
                        jsonCabinetInfo.Manufacture = System.Text.Encoding.ASCII.GetString(btReply.Skip(160).Take(32).ToArray()).Trim();
                        jsonCabinetInfo.CabType = System.Text.Encoding.ASCII.GetString(btReply.Skip(192).Take(32).ToArray()).Trim();
                    }
                    else
                    {
                        jsonCabinetInfo.Manufacture = "unknown";
                        jsonCabinetInfo.CabType = "unknown";
                    }

                    byte[] btReply1;
                    booleanpRead = LCTMarsServerProxy.Instance.ReadData(out btReply1, 0x02000017, 4, equipment, i, s, 1500, "", j, 0x01);
                    if (booleanpRead)
                    {
                        // Little-endian width from bytes 0 and 1 and height from bytes 2 and 3:
                        // 0x80, 0x07, 0x38, 0x04 give 1920 by 1080.
                        jsonCabinetInfo.Resolution.Width = ((btReply1[0] + (btReply1[1] << 8))).ToString();
                        jsonCabinetInfo.Resolution.Height = ((btReply1[3] << 8) + btReply1[2]).ToString();
                    }

                    jsonCabinetInfo.RvCardName = cardName;
                    jsonCabinetInfo.OutputId = i;
                    jsonCabinetInfo.Index = s;

                    var jsonCabinetProp = new JsonCabinetBasicProp
                    {
                        ModelId = moduleId,
                        UserVer = strReceMcuCardData
                    };

                    var equipmentItem = new MarsControllerEquipment(controllerInfo, jsonCabinetInfo, jsonCabinetProp);
                    // Joins custom name, sender, port and board index, e.g. "COM3_0_2_1" for the
                    // second board on port 2 of sender 0.
                    equipmentItem.Id2 = controllerInfo.ControllerInfo.CustomName + $"_{j}_{i}_{s}";
                    equipmentItem.SenderIndex = j;
                    scanList.Add(equipmentItem);
                }

                s++;

                // With isLctImage set, only board index 0 is probed on each port.
                if (isLctImage)
                {
                    break;
                }

            }
        }

        /// <summary>
        /// Maps the low four bits to port numbers 0 to 3 in ascending order and ignores higher
        /// bits: 0x0B gives [0, 1, 3].
        /// </summary>
        private static List<int> GetLinkStates(int link1_4)
        {
            var states = new List<int>();
            if ((link1_4 & 0x01) == 0x01)
            {
                states.Add(0);
            }

            if (((link1_4 >> 1) & 0x01) == 0x01)
            {
                states.Add(1);
            }

            if (((link1_4 >> 2) & 0x01) == 0x01)
            {
                states.Add(2);
            }

            if (((link1_4 >> 3) & 0x01) == 0x01)
            {
                states.Add(3);
            }

            return states;
        }

        /// <summary>
        /// 读取Lock状态
        /// </summary>
        public LockState GetLockState(string ip)
        {
            // Reads the lock rather than setting it, by passing HwlockMode.Get; the result is null
            // for an unregistered IP, a nonzero code or an exception.
            return NormalSingleton<XxControllerHwController>.Instance.SetHwLock(ip, HwlockMode.Get);
        }
    }
}
