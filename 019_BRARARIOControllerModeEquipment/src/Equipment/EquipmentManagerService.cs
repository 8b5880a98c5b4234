using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using BRARARIO.ControllerMode._5G;
using BRARARIO.ControllerMode.XxController;
using BRARARIO.ControllerMode.XxController.UServer;

namespace BRARARIO.ControllerMode.Equipment
{
    /// <summary>
    /// The controllers the program has found and the equipment (receiver cards) behind them that
    /// the user can select.
    /// </summary>
    public class EquipmentManagerService
    {
        private readonly ConcurrentDictionary<string, XxControllerInfo> _controllers = new ConcurrentDictionary<string, XxControllerInfo>();
        private readonly List<AbstractEquipment> _equipments = new List<AbstractEquipment>();

        /// <summary>
        /// A snapshot of the selectable equipment.
        /// </summary>
        public List<AbstractEquipment> Equipments
        {
            get
            {
                lock (_equipments)
                {
                    return new List<AbstractEquipment>(_equipments);
                }
            }
        }

        /// <summary>
        /// The selectable equipment by id.
        /// </summary>
        public Dictionary<string, AbstractEquipment> GetEquipmentDic()
        {
            lock (_equipments)
            {
                return _equipments.GroupBy(item => item.Id.ToString()).ToDictionary(group => group.Key, group => group.First());
            }
        }

        public XxControllerInfo GetControllerInfo(string ip)
        {
            return ip != null && _controllers.TryGetValue(ip, out var info) ? info : null;
        }

        /// <summary>
        /// Forgets the network controllers and their receiver cards; serial (Mars) ones stay.
        /// </summary>
        public void ClearControllerReceiverCard()
        {
            lock (_equipments)
            {
                _equipments.RemoveAll(item => !(item is MarsControllerEquipment));
            }
            foreach (var entry in _controllers.Where(entry => entry.Value.ConnectionMode != EquipmentConnectionMode.Serial).ToList())
            {
                _controllers.TryRemove(entry.Key, out _);
            }
        }

        /// <summary>
        /// Adds a directly connected controller and one equipment per licensed cabinet; cabinets
        /// already there are not added twice.
        /// </summary>
        public void AddMxController(XxControllerInfo controllerInfo)
        {
            AddController(controllerInfo, (cabinet, basic) => new MxControllerEquipment(controllerInfo, cabinet, basic));
        }

        /// <summary>
        /// Adds a cascaded controller and its cabinets.
        /// </summary>
        public void AddCxController(XxControllerInfo controllerInfo)
        {
            AddController(controllerInfo, (cabinet, basic) => new CxControllerEquipment(controllerInfo, cabinet, basic));
        }

        /// <summary>
        /// Adds a serial controller with the boards scanned behind it.
        /// </summary>
        public void AddMarsController((XxControllerInfo, List<MarsControllerEquipment>) controller)
        {
            AddMarsController(controller.Item1);
            if (controller.Item2 == null)
            {
                return;
            }
            lock (_equipments)
            {
                foreach (var equipment in controller.Item2)
                {
                    if (!_equipments.OfType<MarsControllerEquipment>().Any(item => item.Id2 == equipment.Id2))
                    {
                        _equipments.Add(equipment);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a serial controller whose boards are not scanned.
        /// </summary>
        public void AddMarsController(XxControllerInfo controllerInfo)
        {
            if (controllerInfo?.ControllerInfo?.IpAddress != null)
            {
                _controllers[controllerInfo.ControllerInfo.IpAddress] = controllerInfo;
            }
        }

        /// <summary>
        /// Adds a controller listed by the u-center, whose cabinets are not read.
        /// </summary>
        public void AddUServerController(ControllerUServer controller)
        {
            if (controller?.ip == null)
            {
                return;
            }
            _controllers[controller.ip] = new XxControllerInfo
            {
                ControllerInfo = new ControllerDetailInfo { IpAddress = controller.ip, Name = controller.modelName, CustomName = controller.modelName },
                ConnectionMode = EquipmentConnectionMode.TcpIp,
                LockState = new LockState(),
                IsUserver = true,
                IpAddressData = new IpAddressData { Address = controller.ip },
            };
        }

        /// <summary>
        /// The network adapter of that name when it is a 5 Gbit/s (or faster) Ethernet one;
        /// otherwise null.
        /// </summary>
        public NormalAdapterInfo GetFiveGbEAdapterInfo(string adapterName)
        {
            var adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(nic => nic.Name == adapterName
                && nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet && nic.Speed >= 5_000_000_000);
            return adapter == null ? null : new NormalAdapterInfo(adapter.Name, adapter.Description, adapter.OperationalStatus == OperationalStatus.Up);
        }

        private void AddController(XxControllerInfo controllerInfo, System.Func<JsonCabinetInfo, JsonCabinetBasicProp, AbstractEquipment> create)
        {
            var ip = controllerInfo?.ControllerInfo?.IpAddress;
            if (ip == null)
            {
                return;
            }
            _controllers[ip] = controllerInfo;
            lock (_equipments)
            {
                foreach (var cabinet in controllerInfo.CabinetInfoList ?? new List<JsonCabinetInfo>())
                {
                    if (_equipments.Any(item => item.IpAddress == ip && item.Id == cabinet.ID))
                    {
                        continue;
                    }
                    var basic = controllerInfo.CabinetBaseinfoList?.Find(item => item.Id == cabinet.ID);
                    _equipments.Add(create(cabinet, basic));
                }
            }
        }
    }
}
