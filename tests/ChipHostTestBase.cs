using System;
using System.Collections.Generic;
using System.Linq;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Params;
using Common.Public.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using ScanBoardAccessor;
using StandIns;
using ThirdGenProtocolLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The host's side for a chip plug-in's tests: the program's card, no chip page shown
    /// (IsSending), the simulated card as the Accessor; all put back afterwards.
    /// </summary>
    public abstract class ChipHostTestBase : IDisposable
    {
        private readonly ReceiverCard _savedCard = CommonConstValue.Instance.ReceiverCardInstance;
        private readonly int _savedBlockLength = ConstValue.Instance.OneFrequencyDataLenghtOfV2_1;
        protected readonly SimulatedReceiverCard _simulated = new SimulatedReceiverCard();
        protected readonly ReceiverCard _card;

        protected ChipHostTestBase(ReceiverCard card)
        {
            _card = card;
            SendScanBoardParameters.Instance.Accessor = _simulated;
            CommonConstValue.Instance.IsSending = true;
            CommonConstValue.Instance.ReceiverCardInstance = card;
        }

        public virtual void Dispose()
        {
            CommonConstValue.Instance.ReceiverCardInstance = _savedCard;
            CommonConstValue.Instance.IsSending = false;
            ConstValue.Instance.IsEditing = false;
            ConstValue.Instance.OneFrequencyDataLenghtOfV2_1 = _savedBlockLength;
            ConstFunctionList.Instance.IsSupportScanP615 = false;
            SendScanBoardParameters.Instance.Accessor = null;
        }

        /// <summary>
        /// One serial 32-scan module of the chip over groupCount register groups; DCLK unit cycle
        /// 10 (12.5 MHz); blank 100; the shift units given.
        /// </summary>
        protected static ReceiverCard SerialCard(int chipCode, int groupCount, uint shiftUnits)
        {
            var card = new ReceiverCard();
            card.ConstData.CabinetConstructionInfo.ModuleInfos = new[] { new ModuleInfo { DriverChipType = chipCode, ScanType = 32, ScreenDriverType = ModuleScreenDriverType.Serial } };
            card.ConstData.ChipRegisterGroups = Enumerable.Range(0, groupCount).Select(i => new RegValueGroup()).ToArray();
            card.ConstData.CapabilityParam.DclkUnitCycle = 10;
            card.ConstData.CapabilityParam.ShiftUnitCount = shiftUnits;
            card.ConstData.DecodeParamCBB.BlankTime = 100;
            return card;
        }

        /// <summary>
        /// The plug-in registered under code as the host makes it, with a capability for each
        /// frame rate given.
        /// </summary>
        protected T NewChip<T>(int code, params float[] frameRates) where T : IChipCommon
        {
            ChipFactoryHelper.CreateUserControl(code.ToString(), "0", TransferState.Normal, out _, false);
            var chip = (T)_card.Chip;
            if (frameRates.Length > 0)
            {
                chip.FrequencyDefaults = frameRates.Select(rate => new AddFrequencyModel { FixedValue = rate, RangeValueMax = rate }).ToList();
                chip.InitParam(TransferState.Normal);
            }
            return chip;
        }

        /// <summary>
        /// The chip's register streams leave a parameter area and a CBB too short for their
        /// offsets untouched.
        /// </summary>
        protected static void AssertShortBuffersAreLeftAlone<T>(ChipAbstract<T> chip) where T : class, ICapabilityBase, new()
        {
            var area02 = new byte[400];
            chip.IReplace02Address(ref area02);
            var cbb = new byte[1000];
            chip.IReplacecbbAddress(cbb);
            Assert.All(area02.Concat(cbb), value => Assert.Equal(0, value));
        }

        /// <summary>
        /// A blank time changed at the second frame rate reaches the first; nothing is copied
        /// while a value is being edited, nor for a chip the card has not selected. The chip is
        /// made for 60 and 120 Hz.
        /// </summary>
        protected void AssertBlankTimeReachesTheOtherFrameRates<T>(ChipAbstract<T> chip) where T : Chip_CapabilityBaseV2_1, new()
        {
            _card.ChipList = new List<object> { chip };
            chip.SelectIndex = 1;
            chip.CardParam[1].BlankTime = 300;

            chip.CardParam[1].CapParamChangeComplete(ReceiverParamEnum.BlankTime, MessengerToken.CapParam_ValueChange);
            Assert.Equal(300, chip.CardParam[0].BlankTime);

            chip.CardParam[1].BlankTime = 400;
            ConstValue.Instance.IsEditing = true;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            ConstValue.Instance.IsEditing = false;
            _card.ChipList = null;
            chip.SynAllFreParam(ReceiverParamEnum.BlankTime);
            Assert.Equal(300, chip.CardParam[0].BlankTime);
        }

        protected byte[] Read(uint address, int length)
        {
            return _simulated.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true).Data;
        }
    }

    /// <summary>
    /// The host's path for a DP chip: the base's, with the program's DP chip settings.
    /// </summary>
    public abstract class DpChipHostTestsBase : ChipHostTestBase
    {
        protected DpChipHostTestsBase(int chipCode, DPChipsSetting setting)
            : base(NewCard(chipCode))
        {
            CommonConstValue.Instance.DPChipsSetting = setting;
        }

        public override void Dispose()
        {
            base.Dispose();
            CommonConstValue.Instance.DPChipsSetting = null;
        }

        /// <summary>
        /// One serial 32-scan module over 32 register groups; PWM count 101 (register 2), shadow
        /// steps 0 and 4 (register 3), two PWM frames (register 4); DCLK unit cycle 10
        /// (12.5 MHz); blank 100; 320 shift units.
        /// </summary>
        internal static ReceiverCard NewCard(int chipCode)
        {
            var card = SerialCard(chipCode, 32, 320);
            card.ConstData.ChipRegisterGroups[2].Red = 100;
            card.ConstData.ChipRegisterGroups[3].Red = 4;
            card.ConstData.ChipRegisterGroups[4].Red = 1;
            return card;
        }
    }
}
