/*
 * Handles the frequency settings for one receiver-card chip type. It computes DCLK, GCLK and
 * vertical-frequency limits from the scan and clock parameters, keeps the CardParam entries in
 * step with the selected one, and patches the byte streams sent to the scan board.
 * SetRegisterBadPoint is the main build path: it edits shared register groups on _receiverCard,
 * copies them for point correction and power-on, then generates three data streams and patches
 * each one through IReplacecbbAddress plus a byte at offset 123. The smart-setting overrides run
 * the base step first, then a static helper on the same card.
 */
using System;
using System.Linq;
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Chip_CFD635_ND_Pro.ExtendProperties;
using Chip_CFD635_ND_Pro.SmartSettings;
using Chip_CFD635_ND_Pro.SupportFrequency;
using Common.Controls;
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using Common.SmartSetting.CommonData;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using Nova.SampleFrameWork.Common;
using ScanBoardAccessor;

namespace Chip_CFD635_ND_Pro.SupportFrequency3_1;

/// <summary>
/// The attribute sets this plugin to frequency version V3_1, which matches the ChipAbstract3
/// formulas below.
/// </summary>
[ChipPlugin("CFD635_ND", "1", true, "1.0.0.1", "222222"
    , MainFrmDllFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.CommonUI.UC_FrequencyContent"
    , AddFrequencyFullName = "Nova.PDLayer.Plugins.ChipCommonUI.dll,Nova.PDLayer.Plugins.ChipCommon.AddFrequencyUIs.AddFrequency_CPNZSY3_1"
    , UpdateCapabilityFullName = "ChipCommon.dll,ChipCommon.Instances.UpdateCapabilityByCharp"
    , VsFreqVersion = FreVerionEnum.V3_1)]
public class Chip_CFD635_ND : ChipAbstract3<Chip_CFD635_ND_Capability>, ICommunication2, IConvertChipReadDataFromScanBoard, ICommonCbbInterface
{
    private const int VsyncDcyc = 6;
    private const int PreConfgDcyc = 20;
    private const int EnOpDcyc = 23;
    private const int EndDcyc = 2;

    private const int ChangeLDcyc = 2;

    /// <summary>
    /// Each card parameter drops its references before the base class clears its own state.
    /// </summary>
    protected override void ClearCardParamReferences()
    {
        foreach (var parameter in CardParam)
        {
            parameter.ClearReferences();
        }
        base.ClearCardParamReferences();
    }

    /// <summary>
    /// Only registers whose control DataContext is the extend view model get cleared. The
    /// null-conditional checks skip a missing Register list or control.
    /// </summary>
    protected override void ClearRegisterVMReferences()
    {
        if (Register?.Count > 0)
        {
            foreach (RegisterModel cp in Register)
            {
                if (cp.UC_Resister?.DataContext is UC_CFD635_ND_ExtendViewModel extVm)
                {
                    extVm.ClearReferences();
                }
            }
        }
        base.ClearRegisterVMReferences();
    }

    public override void AfterInitParam()
    {
        base.AfterInitParam();
        // Returns early when CardParam is null or SelectIndex is out of range, so only a valid
        // selected entry is refreshed.
        if (null == CardParam || SelectIndex >= CardParam.Count)
            return;

        CardParam[SelectIndex].SetParamStatus();
        CardParam[SelectIndex].UpdateDecodeParamRange();
    }
    /// <summary>
    /// The base class replaces its addresses first. Buffers shorter than 512 bytes are left
    /// untouched after that.
    /// </summary>
    public override void IReplace02Address(ref byte[] data, bool isSmartMode = false)
    {
        base.IReplace02Address(ref data, isSmartMode);

        if (data == null || data.Length < 512)
            return;

        // IReplacecbbAddress needs 1024 bytes. For a buffer of 512 to 1023 bytes it does nothing,
        // but offsets 425 and 473 below are still written. Smart mode is always passed as false
        // here.
        IReplacecbbAddress(data, isSmartMode: false);

        // _receiverCard.ConstData.ChipRegisterGroups[2].Red的bit15
        data[425] = (byte) (_receiverCard.ConstData.ChipRegisterGroups[2].Red.GetBitsValue(15, 15) == 1 ? 0x5A : 0x54);

        // 下发扫描卡 PWM 时序生成需要的额外参数
        data[473] = 0x00; //0-4位 
    }

