using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerNetworkLayer;
using BRARARIO.MarsProxy.Mars;
using Commom.Helper;
using Frame.CustomCommon;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using ProtocalLibComomon;
using ScanBoardAccessor;
using Singleton;

namespace Nova.DeviceManager.MVVM
{
    /// <summary>
    /// The device list: the serial controllers of the Mars server (by port) and the controllers
    /// the network discovery found (by IP address). Confirming a device selects the receiver
    /// cards behind it, hands their accessor to the card commands and takes the program the card
    /// runs.
    /// </summary>
    public class DeviceManagerWindowViewModel : ViewModelBase
    {
        private string _selectedDevice;
        private RelayCommand _confirmSelectionsCommand;

        public static DeviceManagerWindowViewModel Instance
        {
            get { return NormalSingleton<DeviceManagerWindowViewModel>.Instance; }
        }

        /// <summary>
        /// Raised after a device was selected.
        /// </summary>
        public event Action DeviceChangeEvent;

        public ObservableCollection<string> Devices { get; } = new ObservableCollection<string>();

        public string SelectedDevice
        {
            get { return _selectedDevice; }
            set { Set(ref _selectedDevice, value); }
        }

        /// <summary>
        /// Lists the devices again; the device selected last is chosen when it is listed.
        /// </summary>
        public void OnAfterRefreshOrLoad()
        {
            var devices = LCTMarsServerProxy.Instance.Equipments.Select(equipment => equipment.PortName)
                .Concat(NormalSingleton<XxDeviceInfoManagerService>.Instance.DeviceInfoList.Select(device => device.Ip))
                .Distinct().ToList();
            Devices.Clear();
            devices.ForEach(Devices.Add);
            var last = NormalSingleton<SelectedEquipmentManager>.Instance.LastSelectConnectionDevice;
            SelectedDevice = devices.Contains(last) ? last : devices.Contains(SelectedDevice) ? SelectedDevice : null;
        }

        public RelayCommand ConfirmSelectionsCommand
        {
            get { return _confirmSelectionsCommand ?? (_confirmSelectionsCommand = new RelayCommand(ConfirmSelections)); }
        }

        private void ConfirmSelections()
        {
            var device = SelectedDevice;
            if (device == null)
            {
                return;
            }
            var equipments = EquipmentsOf(device);
            // A serial controller is listed without its cards until they are scanned.
            if (equipments.Count == 0 && LCTMarsServerProxy.Instance.Equipments.Exists(equipment => equipment.PortName == device))
            {
                NormalSingleton<XxControllerInfoService>.Instance.ComplateConnectAllControllerEventHandler(LCTMarsServerProxy.Instance.Equipments, device, CommonApplication.ConstValue.isLCTStartImage);
                equipments = EquipmentsOf(device);
            }
            var selected = NormalSingleton<SelectedEquipmentManager>.Instance;
            selected.ConnectionDevice = device;
            selected.LastSelectConnectionDevice = device;
            // The window's device button shows the chosen device (ControlName) once the dialog closes.
            Common.Params.ConstValue.Instance.ControlName = device;
            selected.SelectedEquipmentList = equipments;
            if (equipments.Count > 0)
            {
                selected.SelectedEquipmentConnectionMode = equipments[0].ConnectionMode;
                SendScanBoardParameters.Instance.Accessor = StandIns.SimulatedReceiverCard.Of(equipments[0]);
                // The commands keep the accessor they are made with.
                SendScanBoardParameters.Instance.Param = null;
                SendScanBoardParameters.Instance.ParamRead = null;
                // The program the card runs (its function list) is the one the window's link
                // checks take.
                var functions = SendScanBoardParameters.Instance.ParamRead.ReadFunctionList();
                if (functions.Item1 == PackageResult.Success)
                {
                    var card = CommonConstValue.Instance.ReceiverCardInstance ?? (CommonConstValue.Instance.ReceiverCardInstance = new ReceiverCard());
                    card.Program.IniInfo.FunctionBytes = functions.Item2;
                    FunctionHelper.ConvertToFunctionByByte(functions.Item2);
                }
            }
            DeviceChangeEvent?.Invoke();
        }

        private static List<AbstractEquipment> EquipmentsOf(string device)
        {
            return NormalSingleton<EquipmentManagerService>.Instance.Equipments.Where(equipment => equipment.IpAddress == device).ToList();
        }
    }
}
