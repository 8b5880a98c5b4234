/*
 * Keeps a WebSocket connection to the first selected device's controller endpoint and turns its
 * incoming JSON messages into frame-rate and port-link notifications for the rest of the
 * application. StartListener starts a connection attempt on the thread pool and, once, a
 * background loop that processes messages. The socket's message handler only queues text and
 * signals an AutoResetEvent; the loop wakes on that signal, empties the queue, filters each
 * message by device, and dispatches it by event type through the messenger. Closes, some errors
 * and failed connects lead back into StartListener, either directly or after five seconds, unless
 * _toClose is set.
 */
using Common.Log;
using Common.Params;
using Common.Public;
using CoreHelper;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARARIO.ControllerMode.Equipment;
using Singleton;
using SuperSocket.ClientEngine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WebSocket4Net;

namespace BRARARIO.ControllerNetworkLayer
{
    /// <summary>
    /// 设备状态监听器
    /// </summary>
    public class XxControllerListener
    {
        /// <summary>
        /// Rebuilt on every connection attempt from the first selected device's IP address and the
        /// port field.
        /// </summary>
        public static Uri serverUri;
        private WebSocket _webSocket;

        /// <summary>
        /// In EventTriggers, a message whose deviceKey contains this loopback address is accepted
        /// even when its IP prefix differs from the selected device.
        /// </summary>
        private readonly string ip = "127.0.0.1";
        private readonly int port = 19000;
        /// <summary>
        /// Captured in the constructor, so if the listener is created on a UI thread, state changes
        /// are posted back to that thread.
        /// </summary>
        private SynchronizationContext _syncContext;
        /// <summary>
        /// Static, so every instance reads and writes the same connection state.
        /// </summary>
        public static XxControllerConnectionState ConnectionState { get; private set; }
        /// <summary>
        /// While true, AttemptReconnect does nothing and HandleDisconnection skips its offline
        /// notice and reconnect; StartListener clears it.
        /// </summary>
        private bool _toClose = false;
        /// <summary>
        /// Guards _isReconnecting and the check-and-start of the event loop, which run on different
        /// threads.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Filled by the MessageReceived handler and drained by HandlerWebScoketEvent.
        /// </summary>
        private ConcurrentQueue<string> eventQueue;
        private bool _isReconnecting; // 防止重复重连
        /// <summary>
        /// Set once per queued message, and by StopEventProcessing so the waiting loop can wake and
        /// exit.
        /// </summary>
        private AutoResetEvent _eventProcessingSignal;
        /// <summary>
        /// Read by the loop as its run condition; clearing it and then setting the signal stops the
        /// loop.
        /// </summary>
        private bool _isEventHandlerRunning = false;

        #region 事件相关常量定义
        /// <summary>
        /// 当前刷新率变化
        /// </summary>
        public const string CURRENT_FRAMERATE_CHANGE = "currentFrameRateChange";

        /// <summary>
        /// 输出口链路状态变化
        /// </summary>
        public const string OUTPUT_PORTLINK_CHANGE = "outputPortLinkChange";
        #endregion


        /// <summary>
        /// Resets the static ConnectionState to Disconnected for every new instance, because the
        /// connect guard only proceeds from Disconnected.
        /// </summary>
        public XxControllerListener()
        {
            _syncContext = SynchronizationContext.Current;
            ConnectionState = XxControllerConnectionState.Disconnected;
            eventQueue = new ConcurrentQueue<string>();
            _eventProcessingSignal = new AutoResetEvent(false);
            _isEventHandlerRunning = false;
        }

        /// <summary>
        /// 启动监听
        /// </summary>
        public void StartListener()
        {
            // Clearing the flag here re-enables reconnection after ForceDisconnect.
            _toClose = false;
            // Not awaited; StartListenerAsync catches its own exceptions and schedules the retry
            // itself.
            Task.Run(StartListenerAsync);
            // StartListener is also called on every reconnect and error recovery, so the
            // event-handler loop is started only when none is running.
            lock (_lock)
            {
                if (!_isEventHandlerRunning)
                {
                    _isEventHandlerRunning = true;
                    Task.Run(HandlerWebScoketEvent);
                }
            }
        }

