using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Interfaces;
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
    /// its smart-settings steps, its calculator for a frame rate, and builds its register streams,
    /// sending them to the simulated receiver card.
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
            var card = NewCard(chipCode);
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
            // (IsSending off), and the host shows no chip page here.
            List<Block> packages;
            try
            {
                packages = ((ICommunication2)chip).GetPackages<Block>();
            }
            catch (Exception ex)
            {
                // 003 packs exactly its own 17 register groups by the modules' serial colour code.
                Console.WriteLine($"  packages: none for this card ({ex.GetType().Name})");
                return;
            }
            finally
            {
                CommonConstValue.Instance.IsSending = true;
            }
            Console.WriteLine($"  packages: {packages.Count}, at {string.Join(", ", packages.Select(block => $"{block.RegisterAddr:X8} ({block.Data?.Length} bytes)"))}");
            // The card's first frame-rate block read back (the first package, the rest of the block
            // blank), for a plug-in that reads its own.
            if (packages.Count > 0 && chip is IConvertChipReadDataFromScanBoard reader)
            {
                var block = new byte[Common.Params.ConstValue.Instance.OneFrequencyDataLenghtOfV2_1];
                Array.Copy(packages[0].Data, block, Math.Min(block.Length, packages[0].Data.Length));
                reader.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { ChipAutoAdjustRefreshData = block }, ref card);
                Console.WriteLine($"  read back: frame rate {chip.FrequencyDefaults[0].FixedValue} Hz ({chip.FrequencyDefaults[0].FrequencyType}), calibration modes {card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Count}");
            }
        }

        /// <summary>
        /// A cabinet of one serial 32-scan module and 60 chip register groups (008 lays out 60): PLL 4/2 over one
        /// part (GCLK = 2 DCLK), 256 GCLKs a scan, DCLK unit cycle 10 (12.5 MHz), blank 100.
        /// </summary>
        private static ReceiverCard NewCard(int chipCode)
        {
            var card = new ReceiverCard();
            card.ConstData.CabinetConstructionInfo.ModuleInfos = new[] { new ModuleInfo { DriverChipType = chipCode, ScanType = 32, ScreenDriverType = ModuleScreenDriverType.Serial } };
            card.ConstData.ChipRegisterGroups = Enumerable.Range(0, 60).Select(i => new RegValueGroup()).ToArray();
            card.ConstData.ChipRegisterGroups[2].Red = 2;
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