    /// <summary>
    /// Buffers under 1024 bytes are ignored. Otherwise the base replacement runs before ChipHelper
    /// writes the card's CBB data, so ChipHelper's values are the ones that remain.
    /// </summary>
    public override void IReplacecbbAddress(byte[] data, bool isSmartMode = false)
    {
        if (data == null || data.Length < 1024)
            return;

        base.IReplacecbbAddress(data, isSmartMode);

        //【接收卡CBB寄存器】点校正地址必须从64开始
        ChipHelper.IReplacecbbData(data, _receiverCard);
    }

    /// <summary>
    /// Patches the point-correction stream. Offset 123 is written after the address replacement, so
    /// 0x03 is the final value there. The buffer needs at least 124 bytes, or the index throws.
    /// </summary>
    private void IReplacecbbBadPoint(byte[] data)
    {
        IReplacecbbAddress(data, isSmartMode: false);
        //统一设备01指令第9项 0x00 0x16为 out display点校正
        //统一指令09 0x 02为 低灰
        data[123] =(byte) 0x03;
    }

    /// <summary>
    /// Same as IReplacecbbBadPoint, but writes 0x2A at offset 123 for the power-on stream.
    /// </summary>
    private void IReplacecbbPowerOn(byte[] data)
    {
        IReplacecbbAddress(data, isSmartMode: false);
        //统一设备01指令第9项 0x00 0x16为 out display点校正
        //统一指令09 0x 02为 低灰
        data[123] =(byte) 0x2A;
    }
    
    /// <summary>
    /// Expects _receiverCard to be non-null: only the condition is null-guarded, and the branches
    /// dereference it directly. isSmartMode only reaches ScanboardCbbData.
    /// </summary>
    public void SetRegisterBadPoint(bool isSmartMode= false)
    {
        // The null chain treats a missing FourthCorrectParameter as disabled, which clears bit 6
        // of group 17 for R, G and B instead of setting it.
        if (_receiverCard?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn ?? false)
        {
            _receiverCard.ConstData.ChipRegisterGroups[17].Red = _receiverCard.ConstData.ChipRegisterGroups[17].Red.SetBitsValue(6, 6, 1);
            _receiverCard.ConstData.ChipRegisterGroups[17].Green = _receiverCard.ConstData.ChipRegisterGroups[17].Green.SetBitsValue(6, 6, 1);
            _receiverCard.ConstData.ChipRegisterGroups[17].Blue = _receiverCard.ConstData.ChipRegisterGroups[17].Blue.SetBitsValue(6, 6, 1);
        }
        else
        {
            _receiverCard.ConstData.ChipRegisterGroups[17].Red = _receiverCard.ConstData.ChipRegisterGroups[17].Red.SetBitsValue(6, 6, 0);
            _receiverCard.ConstData.ChipRegisterGroups[17].Green = _receiverCard.ConstData.ChipRegisterGroups[17].Green.SetBitsValue(6, 6, 0);
            _receiverCard.ConstData.ChipRegisterGroups[17].Blue = _receiverCard.ConstData.ChipRegisterGroups[17].Blue.SetBitsValue(6, 6, 0);
        }
        
        // Group 17 has to be changed before this copy and the power-on copy so that both carry the
        // new bit 6. Bits 4..3 of register 1 are set to 0x3 in the copy only, so the display
        // registers keep their value.
        _receiverCard.ConstData.ChipRegisterBadPoint = _receiverCard.ConstData.ChipRegisterGroups.CopyRegValueGroup();
        _receiverCard.ConstData.ChipRegisterBadPoint.SetSync(RGBType.Red, 0x01, 0x0f, 0x00,
            _receiverCard.ConstData.ChipRegisterBadPoint[1].Red.SetBitsValue(4, 3, 0x3));//修改低灰点校正
        _receiverCard.ConstData.ChipRegisterBadPoint.SetSync(RGBType.Green, 0x01, 0x0f, 0x00,
            _receiverCard.ConstData.ChipRegisterBadPoint[1].Green.SetBitsValue(4, 3, 0x3));//修改低灰点校正
        _receiverCard.ConstData.ChipRegisterBadPoint.SetSync(RGBType.Blue, 0x01, 0x0f, 0x00,
            _receiverCard.ConstData.ChipRegisterBadPoint[1].Blue.SetBitsValue(4, 3, 0x3));//修改低灰点校正

        // The timing table depends on DriverDclkMode: mode 3 gets the first table and every other
        // mode gets the second.
        var latRamBadPoint = _receiverCard.Scanboard02Info.DriverDclkMode == 3
            ? new byte[]
            {
                16, 20, 24, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 40, 40, 40, 40, 40, 40, 40
                , 40, 40, 40, 40, 40, 40, 40, 40, 40, 44, 44, 44, 44, 44, 44, 44,
            }
            : new byte[]
            {
                8, 10, 12, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 20, 20, 20, 20, 20, 20, 20
                , 20, 20, 20, 20, 20, 20, 20, 20, 20,22,22,22,22,22,22,22,
            };

        // LatRamDisplay and LatRamPowerOn reference the same array instance, so a change through
        // one is visible through the other.
        _receiverCard.ConstData.LatRamDisplay = latRamBadPoint;
        _receiverCard.ConstData.LatRamPowerOn = latRamBadPoint;//点校正、低灰 都用此时序
        _receiverCard.ConstData.LatRamBadPoint = new byte[] { 0x12, 0x12, 0x12};

        // The three streams are built in order: display, point correction, then power-on. Each one
        // is generated from the card's current state and then patched by its own replace method.
        _receiverCard.Scanboard02Info.SendDataDisplay = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode); //生成GBA数据流
        IReplacecbbAddress(_receiverCard.Scanboard02Info.SendDataDisplay);