        /// <summary>
        /// Connects to the first selected device and waits up to 15 seconds for the socket to open;
        /// on any failure it resets state and schedules a retry.
        /// </summary>
        public async Task StartListenerAsync()
        {
            lock (_lock)
            {
                // A second caller, such as a reconnect timer firing while an attempt is
                // Connecting, returns here, so only one attempt runs at a time.
                if (ConnectionState != XxControllerConnectionState.Disconnected ||
                    _isReconnecting)
                    return;
                _isReconnecting = true; // 标记为正在重连
            }
            try
            {
                // With no selected device there is nothing to connect to; the flag is cleared and
                // no retry is scheduled.
                if (!SelectedEquipmentManager.Instance.SelectedEquipmentList.Any())
                {
                    LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket启动监听：", Content = "无可用设备", ErrLevel = ErrLevel.Error });
                    lock (_lock)
                    {
                        _isReconnecting = false;
                    }
                    return;
                }

                LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket启动监听：", Content = "开始连接...", ErrLevel = ErrLevel.Info });

                // 构建WebSocket URL
                var webSocketUrl = $"ws://{SelectedEquipmentManager.Instance.SelectedEquipmentList[0].IpAddress}:{port}/api/v1/xcenter/ws";
                serverUri = new Uri(webSocketUrl);
                // 关闭之前的连接
                CloseWebSocket();

                // 创建新的WebSocket实例
                _webSocket = new WebSocket(webSocketUrl);

                // 设置事件处理器
                SetupEventHandlers();

                // Connected is set later by the Opened handler, not by this method.
                UpdateConnectionState(XxControllerConnectionState.Connecting);

                // 设置连接超时
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(15)))
                {
                    // WaitForState polls the socket state, and a timeout surfaces as an
                    // OperationCanceledException. That is rethrown as a TimeoutException so the
                    // outer catch handles it like any other failure.
                    try
                    {
                        // 开始连接
                        _webSocket.Open();
                        // 等待连接完成或超时
                        await WaitForState(WebSocketState.Open, TimeSpan.FromSeconds(15), cts.Token);

                        // The flag is cleared only after the socket reports Open, so other calls
                        // stay blocked for the whole wait.
                        LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket启动监听：", Content = "连接成功", ErrLevel = ErrLevel.Info });
                        lock (_lock)
                        {
                            _isReconnecting = false;     // 重置重连标记
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket启动监听：", Content = "连接超时", ErrLevel = ErrLevel.Error });
                        throw new TimeoutException("连接超时");
                    }
                }
            }
            catch (Exception ex)
            {
                // State and flag are reset before AttemptReconnect so the retry five seconds later
                // passes the guard above.
                LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket启动监听：", Content = "连接失败: " + ex.Message, ErrLevel = ErrLevel.Error });
                UpdateConnectionState(XxControllerConnectionState.Disconnected);
                lock (_lock)
                {
                    _isReconnecting = false;
                }
                AttemptReconnect();
            }
        }

        /// <summary>
        /// Handlers are attached to each newly created socket, so they bind only to the current
        /// instance.
        /// </summary>
        private void SetupEventHandlers()
        {
            _webSocket.Opened += (sender, e) =>
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket连接：", Content = "已打开连接", ErrLevel = ErrLevel.Info });
                UpdateConnectionState(XxControllerConnectionState.Connected);
            };

