using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using ScanBoardAccessor;
using StandIns;
using ThirdGenProtocolLib;

namespace ChipHost
{
    /// <summary>
    /// The host's part for the chip plug-ins: loads each chip assembly built beside it, finds its
    /// [ChipPlugin] classes and, for each, creates it over a receiver card as the host does, runs
    /// its smart-settings steps, its calculator for a frame rate, and builds its register streams
    /// and frame-rate packages, sending them to the simulated receiver card and reading them back.
    /// </summary>
    internal static class Program
    {
        private const float FrameRate = 60;

        private static void Main()
        {
            var simulatedCard = new SimulatedReceiverCard();
            SendScanBoardParameters.Instance.Accessor = simulatedCard;
            // The host shows no chip page here: the chips leave their page controls alone.
            CommonConstValue.Instance.IsSending = true;
            // The length of a 2.1 frame-rate block on the card.
            Common.Params.ConstValue.Instance.OneFrequencyDataLenghtOfV2_1 = 8192;
            // A card reached over USB: the packages are third-generation writes.
            SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode = EquipmentConnectionMode.USB;
            var chipCode = 0;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "Chip_*.dll"))
            {
                foreach (var type in PluginTypes(Assembly.LoadFrom(file)))
                {
                    Run(type, ++chipCode, simulatedCard);
                }
            }
        }

        /// <summary>
        /// The [ChipPlugin] classes of an assembly; the types that do not load here (WPF views on
        /// Linux) are left out.
        /// </summary>
        private static Type[] PluginTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }
            return types.Where(type => type != null && !type.IsAbstract && type.GetCustomAttribute<ChipPluginAttribute>() != null).ToArray();
        }

        private static void Run(Type type, int chipCode, SimulatedReceiverCard simulatedCard)
        {
            var card = NewCard(chipCode, type.GetCustomAttribute<ChipPluginAttribute>().ChipName);
            CommonConstValue.Instance.ReceiverCardInstance = card;
            // The DP chips' timing coefficients come with the card, as the host's chip library gives them.
            CommonConstValue.Instance.DPChipsSetting = new DPChipsSetting { K_ROW_EDGE = 1, K_OPEN_DET = 1, K_PWMWIDTH = 2, K_DISSHD_STEP = 1, K_PWM_STEP = 1 };
            ChipFactoryHelper.RegisterChip(chipCode, 0, type);
            ChipFactoryHelper.CreateUserControl(chipCode.ToString(), "0", TransferState.Normal, out var made, false);
            var chip = (IChipCommon)card.Chip;
            var plugin = chip.ChipPlugin;
            Console.WriteLine($"{type.FullName}: chip {plugin.ChipName}, group {plugin.GroupName}, version {plugin.AssemblyVersion}, frequency version {chip.VsFreqVersion}, made {made}");

            var scanStep = new AutoSetStepParam { ScanType = ModuleScanType.S128 };
            Console.WriteLine($"  smart settings: module info {Call(chip, "FilledModuleInfoToScanBoardProperty")}, scan {Call(chip, "UpdateScanBoardParamAfterScanSetting", scanStep)}, distribution {Call(chip, "UpdateScanBoardParamAfterDistributionFinish", scanStep)}, scan type S128 supported {Call(chip, "IsSupportScanType", scanStep)}");
            Call(chip, "UpdateScanParamBeforeReturnScanSetting", card);
            var capability = ((IEnumerable)type.GetProperty("CardParam").GetValue(chip)).OfType<Chip_CapabilityBaseV2_1>().First();
            // The recalculation the plug-in names ("Assembly.dll,Type"), found by its type name.
            var updaterName = plugin.UpdateCapabilityFullName.Split(',')[1];
            var updater = (IUpdateCapability)Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(updaterName)).First(found => found != null));
            updater.UpdateCapability<float>(capability, FrameRate);
            var param = card.ConstData.CapabilityParam;
            Console.WriteLine($"  {FrameRate} Hz: refresh {capability.RefreshRate} Hz, refreshes per frame {param.RefNumPerVs}, gray depth {param.GrayDepth} bits, GCLKs per scan {param.GclkCountPerScan}, shift units {param.ShiftUnitCount}, bright efficiency {capability.BrightEfficiency} %");

            var area02 = new byte[512];
            var args = new object[] { area02, false };
            type.GetMethod("IReplace02Address").Invoke(chip, args);
            area02 = (byte[])args[0];
            simulatedCard.SendData(new PackageRequestV3 { ScanboardAddr = 0x02000000, DataThree = area02 });
            var cbb = ReceiverCardOperate.Instance.ScanboardCbbData(card, false);
            ((ICommonCbbInterface)chip).IReplacecbbAddress(cbb, false);
            simulatedCard.SendData(new PackageRequestV3 { ScanboardAddr = 0x02000800, DataThree = cbb });
            ((ICommonCbbInterface)chip).SetRegisterBadPoint(false);
            var info = card.Scanboard02Info;
            Console.WriteLine($"  0x02 area on the card: {Hex(Read(simulatedCard, 0x02000000 + 425, 1))} at 425, {Hex(Read(simulatedCard, 0x02000000 + 493, 1))} at 493");
            Console.WriteLine($"  CBB area on the card (first 16 bytes): {Hex(Read(simulatedCard, 0x02000800, 16))}");
            Console.WriteLine($"  streams: display {info.SendDataDisplay?.Length}, bad point {info.SendDataBadPoint?.Length}, power on {info.SendDataPowerOn?.Length}, point detect {info.SendDataPointDtect?.Length} bytes; bad-point registers {card.ConstData.ChipRegisterBadPoint?.Length}, point-detect registers {card.ConstData.ChipRegisterPointDetect?.Length}");

            // The frame-rate packages the host sends (ICommunication2); building them ends the send
            // (IsSending off) for some, and the host shows no chip page here.
            var packages = ((ICommunication2)chip).GetPackages<Block>();
            CommonConstValue.Instance.IsSending = true;
            Console.WriteLine($"  packages: {packages.Count}, at {string.Join(", ", packages.Select(block => $"{block.RegisterAddr:X8} ({block.Data?.Length} bytes)"))}");
            packages.ForEach(block => simulatedCard.SendData(new PackageRequestV3 { ScanboardAddr = block.RegisterAddr, DataThree = block.Data }));
            // Read back as the plug-in reads the card, into a blank first page: the base plug-ins
            // take the 0x02 area, 003 and 011 the first 2.1 frame-rate block (its unwritten rest blank).
            var page = ((IEnumerable<RegisterModel>)type.GetProperty("Register").GetValue(chip)).First().Registers;
            page.ForEach(register => register.R = 0);
            var frameBlock = new byte[Common.Params.ConstValue.Instance.OneFrequencyDataLenghtOfV2_1];
            var held = Read(simulatedCard, 0x37000000, frameBlock.Length);
            Array.Copy(held, frameBlock, held.Length);
            var readArgs = new object[] { new CabinetConvertHelper.RecviverCardReadParam { Address200Data = Read(simulatedCard, 0x02000000, 512), ChipAutoAdjustRefreshData = frameBlock }, card };
            type.GetMethod("AnalysisChipRelatedData").Invoke(chip, readArgs);
            Console.WriteLine($"  read back: frame rate {chip.FrequencyDefaults[0].FixedValue} Hz, registers 1-6 (red) {string.Join(", ", page.Take(6).Select(register => register.R))}");
        }

        /// <summary>
        /// A cabinet of one serial 32-scan module (serial colour code R, G, B in order) and the chip
        /// register groups the plug-in lays out (003 17, the others 60, which 008 lays out): PLL
        /// 4/2 over one part (GCLK = 2 DCLK), 256 GCLKs a scan, DCLK unit cycle 10 (12.5 MHz),
        /// blank 100.
        /// </summary>
        private static ReceiverCard NewCard(int chipCode, string chipName)
        {
            var card = new ReceiverCard();
            card.ConstData.CabinetConstructionInfo.ModuleInfos = new[] { new ModuleInfo { DriverChipType = chipCode, ScanType = 32, ScreenDriverType = ModuleScreenDriverType.Serial, SerialRGBCode = new byte[] { 0, 1, 2, 3 } } };
            card.ConstData.ChipRegisterGroups = Enumerable.Range(0, chipName == "CFD656A" ? 17 : 60).Select(i => new RegValueGroup()).ToArray();
            // 008 holds its PLL in register 2 (P 4 in bits 6..2, M code 2), the others their M.
            card.ConstData.ChipRegisterGroups[2].Red = chipName == "ICND2167" ? 4 << 2 | 2 : 2u;
            card.ConstData.ChipRegisterGroups[3].Red = 4;
            card.ConstData.ChipRegisterGroups[4].Red = 1;
            card.ConstData.ChipRegisterGroups[5].Red = 64;
            // The parts a refresh of 008 (register 1 V: 2 parts) and 009 (register 5 V: 4 parts).
            card.ConstData.ChipRegisterGroups[1].VRed = 128;
            card.ConstData.ChipRegisterGroups[5].VRed = 2;
            card.ConstData.CapabilityParam.DclkUnitCycle = 10;
            card.ConstData.DecodeParamCBB.BlankTime = 100;
            return card;
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method).Invoke(target, args);
        }

        private static byte[] Read(SimulatedReceiverCard simulatedCard, uint address, int length)
        {
            return simulatedCard.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true).Data;
        }

        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data ?? new byte[0]);
        }
    }
}