        //防护0窗口的生成
        _receiverCard.Scanboard02Info.SendDataBadPoint = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode); //生成GBA数据流
        IReplacecbbBadPoint(_receiverCard.Scanboard02Info.SendDataBadPoint);

        // This refreshes the power-on register copy from the edited groups just before that stream
        // is generated.
        _receiverCard.ConstData.ChipRegisterLatPower = _receiverCard.ConstData.ChipRegisterGroups.CopyRegValueGroup(); //下发点校正
        _receiverCard.Scanboard02Info.SendDataPowerOn = ReceiverCardOperate.Instance.ScanboardCbbData(_receiverCard, isSmartMode); //生成GBA数据流
        IReplacecbbPowerOn(_receiverCard.Scanboard02Info.SendDataPowerOn);
    }
    /// <summary>
    /// 获取刷新率计算使用的垂直频率最大值
    /// DCLK最大值-VS最大值决定了GetRefeshVsMax
    /// </summary>
    /// <returns></returns>
    public override double GetRefeshVsFreMax()
    {
        // tmpRatio turns DclkFreMax into a period. For example, with DclkFreMax = 25,
        // ShiftUnitPerScan = 1, ScanNum = 32 and VsFrontporch = 0 in the non-3 mode: 5 × 8 × (66 +
        // 1 + 512 + 64 + 2) = 25800, and 1e9 / 25800 gives 38759.69.
        var tmpRatio = 125d / DclkFreMax;
        var vsFrequency = 0.0;

        // Mode 3 uses a base of 106 instead of 66 and halves the factor of 8.
        if (_receiverCard.Scanboard02Info.DriverDclkMode != 3)
        {
            //混合时序 可以三合一、二合一、一分二； 单个发送到同一长度 时序不变
            vsFrequency = tmpRatio * 8 * (66 + ShiftUnitPerScan + 16 * ScanNum * ShiftUnitPerScan + ScanNum * 2 + 2) + VsFrontporch;
        }    
        else
        {
            //动态时序中
            vsFrequency = tmpRatio * 8 / 2.0 * (106 + ShiftUnitPerScan + 16 * ScanNum * ShiftUnitPerScan + ScanNum * 2 + 2) + VsFrontporch;
        }

        return Math.Round(Math.Pow(10,9) / vsFrequency, 2);
    }

    /// <summary>
    /// Reads the field rate from GetMaxFrequency. Through GetDclkTMin, this also overwrites
    /// CapabilityParam.TDclkFreMin.
    /// </summary>
    public override double GetDclkFreMin()
    {
        
        var filedRate = GetMaxFrequency();
        var dclkFrequency = GetDclkTMin(filedRate);
        
        // Converts the minimum DCLK period to a frequency: a period of 5 gives 1 / 40 × 1000 = 25.
        return Math.Round(1.0 / (dclkFrequency * 8) * 1000, 2);
    }

    public override double GetDclkFreMin(float filedRate)
    {
        // A non-positive field rate falls back to 60, so the division below never uses zero or a
        // negative value.
        if (filedRate <= 0)
        {
            filedRate = 60;
        }
        var dclkFrequency = GetDclkTMin(filedRate);
        return Math.Round(1.0 / (dclkFrequency * 8) * 1000, 2);
    }

    /// <summary>
    /// 获取绘制场频与DCLK频率最小值关系图表的y轴值
    /// </summary>
    /// <returns></returns>
    public override double GetDclkTMin()
    {
        var filedRate = GetMaxFrequency();
        var tDclk = GetDclkTMin(filedRate);

        return tDclk;
    }
    /// <summary>
    /// 获取绘制场频与DCLK频率最小值关系图表的y轴值
    /// </summary>
    /// <returns></returns>
    public override double GetDclkTMin(float filedRate)
    {
        if (filedRate <= 0)
        {
            filedRate = 60;
        }
        // lastDcyc counts cycles per frame. With ConfgDcyc = 20, ScanNum = 32 and DataOutDcyc = 1
        // it is 49 + 100 + 512 + 64 + 2 = 727. The frame time minus the front porch is then spread
        // over 727 × 8 units.
        var lastDcyc = 49 + 5 * ConfgDcyc + 16 * ScanNum * DataOutDcyc + ScanNum * 2 + 2;
        var tDclk = (Math.Pow(10,9) / filedRate - VsFrontporchNs) / lastDcyc / 8;
        
        // Side effect: the capability value is stored truncated to uint, while the caller gets the
        // unrounded double.
        _receiverCard.ConstData.CapabilityParam.TDclkFreMin = (uint) tDclk;

        return tDclk;
    }

    /// <summary>
    /// 站灰的GCLK最小值
    /// </summary>
    /// <returns></returns>
    public override double GetGclkFreMin()
    {
        // The minimum is DclkFreMin divided by 31, so a DclkFreMin of 31 gives 1.
        return 1.0 / 31 * DclkFreMin;
    }

    /// <summary>
    /// 踩灰的GCLK最大值
    /// </summary>
    /// <returns></returns>
    public override double GetGclkFreMax()
    {
        return 31* DclkFreMax;
    }

    public override void UpdateAllPreinstallsParams()
    {
        if (FrequencyDefaults == null) return;
        // The loop runs over FrequencyDefaults but indexes CardParam, so CardParam must hold at
        // least that many entries. DclkFreMin is recomputed before every save.
        for (var i = 0; i < FrequencyDefaults.Count; i++)
        {
            DclkFreMin = GetDclkFreMin();
            CardParam[i].SaveUIParamToReceiverCard();
            CardParam[i].UpdateCapability(CardParam[i].GetFrequencyModel().RangeValueMax);
        }
    }

    public override void UpdateGlobalParam(ReceiverParamEnum paramEnum)
    {
        try
        {
            // Enum values not listed here change nothing. Min throws on an empty CardParam, and
            // that exception is caught and logged below.
            switch (paramEnum)
            {
                case ReceiverParamEnum.ParamRefreshMaxProperty:
                    // DclkFreMax is 125 divided by the smallest DclkClock key, rounded to two
                    // decimals through a string. A smallest key of 5 gives 25.00. ParamAll reaches
                    // the same rounding with Math.Round.
                    DclkFreMax = Convert.ToDouble((125.0f / CardParam.Min(x => x.DclkClock.Key)).ToString("F2"));
                    break;
                case ReceiverParamEnum.ParamBrightEfficiency:
                    BrightEfficiency = CardParam.Min(x => x.BrightEfficiency);
                    break;
                case ReceiverParamEnum.ParamAll:
                    DclkFreMax = Math.Round(125.0f / CardParam.Min(x => x.DclkClock.Key), 2);
                    BrightEfficiency = CardParam.Min(x => x.BrightEfficiency);
                    break;
            }
        }
        catch (Exception ex)
        {
            // 录制日志
            LogHelper.WriteLog(new MsgInfo
            {
                Caption = "ICND2055_ND场频3.0更新参数异常=>UpdateGlobalParam",
                Content = ex.Message,
                ErrLevel = ErrLevel.Error,
            });
        }
    }

    /// <summary>
    /// 联动
    /// </summary>
    /// <param name="paramEnum"></param>
    public override void SynAllFreParam(ReceiverParamEnum paramEnum)
    {
        try
        {
            // Linking is skipped while editing is in progress. It also stops when the card's
            // selected chip is missing or has a different ModeName than this one.
            if (Common.Params.ConstValue.Instance.IsEditing) return;

            var cChipCommon = _receiverCard?.ChipList?[_receiverCard.SelectChipModelIndex] as IChipCommon;

            var cip = this as IChipCommon;

            if (cChipCommon == null || cip == null || cChipCommon.ModeName != cip.ModeName) return;

            switch (paramEnum)
            {
                case ReceiverParamEnum.ParamBlankTime:
                    {
                        // Each case copies one field from the selected entry into every entry,
                        // including the selected entry itself.
                        CardParam.ForEach(x => x.BlankTime = CardParam[SelectIndex].BlankTime);
                        break;
                    }
                case ReceiverParamEnum.ParamUcBlankOpenTime:
                    {
                        CardParam.ForEach(x => x.BalnkStartTimecbb = CardParam[SelectIndex].BalnkStartTimecbb);
                        break;
                    }
                case ReceiverParamEnum.ParamRowChangPointEndLabCbb:
                    {
                        CardParam.ForEach(x => x.RowChangPointEndLabCbb =  CardParam[SelectIndex].RowChangPointEndLabCbb);
                        break;
                    }
                case ReceiverParamEnum.ParamRowCtrlEndCbb:
                    {
                        CardParam.ForEach(x => x.RowCtrlEndCbb = CardParam[SelectIndex].RowCtrlEndCbb);
                        break;
                    }
                case ReceiverParamEnum.ParamTCLK:
                    {
                        CardParam.ForEach(x => x.DclkMode = CardParam[SelectIndex].DclkMode);
                    }
                    break;
            }
            // Runs for every paramEnum, including values with no case above. Only the selected
            // entry is saved and has its capability updated, with -1.
            CardParam[SelectIndex].SaveUIParamToReceiverCard();//联动后往下层赋值
            CardParam[SelectIndex].UpdateCapability(-1);
        }
        catch (Exception ex)
        {
            // 录制日志
            LogHelper.WriteLog(new MsgInfo
            {
                Caption = "CFD635_ND场频3.0更新参数异常=>UpdateGlobalParam",
                Content = ex.Message,
                ErrLevel = ErrLevel.Error,
            });
        }
    }
