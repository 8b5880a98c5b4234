/*
 * Discovers controllers by listening for UDP broadcasts on port 54623, and separately checks
 * whether Windows Firewall rules would block a given port. StartScan stops any earlier scan,
 * starts a background thread that binds the socket and loops on Receive, and starts the controller
 * info service. StopScan closes the socket, which ends that loop, and stops the info service. Each
 * received JSON packet becomes a set of device records stamped with the sender's IP and passed to
 * XxDeviceInfoManagerService. IsServiceStarted reports whether the bind succeeded and the loop is
 * still running. The firewall check reads the COM firewall policy and does not depend on the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static LangStrResource.ModeBase;
using Common.Log;
using Frame.Utilities.Helper;
using System.Net;
using System.Net.Sockets;
using Singleton;
using System.Threading;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.XxController;
using GalaSoft.MvvmLight.Messaging;

namespace BRARARIO.ControllerNetworkLayer
{
    public class XxControllerScanService : AbstractService<XxControllerScanService>
    {
        Thread _deviceScanThread = null;
        Thread _deviceScanThread_new = null;
        UdpClient _udpServer = null;
        /// <summary>
        /// Created and bound on the scan thread but closed and cleared by StopScan on the caller's
        /// thread. Closing it is what makes the receive loop end.
        /// </summary>
        UdpClient _udpServer_new = null;
        static string Tag = "XxControllerScanService";
        /// <summary>
        /// Static, so it is shared by every scan thread of every instance. It serializes the
        /// hand-off to XxDeviceInfoManagerService, whose AddDeviceInfo checks for an IP and then
        /// inserts in two separate steps.
        /// </summary>
        static object lockobj = new object();
        /// <summary>
        /// 扫描端口
        /// </summary>
        public const int ScanPort_new = 54623;

        /// <summary>
        /// 检查Windows防火墙是否阻止指定端口
        /// </summary>
        /// <param name="port">端口号</param>
        /// <param name="protocol">协议类型（UDP或TCP）</param>
        /// <returns>如果发现阻止规则，返回提示信息，否则返回null</returns>
        public string CheckFirewallBlockingRule(int port, string protocol = "UDP")
        {
            // Any failure outside the per-profile and per-rule guards, including failure to create
            // the firewall COM object, is logged as a warning and ends in the null result at the
            // bottom.
            try
            {
                // Type.GetTypeFromProgID returns null when the ProgID is not registered.
                // Activator.CreateInstance then throws, and the outer catch handles it.
                var currentProfiles = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                if (currentProfiles == null)
                {
                    return null;
                }

                // 检查所有防火墙配置文件（域网络、专用网络、公用网络）
                var profileTypes = new[] 
                { 
                    NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN,
                    NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE,
                    NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC
                };
                
                // Only its count is used to decide the result. The profile names are collected but
                // are not put into the returned message.
                var detectedProfiles = new List<string>();

                foreach (var profileType in profileTypes)
                {
                    try
                    {
                        // A profile whose enabled state cannot be read is skipped, the same as a
                        // disabled one.
                        var firewallEnabled = currentProfiles.get_FirewallEnabled(profileType);
                        if (!firewallEnabled)
                        {
                            continue; // 跳过未启用的防火墙配置文件
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    // Rules is the policy's whole rule collection, and the loop below does not
                    // filter by each rule's own profiles. One matching rule is therefore recorded
                    // under every enabled profile.
                    var rules = currentProfiles.Rules;
                    if (rules == null)
                    {
                        continue;
                    }

                    // 不区分规则方向，检查所有启用的阻止规则
                    foreach (NetFwTypeLib.INetFwRule rule in rules)
                    {
                        try
                        {
                            if (rule == null)
                            {
                                continue;
                            }

                            // 检查规则是否启用
                            if (!rule.Enabled)
                            {
                                continue;
                            }

                            // 检查规则是否是阻止规则（Block）
                            if (rule.Action != NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_BLOCK)
                            {
                                continue;
                            }

                            // 检查协议是否匹配
                            var ruleProtocol = rule.Protocol;
                            // Any protocol string other than UDP, compared case-insensitively, is
                            // treated as TCP.
                            var targetProtocol = protocol.ToUpper() == "UDP" 
                                ? (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP 
                                : (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                            
                            // 协议号256表示ANY（任意协议）
                            if (ruleProtocol != targetProtocol && ruleProtocol != 256)
                            {
                                continue; // 协议不匹配
                            }

                            // 检查端口范围
                            var localPorts = rule.LocalPorts;
                            var remotePorts = rule.RemotePorts;

                            // LocalPorts takes precedence. When it is set, RemotePorts is not
                            // examined, even if it would match.
                            bool isMatch = false;

                            // 检查本地端口（LocalPorts）
                            if (!string.IsNullOrEmpty(localPorts))
                            {
                                isMatch = CheckPortInRange(localPorts, port);
                            }
                            // 如果LocalPorts为空，检查远程端口（RemotePorts）
                            else if (!string.IsNullOrEmpty(remotePorts))
                            {
                                isMatch = CheckPortInRange(remotePorts, port);
                            }
                            // 如果LocalPorts和RemotePorts都为空，表示阻止所有端口
                            else
                            {
                                isMatch = true;
                            }

                            if (isMatch)
                            {
                                // 发现阻止规则，记录防火墙类型
                                var profileName = profileType == NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN 
                                    ? "域网络" 
                                    : profileType == NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE 
                                        ? "专用网络" 
                                        : "公用网络";
                                
                                // Avoids duplicate names when several rules match within the same
                                // profile.
                                if (!detectedProfiles.Contains(profileName))
                                {
                                    detectedProfiles.Add(profileName);
                                }
                            }
                        }
                        catch
                        {
                            // 忽略单个规则检查失败，继续检查下一个规则
                            continue;
                        }
                    }
                }

                // 如果检测到阻止规则，返回防火墙提示信息
                if (detectedProfiles.Count > 0)
                {
                    // The port is inserted into the localized tip text through string.Format.
                    // Neither the matched profiles nor the matched rules appear in it.
                    return string.Format(GetLangStrEx("建议关闭防火墙", "CabinetStr_FirewallRuleBlockPortTips"), port);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() 
                { 
                    Caption = "XxControllerScanService.CheckFirewallBlockingRule", 
                    Content = $"检查防火墙规则时出错：{ex.Message}", 
                    ErrLevel = ErrLevel.Warning 
                });
            }

            // Reached when no blocking rule matched, when the policy object is null, or after a
            // logged exception.
            return null;
        }

        /// <summary>
        /// 检查端口是否在端口范围字符串中（支持端口范围，如"50000-51000"或"50000,51000"）
        /// </summary>
        private bool CheckPortInRange(string portRange, int port)
        {
            // Null and whitespace-only strings match nothing.
            if (string.IsNullOrWhiteSpace(portRange))
            {
                return false;
            }

            // 分割多个端口范围（逗号分隔）
            var ranges = portRange.Split(',');
            // Example: for "50000-51000, 52000" and port 50500, the first token splits into 50000
            // and 51000, and the inclusive check matches. For port 52000, the first token fails
            // and the trimmed second token equals the port.
            foreach (var range in ranges)
            {
                // Tokens that are neither a number nor a two-part numeric range, such as keywords,
                // fall through without matching.
                var trimmedRange = range.Trim();
                
                // 检查是否是端口范围（包含"-"）
                if (trimmedRange.Contains("-"))
                {
                    var parts = trimmedRange.Split('-');
                    // Tokens with more than one dash, such as "1-2-3", and tokens whose parts do
                    // not parse are skipped. A reversed range such as "51000-50000" can never
                    // match.
                    if (parts.Length == 2)
                    {
                        if (int.TryParse(parts[0].Trim(), out int startPort) && 
                            int.TryParse(parts[1].Trim(), out int endPort))
                        {
                            if (port >= startPort && port <= endPort)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // 单个端口
                    if (int.TryParse(trimmedRange, out int singlePort))
                    {
                        if (port == singlePort)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void StartScan()
        {
            // Stopping first closes any previous socket so the new thread can bind the port. It
            // also resets IsServiceStarted to false until the new bind succeeds.
            StopScan();

            _deviceScanThread_new = new Thread(DoScan_new);
            // A background thread does not keep the process alive, so the blocking Receive loop
            // never holds up shutdown.
            _deviceScanThread_new.IsBackground = true;
            // StartScan returns at once and the bind happens later on the new thread, so
            // IsServiceStarted can still be false just after this call.
            _deviceScanThread_new.Start();

            // 线控器信息需要经常更新
            NormalSingleton<XxControllerInfoService>.Instance.StartService();
        }

        /// <summary>
        /// Closing the UdpClient makes a thread blocked in Receive throw ObjectDisposedException,
        /// which the loop treats as a normal exit.
        /// </summary>
        public void StopScan()
        {
            // Threads are neither joined nor aborted here. Clearing the references only forgets
            // them, and each thread ends on its own once its socket is closed.
            if (_deviceScanThread != null && _deviceScanThread.IsAlive)
            {
                _deviceScanThread = null;
            }

            if (_udpServer != null)
            {
                _udpServer.Close();
                _udpServer = null;
            }

            if (_deviceScanThread_new != null && _deviceScanThread_new.IsAlive)
            {
                _deviceScanThread_new = null;
            }

            if (_udpServer_new != null)
            {
                _udpServer_new.Close();
                // With the field null, a second StopScan call skips the close.
                _udpServer_new = null;
            }

            // Mirrors the StartService call in StartScan, so the info service runs only while a
            // scan has been started.
            NormalSingleton<XxControllerInfoService>.Instance.StopService();
            // Cleared here as well as by the thread itself, since a closing thread may not yet
            // have reached its own reset.
            IsServiceStarted = false;
        }

        /// <summary>
        /// Set to true by the scan thread only after the socket is bound. Set to false on each exit
        /// path of that thread and by StopScan.
        /// </summary>
        public bool IsServiceStarted { get; private set; } = false;
        /// <summary>
        /// 扫描线程
        /// </summary>
        /// <param name="obj"></param>
        private void DoScan_new(object obj)
        {
            LogHelper.WriteLog(new MsgInfo() { Caption = "XxControllerScanService.DoScan_new Start", ErrLevel = ErrLevel.Debug });

            try
            {
                // 绑定到所有网络接口
                IPAddress ipa = IPAddress.Parse("0.0.0.0");
                IPEndPoint iep = new IPEndPoint(ipa, ScanPort_new);

                // 使用Socket而不是直接绑定UdpClient，以便设置ExclusiveAddressUse
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // 设置ExclusiveAddressUse为false，允许端口重用
                socket.ExclusiveAddressUse = false;
                // Both options have to be set before Bind to take effect. Together they let other
                // sockets share the port instead of requiring exclusive use.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                
                // 设置Socket选项，确保能够接收UDP广播
                try
                {
                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);
                }
                catch
                {
                    // 忽略此选项设置失败（某些系统可能不支持）
                }
                
                // A bind failure lands in the catch blocks below, leaves IsServiceStarted false
                // and ends the thread without retrying.
                socket.Bind(iep);
                
                // 将Socket包装到UdpClient中
                _udpServer_new = new UdpClient();
                // Assigning the bound socket as the UdpClient's Client lets Receive read from it.
                // Closing the UdpClient in StopScan also closes this socket.
                _udpServer_new.Client = socket;
                
                IsServiceStarted = true;
            }
            catch (SocketException ex)
            {
                // 记录详细的Socket异常信息
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "XxControllerScanService.DoScan_new",
                    Content = $"绑定端口 {ScanPort_new} 失败，错误代码: {ex.SocketErrorCode}，错误信息: {ex.Message}\n{ex.StackTrace}",
                    ErrLevel = ErrLevel.Error
                });
                
                // 根据具体的错误类型生成提示信息
                var errorMessage = "";
                // The error code selects one of the fixed messages. Any code not listed falls back
                // to the exception message followed by the code.
                switch (ex.SocketErrorCode)
                {
                    case SocketError.AccessDenied:
                        errorMessage = $"端口 {ScanPort_new} 绑定失败：访问被拒绝。\n\n可能的原因：\n1. 防火墙已阻止该端口\n2. 需要管理员权限\n3. 端口被系统保留\n\n建议：请检查防火墙设置，确保允许程序使用端口 {ScanPort_new}，或尝试以管理员身份运行程序。";
                        break;
                    case SocketError.AddressAlreadyInUse:
                        errorMessage = $"端口 {ScanPort_new} 已被占用，请关闭占用该端口的程序后重试。";
                        break;
                    case SocketError.AddressFamilyNotSupported:
                        errorMessage = $"端口 {ScanPort_new} 绑定失败：不支持的地址族。";
                        break;
                    case SocketError.AddressNotAvailable:
                        errorMessage = $"端口 {ScanPort_new} 绑定失败：地址不可用，请检查网络配置。";
                        break;
                    case SocketError.NetworkUnreachable:
                        errorMessage = $"端口 {ScanPort_new} 绑定失败：网络不可达，请检查网络连接。";
                        break;
                    default:
                        errorMessage = $"端口 {ScanPort_new} 绑定失败：{ex.Message}\n错误代码: {ex.SocketErrorCode}";
                        break;
                }

                // The chosen message is only written to the log. Nothing is shown or returned,
                // because the thread ends right after this.
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "XxControllerScanService.DoScan_new",
                    Content = errorMessage,
                    ErrLevel = ErrLevel.Error
                });

                IsServiceStarted = false;
                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "XxControllerScanService.DoScan_new",
                    Content = $"绑定端口 {ScanPort_new} 失败，{ex.Message}\n{ex.StackTrace}",
                    ErrLevel = ErrLevel.Error
                });
                IsServiceStarted = false;
                return;
            }
            // Runs until a SocketException or ObjectDisposedException ends it. Every other error
            // is logged and the loop moves on to the next packet.
            while (true)
            {
                try
                {
                    // Receive overwrites this endpoint with the sender's address, which is later
                    // stamped onto each device.
                    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);

                    var receiveData = _udpServer_new.Receive(ref remoteEP);

                    // 验证接收到的数据包
                    if (receiveData == null || receiveData.Length == 0)
                    {
                        continue;
                    }

                    string strInfo;

                    try
                    {
                        strInfo = System.Text.Encoding.UTF8.GetString(receiveData);
                    }
                    catch
                    {
                        // UTF8解码失败，跳过此数据包
                        continue;
                    }

                    // The expected packet is a JSON object whose data member holds an array of
                    // device records. Anything that parses to null or lacks data is dropped.
                    var dic = JsonUtils.ToObject<Dictionary<string, object>>(strInfo);
                    
                    if (dic == null)
                    {
                        continue;
                    }

                    // 检查是否包含data字段
                    if (!dic.ContainsKey("data") || dic["data"] == null)
                    {
                        continue;
                    }

                    // The data value is turned back into text with ToString and parsed a second
                    // time, now as a device array.
                    var arr = JsonUtils.ToObject<XxDeviceInfo[]>(dic["data"].ToString());
                    
                    // 验证设备信息
                    if (arr == null || arr.Length == 0)
                    {
                        continue;
                    }

                    foreach (var item in arr)
                    {
                        // 额外验证单个设备信息
                        if (item == null)
                        {
                            continue;
                        }

                        // Every device in the packet gets the sender's IP, replacing any IP in the
                        // payload. Because the table is keyed by IP, two entries from one sender
                        // both get the same address, and the second is ignored as already present.
                        item.Ip = remoteEP.Address.ToString();
                    }

                    lock (lockobj)
                    {
                        // Null items were skipped above but stay in the array. AddDeviceInfo reads
                        // deviceInfo.Ip, so a null entry throws there; the general catch logs it,
                        // and entries before it have already been added.
                        NormalSingleton<XxDeviceInfoManagerService>.Instance.AddDeviceInfos(arr);
                    }
                }
                catch (SocketException ex)
                {
                    // 记录网络异常
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerScanService.DoScan_new",
                        Content = $"网络错误，线程退出: {ex.Message}\n{ex.StackTrace}",
                        ErrLevel = ErrLevel.Error
                    });
                    IsServiceStarted = false;
                    return; // 网络异常，退出循环
                }
                catch (ObjectDisposedException)
                {
                    // 客户端已关闭，正常退出
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerScanService.DoScan_new",
                        Content = "UDP客户端已关闭，线程退出",
                        ErrLevel = ErrLevel.Debug
                    });
                    IsServiceStarted = false;
                    return;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        Caption = "XxControllerScanService.DoScan_new",
                        Content = $"处理数据包时出错: {ex.Message}\n{ex.StackTrace}",
                        ErrLevel = ErrLevel.Warning
                    });
                }
                finally
                {
                    // The finally block also runs on continue and before each return. Every
                    // iteration, including skipped packets and the final exit, therefore waits 100
                    // ms, and datagrams arriving meanwhile wait in the socket's receive buffer.
                    Thread.Sleep(100); // 避免CPU过度占用，即使出错也延迟
                }
            }
        }
    }
}
