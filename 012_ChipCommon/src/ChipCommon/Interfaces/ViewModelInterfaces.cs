using System;
using System.Collections.Generic;
using ChipCommon.Model;
using Nova.DMLayer.Object.ChipCommonData;
using Nova.DMLayer.Object.XxController;

namespace ChipCommon.Interfaces
{
    /// <summary>
    /// A chip's extend view model as the host's register editor drives it: the editor hands it the
    /// registers, takes the register changes it notifies and gives it back the register values.
    /// </summary>
    public interface IUCPropertyNotify
    {
        Action<List<UCPropertyNotifyModel>> UCPropertyNotify { get; set; }

        List<Register> RegisterList { get; set; }

        List<RegisterModel> ListTransfer { get; set; }

        void SetUCPropertyValue(Register register);

        void UpdateDataFromRecvcard();

        void SetAllRegisterToNormalMode(List<Register> registers);
    }

    /// <summary>
    /// The chip's current-gain (brightness) table, for calibration.
    /// </summary>
    public interface IChipCurrentGain
    {
        void SetGainInfo(GainInfo gainInfo);

        GainInfo GetGainInfo();

        CurrentGainStepInfo GetGainStepInfo();

        DefaultGain GetDefaultGain();

        CurrentGainStepInfo CreateDefineCurrentGainStepInfo();
    }
}