/**
*   CFD635_ND__3.0智能矫正相关
*/
    #region 智能设置相关
    /// <summary>
    /// 填写扫描面板属性： EMMC型号；驱动芯片型号；牛眼灯个数； 牛眼灯位置 等等
    /// </summary>
    public override bool FilledModuleInfoToScanBoardProperty()
    {
        // The base result is ignored, and the method always returns true. The other smart-setting
        // overrides below follow the same pattern.
        base.FilledModuleInfoToScanBoardProperty();
        Chip_CFD635_ND_AutoSetProperty.FilledModuleInfoToScanBoardProperty(_receiverCard);


        return true;
    }


    /// <summary>
    /// 索引匹配过后，修改扫描板参数
    /// </summary>
    /// <returns></returns>
    public override bool UpdateScanBoardParamAfterScanSetting(AutoSetStepParam param)
    {
        base.UpdateScanBoardParamAfterScanSetting(param);
        // The helper is given _receiverCard rather than anything taken from param.
        Chip_CFD635_ND_AutoSetProperty.UpdateScanBoardParamAfterScanSetting(_receiverCard);
        return true;
    }

    /// <summary>
    /// 数据分配结束后，更改扫描板参数
    /// </summary>
    public override bool UpdateScanBoardParamAfterDistributionFinish(AutoSetStepParam param)
    {
        base.UpdateScanBoardParamAfterDistributionFinish(param);
        Chip_CFD635_ND_AutoSetProperty.UpdateScanBoardParamAfterDistributionFinish(_receiverCard);
        return true;
    }

    /// <summary>
    /// 退回扫描板对话框之前的参数更新
    /// </summary>
    /// <param name="card"></param>
    public override void UpdateScanParamBeforeReturnScanSetting(ReceiverCard card)
    {
        // The card argument goes only to the base call. The helper works on _receiverCard.
        base.UpdateScanParamBeforeReturnScanSetting(card);
        Chip_CFD635_ND_AutoSetProperty.UpdateScanParamBeforeReturnScanSetting(_receiverCard);//刷新索引 ROMDataBytes
    }
    #endregion
}