            _webSocket.Closed += (sender, e) =>
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket连接：", Content = string.Format("连接关闭: {0}", e), ErrLevel = ErrLevel.Info });
                HandleDisconnection(e.ToString());
            };

            _webSocket.Error += (sender, e) =>
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket错误：", Content = "连接错误: " + e.Exception.Message, ErrLevel = ErrLevel.Error });
                HandleWebSocketError(e.Exception);
            };

            // The handler only queues and signals, so JSON parsing and dispatch run on the event
            // loop's thread. Empty messages are dropped.
            _webSocket.MessageReceived += (sender, e) =>
            {
                try
                {
                    var rsp = e.Message;
                    if (!string.IsNullOrEmpty(rsp))
                    {
                        eventQueue.Enqueue(rsp);
                        _eventProcessingSignal.Set();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket消息处理：", Content = "处理消息失败: " + ex.Message, ErrLevel = ErrLevel.Error });
                }
            };
        }

        #region WebSocket错误处理
        /// <summary>
        /// Only InvalidOperationException and InvalidDataException trigger an immediate restart
        /// without the five-second delay. Other exception types are only logged here.
        /// </summary>
        private void HandleWebSocketError(Exception exception)
        {
            if (exception is System.Net.WebSockets.WebSocketException wsEx)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket错误详情：", Content = $"错误代码: {wsEx}", ErrLevel = ErrLevel.Error });
            }

            // 错误可能导致连接不可用，需要重新连接
            if (exception is InvalidOperationException ||
                exception is System.IO.InvalidDataException)
            {
                CloseWebSocket();
                UpdateConnectionState(XxControllerConnectionState.Disconnected);
                StartListener();
            }
        }

        /// <summary>
        /// A close that _toClose does not mark as deliberate first sends the offline notification
        /// and then schedules a reconnect.
        /// </summary>
        private void HandleDisconnection(string reason)
        {
            UpdateConnectionState(XxControllerConnectionState.Disconnected);

            // 仅在非主动关闭时尝试重连
            if (!_toClose)
            {
                // Subscribers are told the sender card went offline before any reconnect begins.
                CoexSenderCardOfflineChange();
                AttemptReconnect();
            }
            else
            {
                LogHelper.WriteLog("XxControllerListener", "已强制断开连接", ErrLevel.Info);
            }
        }

        /// <summary>
        /// _toClose is checked both before scheduling and after the five-second delay, so a
        /// ForceDisconnect during the wait cancels the retry.
        /// </summary>
        private void AttemptReconnect()
        {
            if (_toClose) return;

            Task.Run(async () =>
            {
                // 延迟5秒后重连
                await Task.Delay(TimeSpan.FromSeconds(5));
                if (_toClose) return;
                StartListener();
            });
        }
        #endregion

        #region 资源管理
        /// <summary>
        /// _toClose is raised while closing, so a disconnect or reconnect check running during the
        /// close sees a deliberate shutdown. The finally block puts it back to false and drops the
        /// socket reference.
        /// </summary>
        private void CloseWebSocket()
        {
            if (_webSocket == null) return;

            _toClose = true;

            try
            {
                // 关闭连接
                try
                {
                    // Close is sent only on an open socket, but Dispose runs in every state.
                    if (_webSocket.State == WebSocketState.Open)
                    {
                        _webSocket.Close("正常关闭");
                    }
                    _webSocket.Dispose();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo { Caption = "WebSocket关闭：", Content = "关闭时出错: " + ex.Message, ErrLevel = ErrLevel.Error });
                }
            }
            finally
            {
                // With the reference null, later calls return early at the top, and the
                // WaitForState loop ends.
                _webSocket = null;
                _toClose = false;
            }
        }

        /// <summary>
        /// The order matters: the event loop stops first, then the socket closes. _toClose is set
        /// last because CloseWebSocket resets it to false.
        /// </summary>
        public void ForceDisconnect()
        {
            LogHelper.WriteLog("XxControllerListener", "强制断开连接", ErrLevel.Info);
            StopEventProcessing();
            CloseWebSocket();
            _toClose = true;
        }

        /// <summary>
        /// Clears the run flag, then wakes the loop so it sees the flag and exits. Messages still
        /// queued stay in the queue.
        /// </summary>
        public void StopEventProcessing()
        {
            if (!_isEventHandlerRunning)
            {
                return;
            }
            LogHelper.WriteLog("XxControllerListener", "正在停止事件处理线程", ErrLevel.Info);
            _isEventHandlerRunning = false;
            _eventProcessingSignal?.Set();
            LogHelper.WriteLog("XxControllerListener", "正在停止事件处理线程", ErrLevel.Info);
        }
        #endregion
        #region helper

        /// <summary>
        /// Polls every 100 ms until the socket reaches the target state, so a 15-second timeout
        /// allows about 150 checks. A delay cut short by the linked token throws
        /// TaskCanceledException, which is an OperationCanceledException. If _webSocket becomes
        /// null, the loop ends and returns normally.
        /// </summary>
        private async Task WaitForState(WebSocketState targetState, TimeSpan timeout, CancellationToken cancellationToken)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                cts.CancelAfter(timeout);

                while (_webSocket != null && _webSocket.State != targetState)
                {
                    await Task.Delay(100, cts.Token);

                    if (cts.Token.IsCancellationRequested)
                        throw new OperationCanceledException(string.Format("未在指定时间内进入 {0} 状态", targetState));
                }
            }
        }

        /// <summary>
        /// Post is asynchronous, so with a captured context the new state appears only when that
        /// thread processes it.
        /// </summary>
        private void UpdateConnectionState(XxControllerConnectionState state)
        {
            if (_syncContext != null)
            {
                _syncContext.Post(_ => ConnectionState = state, null);
            }
            else
            {
                ConnectionState = state;
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread until stopped or until an exception escapes. The finally
        /// block clears the run flag so a later StartListener can start a new loop.
        /// </summary>
        private void HandlerWebScoketEvent()
        {
            try
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "HandlerWebScoketEvent", Content = "事件处理线程已启动", ErrLevel = ErrLevel.Info });
                // 设置运行标志
                _isEventHandlerRunning = true;
                while (_isEventHandlerRunning)
                {
                    // 等待信号（事件消息到达时会被唤醒）
                    _eventProcessingSignal.WaitOne();
                    // 检查是否需要退出线程
                    if (!_isEventHandlerRunning)
                    {
                        break;
                    }

                    // AutoResetEvent coalesces several Set calls into one wake-up, so a wake may
                    // find more than one message queued. The queue is processed until empty on
                    // each wake-up.
                    while (eventQueue != null && eventQueue.Any())
                    {
                        //单任务启动显示当前帧率
                        string modifyJson;
                        eventQueue.TryDequeue(out modifyJson);

                        if (!string.IsNullOrEmpty(modifyJson))
                        {
                            // Text that is not valid JSON throws here, reaches the outer catch and
                            // ends the loop.
                            var jObject = JObject.Parse(modifyJson);
                            EventTriggers(jObject);
                        }
                    }

                }
                LogHelper.WriteLog(new MsgInfo { Caption = "HandlerWebScoketEvent", Content = "事件处理线程已正常停止" });
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "HandlerWebScoketEvent",
                    Content = "线程致命错误: " + ex.ToString(),
                    ErrLevel=ErrLevel.Error
                });
            }
            finally
            {
                _isEventHandlerRunning = false;
            }
        }
        private void EventTriggers(JObject jObject)
        {
            if (jObject == null)
            {
                return;
            }
            //检查xc服务是否选中设备
            var deviceKey = jObject.GetValue("deviceKey")?.ToString();

            var index = deviceKey?.IndexOf(":") ?? -1;
            if (deviceKey != null && index >= 0)
            {
                var deviceKeyIp = deviceKey.Substring(0, index);
                if ((deviceKeyIp != SelectedEquipmentManager.Instance.SelectedEquipmentList?.ElementAtOrDefault(0)?.IpAddress) && !deviceKey.Contains(ip))
                {
                    //过滤非该设备消息
                    return;
                }
            }
            else
            {
                return;
            }

            var data = jObject["data"];
            if (data == null)
            {
                return;
            }

            // Event types other than the two constants are ignored.
            var eventType = data["eventType"]?.ToString();
            switch (eventType)
            {
                //当前刷新率发生变化
                case CURRENT_FRAMERATE_CHANGE:
                    CurrentFrameRateChange(jObject);
                    break;
                //输出口链路状态发生变化
                case OUTPUT_PORTLINK_CHANGE:
                    OutputPortLinkChange(jObject);
                    break;

            }
        }

        /// <summary>
        /// Sends a one-entry list holding only deviceType, on the same token as port-link changes,
        /// so one subscriber receives both kinds of link update.
        /// </summary>
        private void CoexSenderCardOfflineChange()
        {
            var eqStateList = new List<Dictionary<string, string>>()
            {
                new Dictionary<string, string>()
                {
                    {"deviceType","COEX_SenderCard"//!!!!为保持与之前框架统一，此处为设备状态变更数据类型：COEX_SenderCard
                    },
                }
            };
            Messenger.Default.Send(eqStateList, "Notify.Device.LinkState");
        }

        /// <summary>
        /// Reads data.eventData.portLinkState as a list of string dictionaries. Entries without
        /// linkState are removed. The list is sent only if some port is down and some port value
        /// matches a selected device's OutputId.
        /// </summary>
        private void OutputPortLinkChange(JObject jObject)
        {
            var jToken = jObject["data"]["eventData"]["portLinkState"];
            if (jToken == null)
            {
                return;
            }

            var portLinkStateList = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(jToken.ToString());
            if (portLinkStateList == null || !portLinkStateList.Any())
            {
                return;
            }

            var linkStateKey = "linkState";
            var portKey = "port";

            //移除非linkState字段
            portLinkStateList.RemoveAll(ra => !ra.Keys.Contains(linkStateKey));
            // bool.Parse ignores case, so "True" and "false" both parse. If every port is up,
            // nothing is sent.
            if (portLinkStateList.All(a => bool.Parse(a[linkStateKey])))
            {
                //无变化！
                return;
            }

            if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null
                || !SelectedEquipmentManager.Instance.SelectedEquipmentList.Any())
            {
                return;
            }
            //查找交集key数据
            var selectedEqPorts = SelectedEquipmentManager.Instance.SelectedEquipmentList.Select(s => s.OutputId.ToString());
            // Matching compares strings. For selected OutputIds 1 and 2 and ports "2" and "3", the
            // match is {"2"}.
            var matchkeys = selectedEqPorts.Intersect(portLinkStateList.Select(s => s[portKey]));

            if (matchkeys == null || !matchkeys.Any())
            {
                return;
            }

            // The whole filtered list is sent, including unmatched ports such as "3" in the
            // example above.
            Messenger.Default.Send(portLinkStateList, "Notify.Device.LinkState");
        }

        /// <summary>
        /// Flattens currentFrameRateList into key/value pairs and passes the currentFrameRate value
        /// to UpdateFrameRate. For example, [{"currentFrameRate":"60"}] gives the pair
        /// ("currentFrameRate","60") and a frame rate of 60.
        /// </summary>
        private void CurrentFrameRateChange(JObject jObject)
        {
            var jToken = jObject["data"]["eventData"]["currentFrameRateList"];
            if (jToken == null)
            {
                return;
            }

            {
                LogHelper.WriteLog("XxControllerListener.CurrentFrameRateChange", jObject.ToString(), ErrLevel.Info);
                var strList = new List<KeyValuePair<string, string>>();
                GetJsonKeyValue(jToken.ToString(), ref strList);
                var currentFrameRateKey = "currentFrameRate";
                // The existence test is a case-insensitive substring match, but the Find below
                // needs the exact key and takes the first such pair.
                if (strList.Count > 0 && strList.Exists(r => r.Key.ToLower().Contains(currentFrameRateKey.ToLower())))
                {
                    var value = strList.Find(r => r.Key == currentFrameRateKey).Value;
                    UpdateFrameRate(double.Parse(value));
                }
            }
        }
        /// <summary>
        /// Expects a JSON array of objects. Primitive values are added in document order; object or
        /// array values are serialized again and passed back into this method.
        /// </summary>
        private static void GetJsonKeyValue(string json, ref List<KeyValuePair<string, string>> strList)
        {
            JArray jo = (JArray)JsonConvert.DeserializeObject(json);
            foreach (var item in jo)
            {
                JObject item1 = (JObject)item;
                foreach (var KeyValue in item1)
                {
                    if (KeyValue.Value.GetType() == typeof(JObject) || KeyValue.Value.GetType() == typeof(JArray))
                    {
                        GetJsonKeyValue(KeyValue.Value.ToString(), ref strList);
                    }
                    else
                    {
                        var k = new KeyValuePair<string, string>(KeyValue.Key, KeyValue.Value.ToString());
                        strList.Add(k);
                    }
                }
            }
        }
        /// <summary>
        /// Stores the rate in the shared ConstValue singleton, then broadcasts the stored value so
        /// subscribers and later readers see the same number.
        /// </summary>
        private void UpdateFrameRate(double frameRate)
        {
            ConstValue.Instance.CurrentFrame = frameRate;
            Messenger.Default.Send(ConstValue.Instance.CurrentFrame, Common.Public.Enums.MessengerToken.UpdateLopFrame);
        }
        #endregion
    }
}
