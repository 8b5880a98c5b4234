using System;
using System.Linq;
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Params;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using ScanBoardAccessor;
using StandIns;
using ThirdGenProtocolLib;

namespace Tests
{
    /// <summary>
    /// The host's side for a chip plug-in's tests: the program's card, no chip page shown
    /// (IsSending), the simulated card as the Accessor; all put back afterwards.
    /// </summary>
    public abstract class ChipHostTestBase : IDisposable
    {
        private readonly ReceiverCard _savedCard = CommonConstValue.Instance.ReceiverCardInstance;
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
            SendScanBoardParameters.Instance.Accessor = null;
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

        protected byte[] Read(uint address, int length)
        {
            return _simulated.ReadData(new PackageRequestV3 { ScanboardAddr = address, Length = length }, true).Data;
        }
    }
}
