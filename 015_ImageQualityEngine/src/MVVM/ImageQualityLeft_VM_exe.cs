/*
 * Runs calibration for the selected frame-rate row. StartCollectFun checks the device, scanner,
 * light gun and chosen indicators, queues collect types on a DispatchHelper according to the row
 * view model's mode, then starts the run and feeds progress back into the row and the panel. Each
 * finished collect type stores its result in the shared imageEngineCollectInfo. A successful run
 * ends in SaveData, which writes that object as encrypted JSON; Init reads it back on load when
 * its saved frame rate matches the row. Pause, GoOn and StopCollectFun forward status changes to
 * the same dispatcher, and Pause and GoOn act only while ImageQualityIsStart is false, which
 * StartCollectFun holds from setup until its finally block.
 */
using CA410;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Enum;
using Common.ImageQuality.Interface;
using Common.Log;
using Common.Params;
using Commom.Helper;
using ImageQualityEngine.Collection;
using LangStrResource;
using Nova.Base.SplashToWPF;
using Nova.Codec.KeyCodec;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Controls.MessageBox;
using ProtocalLibComomon.Logic;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using ProtocalLibComomon;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// Overrides the base panel's collect, stop, load, save and reset steps and its pause and
    /// resume commands, running collection through a DispatchHelper.
    /// </summary>
    public class ImageQualityLeft_VM_exe : ImageQualityLeft_VM
    {
        /// <summary>
        /// Created anew by each run once its checks pass. StopCollectFun, Pause and GoOn send
        /// status to it, so they rely on a run having reached that point.
        /// </summary>
        DispatchHelper dispatch = null;

        /// <summary>
        /// Holds collected results and the saved configuration. Init fills it from the file, each
        /// collect type updates it during a run, and SaveData serializes it.
        /// </summary>
        public ImageEngineCollectInfo imageEngineCollectInfo = null;
        public ImageQualityLeft_VM_exe()
        {
            // Ensures a results object exists before Init or a run writes into it; creation is
            // skipped only when the field already holds one.
            if(imageEngineCollectInfo == null)
            {
                imageEngineCollectInfo = new ImageEngineCollectInfo();
            }
        }

        /// <summary>
        /// Checks run in order, and each failure shows a warning and returns. Every return passes
        /// through the finally block, so the button text, status, splash screen and
        /// ImageQualityIsStart are restored on all paths. The elapsed-time dialog appears only once
        /// the dispatcher was started.
        /// </summary>
        public override void StartCollectFun()
        {
            ImageQualityRight userControl = null;
            // Taken before any check, so the reported duration includes the time spent in the
            // confirmation dialog below.
            DateTime startTime = DateTime.Now;
            bool hasCollectTime = false;
            // Stays true unless the completion callback reports a failed run; the finally block
            // picks the success or error dialog from it.
            bool isAllow = true;
            try
            {
                // A deferred LINQ query over the checked rows; each later Any, Count and foreach
                // enumerates CollectModels again.
                var isSelectColles = CollectModels.Where(x => x.IsCheck);
                if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count == 0)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请先选择设备。", "img_PlsSelectDeviceFirst"), NovaMessageBoxImage.Warning);
                    return;
                }

                // A failed scanner state check aborts before any panel state changes.
                if (!PollingScannerLogic.Instance.CheckOneScannerState(5, 100, 100, null))
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("发送失败，请检查设备连接状态！", "Device_SendFialPleaseLink"), NovaMessageBoxImage.Warning);
                    return;
                }
                // The light gun is required only when some checked row is in auto or custom mode.
                // On an empty selection Any is false, and the count check below catches that case.
                if (isSelectColles.Any(x => (x.UserControl.DataContext as ImageQualityRight_VM).IsAutoSelect || (x.UserControl.DataContext as ImageQualityRight_VM).IsAdvanceSelect))
                {
                    if (LightGunCommon.Instance.LightGunCommand == null || !LightGunCommon.Instance.LightGunCommand.IsConnected)
                    {
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请先连接光枪。", "img_PlsSelectGunFirst"), NovaMessageBoxImage.Warning);
                        return;
                    }
                }

                if (isSelectColles.Count() == 0)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请至少勾选一个帧频", "img_unlessSelectOne"), NovaMessageBoxImage.Warning);
                    return;
                }

                int selectBitLink = 0;
                // CheckImageLink can stop the run by itself. The bit link it reports is stored in
                // ConstFunctionList once all checks pass.
                if (!CheckImageLink(isSelectColles, imageEngineCollectInfo, out selectBitLink)) return;

                var isSaveValue = NovaMessageBox.ShowAndViewSelect(LangStrResource.ModeBase.GetLangStrEx("提示","Lib_tips"), LangStrResource.ModeBase.GetLangStrEx("检测到选择帧频已存在标定结果，请选择操作：", "img_havetFinish"),
                   LangStrResource.ModeBase.GetLangStrEx("确定", "Module_Ok_Str"), LangStrResource.ModeBase.GetLangStrEx("取消", "Module_cancel_Str"), LangStrResource.ModeBase.GetLangStrEx("仅对未采集场频指标标定", "img_noCollect"), LangStrResource.ModeBase.GetLangStrEx("对所有场频指标重新标定", "img_AllCollect"));
                // A result of 0 or 1 ends the run before anything changes. Results 2 and 3 adjust
                // rows that already finished, and any other value continues with no changes.
                if (isSaveValue == 0 || isSaveValue == 1) return;
                else if (isSaveValue == 2)
                {
                    // For result 2, each indicator on a completed row that already has stored
                    // results is unticked, so only the rest is collected. A brightness result
                    // counts as stored when BeforeCorrectBrightness is non-zero, and SaveData
                    // writes that value from the view model.
                    foreach (var item in isSelectColles.Where(x => x.IsComplete == true))
                    {
                        imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                        if (imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut!=null&& imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.BluePoint != null  && imageQualityRight_VM.IsColourGamutSelect)
                        {
                            imageQualityRight_VM.IsColourGamutSelect = false;
                        }
                        if (imageEngineCollectInfo.LEDBrightInfo != null && imageEngineCollectInfo.LEDBrightInfo.BeforeCorrectBrightness != 0 && imageQualityRight_VM.IsBrightnessSelect)
                        {
                            imageQualityRight_VM.IsBrightnessSelect = false;
                        }

                        if (imageEngineCollectInfo.FineGrayInfo != null && imageQualityRight_VM.IsGrayLevelSelect)
                        {
                            imageQualityRight_VM.IsGrayLevelSelect = false;
                            
                        }

                    }
                }
                else if (isSaveValue == 3)
                {
                    // For result 3, the same indicators stay ticked but their timestamps are reset
                    // to "---" so they show as pending. The gray branch also clears
                    // IsColorTempreture2.
                    foreach (var item in isSelectColles.Where(x => x.IsComplete == true))
                    {
                        imageQualityRight_VM = item.UserControl.DataContext as ImageQualityRight_VM;
                        if (imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut != null && imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.BluePoint != null && imageQualityRight_VM.IsColourGamutSelect)
                        {
                            imageQualityRight_VM.ColorGamutAddDate = "---";
                        }
                        if (imageEngineCollectInfo.LEDBrightInfo != null && imageEngineCollectInfo.LEDBrightInfo.BeforeCorrectBrightness != 0 && imageQualityRight_VM.IsBrightnessSelect)
                        {
                            imageQualityRight_VM.IsBrightTime = "---";
                        }

                        if (imageEngineCollectInfo.FineGrayInfo != null && imageQualityRight_VM.IsGrayLevelSelect)
                        {
                            imageQualityRight_VM.GrayAddDate = "---";
                            imageQualityRight_VM.IsColorTempreture2 = false;
                        }
                    }
                }
                // Every checked row needs at least one usable indicator. Gray and brightness count
                // only when their sections are visible, low gray MG only when its Visibility is
                // Visible, and color gamut whenever it is ticked.
                foreach (var item in isSelectColles)
                {

                    var value = item.UserControl.DataContext as ImageQualityRight_VM;
                    if ((value.IsGrayLevelSelect && value.GrayLevelVisibility)
                        || (value.IsBrightnessSelect && value.BrightVisibility)
                        || value.IsColourGamutSelect
                        || (value.IsLowGrayMGSelect && value.IsLowGrayMGVisibility == Visibility.Visible))
                    {

                    }
                    else
                    {
                        NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请至少勾选一个采集指标。", "selctAny"), NovaMessageBoxImage.Warning);
                        return;
                    }
                }
                // From here the panel is in running state. ImageQualityIsStart set to false lets
                // Pause and GoOn act until the finally block sets it back.
                Btn_StartText = LangStrResource.ModeBase.GetLangStrEx("终止", "img_Stop2"); 
                CollectStatusPro = CollectStatus.开始;

                ReSet();
                ConstValue.Instance.ImageQualityIsStart = false;
                ConstFunctionList.Instance.SelectBitLink = selectBitLink;
                dispatch = new DispatchHelper();


                // The remaining checks and the collect plan use only the selected row's view
                // model, not every checked row.
                imageQualityRight_VM = SelectCollectModel.UserControl.DataContext as ImageQualityRight_VM_exe;

                // These capability checks run after the running state and ReSet, so a return here
                // leaves zeroed progress and relies on the finally block to restore the buttons.
                // Gamut needs ColorControl2, gray and brightness need FineGrayScale3, and color
                // temperature is refused under IsMultiModeHighBitGamma.
                if (!ConstFunctionList.Instance.ColorControl2 && imageQualityRight_VM.IsColourGamutSelect)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("该接收卡程序不支持色彩管理，请勿勾选【色域】，请在【自定义】中勾选合适的指标。", "img_noselectColor"), NovaMessageBoxImage.Warning);
                    return;
                }

                if ((!ConstFunctionList.Instance.FineGrayScale3) && ((imageQualityRight_VM.IsGrayLevelSelect && imageQualityRight_VM.GrayLevelVisibility) ||
                     (imageQualityRight_VM.IsBrightnessSelect && imageQualityRight_VM.BrightVisibility)))
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("该接收卡程序不支持精细灰度，请勿勾选【灰度】【亮度】，请在【自定义】中勾选合适的指标。", "img_noselectGray"), NovaMessageBoxImage.Warning);
                    return;
                }

                if (ConstFunctionList.Instance.IsMultiModeHighBitGamma && imageQualityRight_VM.IsColorTemperatureSelect)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("请勿勾选【色温】，该接收卡程序不支持", "img_noSelectColorTempreture"), NovaMessageBoxImage.Warning);
                    return;
                }

                // Custom mode queues only the ticked types. Color temperature and the X/Y override
                // also need the gray section to be visible, and the override passes the view
                // model's X and Y.
                if (imageQualityRight_VM.IsAdvanceSelect)
                {
                    if (imageQualityRight_VM.IsColourGamutSelect)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeColorGamut);
                    if (imageQualityRight_VM.IsBrightnessSelect && imageQualityRight_VM.BrightVisibility)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeBrightness);
                    if (imageQualityRight_VM.IsGrayLevelSelect && imageQualityRight_VM.GrayLevelVisibility)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeFineGray);
                    if (imageQualityRight_VM.IsColorTemperatureSelect && imageQualityRight_VM.GrayLevelVisibility)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeColorTemperature);
                    if (imageQualityRight_VM.IsColorTemperatureOverwriteSelect && imageQualityRight_VM.GrayLevelVisibility)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeColorOXOY, imageQualityRight_VM.X, imageQualityRight_VM.Y);
                }
                // Auto mode queues brightness and fine gray when their sections are visible,
                // always queues color gamut, and queues color temperature along with the gray
                // section.
                if (imageQualityRight_VM.IsAutoSelect)
                {
                    if (imageQualityRight_VM.BrightVisibility)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeBrightness);
                    if (imageQualityRight_VM.GrayLevelVisibility)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeFineGray);
                    dispatch.CreateCollect(CollectTypeEnum.CollectTypeColorGamut);
                    if (imageQualityRight_VM.GrayLevelVisibility)
                        dispatch.CreateCollect(CollectTypeEnum.CollectTypeColorTemperature);
                }
                // Manual mode only uploads the chosen default color gamut; a failure is logged and
                // the run goes on.
                if (imageQualityRight_VM.IsManualSelect)
                {
                    try
                    {
                        if (imageQualityRight_VM.IsColourGamutSelect)
                        {
                            dispatch.CreateCollect(CollectTypeEnum.CollectTypeColorGamut, imageQualityRight_VM.O_DefaultColorGamut);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(new MsgInfo() { Content = "手动模式上传系数失败，" + ex.Message, FileNamePath = PathEnum.CommonPath }) ;
                    }
                }

                // The meter follows the row's frame rate, as in the base run; manual mode goes
                // ahead even when the switch fails, the other modes stop.
                bool? hzResult = CollectHz?.Invoke(SelectCollectModel.CollectHz);
                if (hzResult != true && !imageQualityRight_VM.IsManualSelect)
                {
                    NovaMessageBox.Show(LangStrResource.ModeBase.GetLangStrEx("切换光枪失败", "img_SwitchGunFailed"), NovaMessageBoxImage.Warning);
                    return;
                }

                // Clears the chart with an empty data model before the new run draws into it.
                if (SelectCollectModel != null && SelectCollectModel.UserControl != null) userControl = SelectCollectModel.UserControl as ImageQualityRight;
                if (userControl != null) userControl.SetChat(new GrayLineDataModel() { ColorType = LEDColorType.None });

                // InitCollect prepares the queued types and reports through this callback. A
                // ProcessValue of -1 carries no progress, only chart data or a message.
                var initResult = dispatch.InitCollect((value) =>
                {
                    if (value.ProcessValue != -1)
                    {
                        // Progress is offset by the work of types already finished: tempPro for
                        // the row and itemProgress for the panel total, both advanced in the
                        // per-type callback below.
                        SelectCollectModel.ValueProgress = tempPro + value.ProcessValue;
                        ValueProgressTotal = itemProgress + value.ProcessValue;
                        // Keeps the remaining estimate from reaching zero early. With
                        // MaxProgressValueTotal 210 and ValueProgressTotal 195 the gap is 15, so
                        // the maximum grows to 260, and the text waits for the next report to show
                        // 260 minus the new value.
                        if (MaxProgressValueTotal - ValueProgressTotal < 20)
                        {
                            MaxProgressValueTotal += 50;
                        }
                        else
                        {
                            ProgessText = sec_to_hms((long)(MaxProgressValueTotal - ValueProgressTotal));
                        }
                    }
                    // Chart data arrives as a GrayLineDataModel and is drawn on the selected row.
                    if (value.Value != null && value.Value is GrayLineDataModel)
                    {
                        if (SelectCollectModel != null && SelectCollectModel.UserControl != null)
                        {
                            SelectCollectModel.UserControl.SetChat(value.Value as GrayLineDataModel);
                        }
                    }
                    if (!string.IsNullOrEmpty(value.ProcessMsg))
                    {
                        // Setting Msg is wrapped so a failure there is only logged and the
                        // callback keeps going.
                        try
                        {
                            Msg = value.ProcessMsg;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog(new MsgInfo() { Content = ex.Message +ex.StackTrace});
                        }
                    }
                }, SelectCollectModel.CollectHz);
                // Each init entry carries the collect type, whether it initialized, and a progress
                // amount; color temperature is left out of both maxima. For brightness 30, fine
                // gray 120, gamut 60 and color temperature 40, the row maximum is 210, and the
                // panel total, zeroed by ReSet, becomes 210.
                SelectCollectModel.MaxProgressValue = initResult.Where(x => x.Item1 != CollectTypeEnum.CollectTypeColorTemperature).Select(x => x.Item3).Sum();
                MaxProgressValueTotal += initResult.Where(x => x.Item1 != CollectTypeEnum.CollectTypeColorTemperature).Select(x => x.Item3).Sum();
                ProgessText = sec_to_hms((long)MaxProgressValueTotal);
                (SelectCollectModel.UserControl.DataContext as ImageQualityRight_VM).SetPhaseValue(new GrayLineDataModel() { ColorType = LEDColorType.None });
                tempPro = 0;
                {
                    if (!isStart) isStart = true;
                    tempPro = 0;
                    lock (processDataModels)
                    {
                        processDataModels.Clear();
                    }
                    // Recreated if it is null, because the callbacks below write into it.
                    if (imageEngineCollectInfo == null) imageEngineCollectInfo = new ImageEngineCollectInfo();
                    // This local is captured by the callbacks below. It keeps them on the row's
                    // view model for the whole run, even if SaveData reassigns the field.
                    ImageQualityRight_VM imageQualityRight_VM = SelectCollectModel.UserControl.DataContext as ImageQualityRight_VM;

                    // Queuing fine gray switches the row to its second tab; the fine gray result
                    // switches it back to the first.
                    if (initResult.Any(x => x.Item1 == CollectTypeEnum.CollectTypeFineGray))
                    {
                        SelectCollectModel.UserControl.SetTabItemIndex(1);
                    }
                    // Nothing starts unless every queued type initialized. If one failed,
                    // hasCollectTime stays false and the finally block shows no completion dialog.
                    if (!initResult.Any(x => x.Item2 == false))
                    {
                        // Called once per finished collect type with its result object. It stores
                        // the result by type, stamps the matching time text and advances the
                        // progress offsets.
                        Action<ICollectable, object, string> firstSteupFun = new Action<ICollectable, object, string>((a, b, c) =>
                        {
                            try
                            {
                                if (a.CollectTypeEnum == CollectTypeEnum.CollectTypeBrightness)
                                {
                                    imageEngineCollectInfo.LEDBrightInfo = (LEDBrightInfo)b;
                                    // A brightness of 500 gives "500 nits", a line break, then the
                                    // current local time.
                                    imageQualityRight_VM.IsBrightTime = imageEngineCollectInfo.LEDBrightInfo.BeforeCorrectBrightness.ToString() + " nits\r\n" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                else if (a.CollectTypeEnum == CollectTypeEnum.CollectTypeColorGamut)
                                {
                                    imageEngineCollectInfo.ColorGamutInfo = (LEDColorGamutInfo)b;
                                    imageQualityRight_VM.ColorGamutAddDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                else if (a.CollectTypeEnum == CollectTypeEnum.CollectTypeFineGray)
                                {
                                    imageEngineCollectInfo.FineGrayInfo = (LEDFineGrayInfo)b;
                                    SelectCollectModel.UserControl.SetTabItemIndex(0);
                                    imageQualityRight_VM.GrayAddDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    // When color temperature is ticked, a finished fine gray run
                                    // sets IsColorTempreture2.
                                    if(imageQualityRight_VM.IsColorTemperatureSelect)
                                    {
                                        imageQualityRight_VM.IsColorTempreture2 = true;
                                    }
                                }
                                else if (a.CollectTypeEnum == CollectTypeEnum.CollectTypeLowGrayMG)
                                {
                                    imageEngineCollectInfo.LowGrayMGInfo = (LowGrayMGInfo)b;
                                }
                                // Adds this type's progress amount from initResult to the row
                                // offset and carries the current panel total forward, so the next
                                // type's reports start where this one ended.
                                tempPro += initResult.FirstOrDefault(x => x.Item1 == a.CollectTypeEnum).Item3;
                                itemProgress = ValueProgressTotal;
                            }
                            catch (Exception ex)
                            {
                                // Errors while storing a result are shown and logged, and the
                                // lambda returns normally.
                                NovaMessageBox.ShowError("Error: 0x0000003 " + ex.Message);
                                LogHelper.WriteLog("ImageQualityLeft_VM_exe.StartCollectFun", ex);
                            }
                        });
                        // Both delegates run for each result: this lambda first, then the view
                        // model's ReturnResurt.
                        firstSteupFun += imageQualityRight_VM.ReturnResurt;
                        hasCollectTime = true;
                        // The completion callback receives the overall result. The last argument
                        // is true for the auto and custom modes, the same modes that required a
                        // connected light gun.
                        dispatch.StartCollect(firstSteupFun, (result) =>
                        {
                            // Each outcome starts from IsComplete false and re-enables the row.
                            SelectCollectModel.IsComplete = false;
                            SelectCollectModel.UserControl.IsEnabled = true;
                            // The bit label is refreshed from the fine gray link whenever a
                            // positive link was collected, whether or not the run succeeded.
                            if (imageEngineCollectInfo.FineGrayInfo != null && imageEngineCollectInfo.FineGrayInfo.CollectLink > 0)
                            {
                                SelectCollectModel.XbitValue = imageEngineCollectInfo.FineGrayInfo.CollectLink > 0 ? string.Format("{0}bit", ImageQualityHelper.GetIntImageLinkBit(imageEngineCollectInfo.FineGrayInfo.CollectLink)) : string.Empty;
                            }
                            if (result)
                            {
                                // A row is complete when fine gray coefficients exist and the
                                // gamut has a red point; Init applies the same test after a load.
                                if (imageEngineCollectInfo.FineGrayInfo != null && imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs != null && imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs.Count() > 0
                                    && imageEngineCollectInfo.ColorGamutInfo != null && imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut != null && imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint != null)
                                {
                                    SelectCollectModel.IsComplete = true;
                                }else
                                {

                                    // Otherwise, each missing part whose ConstFunctionList flag
                                    // (FineGrayScale3 or ColorControl2) is false marks the row
                                    // complete and gets placeholder data. Fine gray gets an empty
                                    // info object, and gamut gets four points all at zero.
                                    if ((imageEngineCollectInfo.FineGrayInfo == null || imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs == null || imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs.Count() == 0) 
                                        && !ConstFunctionList.Instance.FineGrayScale3)
                                    {
                                        SelectCollectModel.IsComplete = true;
                                        if (imageEngineCollectInfo.FineGrayInfo == null) imageEngineCollectInfo.FineGrayInfo = new LEDFineGrayInfo();
                                    }
                                    if ((imageEngineCollectInfo.ColorGamutInfo == null 
                                        || imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut == null || imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint == null)
                                        && !ConstFunctionList.Instance.ColorControl2)
                                    {
                                        SelectCollectModel.IsComplete = true;
                                        if (imageEngineCollectInfo.ColorGamutInfo == null)
                                        {
                                            imageEngineCollectInfo.ColorGamutInfo = new LEDColorGamutInfo();
                                        }
                                        if (imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut == null)
                                        {
                                            imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut = new ColorGamut();
                                            imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint = new OneColorPoint() { X = 0, Y = 0, Lum = 0 };
                                            imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.GreenPoint = new OneColorPoint() { X = 0, Y = 0, Lum = 0 };
                                            imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.BluePoint = new OneColorPoint() { X = 0, Y = 0, Lum = 0 };
                                            imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.WhitePoint = new OneColorPoint() { X = 0, Y = 0, Lum = 0 };
                                        }
                                    }

                                }
                                // On success the panel is notified with code 1 and the results, as
                                // Init does after a load, and the results are saved.
                                ConstValue_ImageQuality.RetrurnResult?.Invoke(new Tuple<int, Object, ImageEngineCollectInfo, List<ImageLink>>(1, null, imageEngineCollectInfo, null));
                                SaveData();
                            }
                            else
                            {
                                // A failed run clears isAllow, so the finally block shows the
                                // elapsed time as an error.
                                isAllow = result;
                            }
                            // Progress counters are zeroed after either outcome.
                            ProgessText = "00:00:00";
                            MaxProgressValueTotal = 0;
                            ValueProgressTotal = 0;
                            itemProgress = 0;
                        }, imageQualityRight_VM.IsAutoSelect || imageQualityRight_VM.IsAdvanceSelect);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = ex.Message + ex.StackTrace });
            }
            finally
            {
                // Runs on every exit, including each early return above.
                Btn_StartText = LangStrResource.ModeBase.GetLangStrEx("开始", "img_Start");
                CollectStatusPro = CollectStatus.完成;
                PauseVisibility = Visibility.Visible;
                GoOnVisibility = Visibility.Collapsed;
                // The pause before closing the splash screen is given as 1000 and 20 to
                // ThreadUtils.Delay.
                ThreadUtils.Delay(1000, 20);
                Splasher.Close();
                isStart = false;
                IsButtonEnabled = true;
                ((ImageQualityRight_VM)SelectCollectModel?.UserControl?.DataContext)?.JudgeIs24BitData(null);
                // Setting this back makes Pause and GoOn ignore presses until the next run.
                ConstValue.Instance.ImageQualityIsStart = true;
                // hasCollectTime is set only once the dispatcher was started, so runs that fail
                // validation end without a timing dialog.
                if (hasCollectTime)
                {
                    DateTime endtime = DateTime.Now;
                    // Uses the TimeSpan's Hours, Minutes and Seconds, so a run of 1 h 2 min 5 s
                    // shows 01：02：05, and whole days are not counted.
                    TimeSpan sp1 = endtime - startTime;
                    if (isAllow)
                    {
                        NovaMessageBox.ShowSuccess(LangStrResource.ModeBase.GetLangStrEx("采集已完成，用时： ", "img_collectFinish") + string.Format("{0:D2}：{1:D2}：{2:D2}", sp1.Hours, sp1.Minutes, sp1.Seconds));
                    }

                    else
                    {
                        
                        NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("采集已完成，用时： ", "img_collectFinish") + string.Format("{0:D2}：{1:D2}：{2:D2}", sp1.Hours, sp1.Minutes, sp1.Seconds));
                    }

                }

            }
        }

        /// <summary>
        /// Asks the dispatcher to finish the run and disables the button until the finally block of
        /// StartCollectFun enables it again.
        /// </summary>
        public override void StopCollectFun()
        {
            IsButtonEnabled = false;
            CollectStatusPro = CollectStatus.完成;
            dispatch.SetCollectStatus(CollectStatus.完成);
        }

        /// <summary>
        /// Loads saved results for the selected row by decrypting the file and parsing it as JSON,
        /// using them only when the saved CollectHz equals the row's. On a match the view model is
        /// filled from the file, the panel is notified, and completion uses the same test as a
        /// finished run. Otherwise the view model's own Init decides the return value.
        /// </summary>
        public override bool Init()
        {
            ImageQualityRight_VM imageQualityRight_VM = (ImageQualityRight_VM)SelectCollectModel.UserControl.DataContext;
            SelectPromgramTipVisibility = Visibility.Collapsed;
            if (DataFileKeyCodec.DecryptFiletoData(ConstPathValue.ImageQualityPath, out var bytes))
            {
                string re = Encoding.UTF8.GetString(bytes);
                if (!string.IsNullOrEmpty(re))
                {

                    try
                    {
                        imageEngineCollectInfo = JsonHelper.FromJson<ImageEngineCollectInfo>(re);
                        // The bit label comes from the file even when the frame rate does not
                        // match. A file saved at 60 against a row at 120 still shows its label,
                        // then falls through to a fresh object.
                        SelectCollectModel.XbitValue = imageEngineCollectInfo?.FineGrayInfo?.CollectLink > 0 ? string.Format("{0}bit", ImageQualityHelper.GetIntImageLinkBit(imageEngineCollectInfo.FineGrayInfo.CollectLink)) : string.Empty;
                        if (imageEngineCollectInfo != null && imageEngineCollectInfo.ImageQualityConfig != null && imageEngineCollectInfo.ImageQualityConfig.CollectHz == SelectCollectModel.CollectHz)
                        {
                            imageQualityRight_VM.InitParamsByFile(imageEngineCollectInfo);
                            ConstValue_ImageQuality.RetrurnResult?.Invoke(new Tuple<int, Object, ImageEngineCollectInfo, List<ImageLink>>(1, null, imageEngineCollectInfo, null));
                            if (imageEngineCollectInfo.FineGrayInfo != null && imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs != null && imageEngineCollectInfo.FineGrayInfo.BGrayCoeffs.Count() > 0
                                    && imageEngineCollectInfo.ColorGamutInfo != null && imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut != null && imageEngineCollectInfo.ColorGamutInfo.LEDColorGamnut.RedPoint != null)
                            {
                                SelectCollectModel.IsComplete = true;
                            }
                            else SelectCollectModel.IsComplete = false;
                            return true;//文件读取成功
                        }
                        // A frame-rate mismatch discards the loaded data.
                        imageEngineCollectInfo = new ImageEngineCollectInfo();
                    }
                    catch (Exception ex)
                    {
                        // Parse and initialization errors are logged and then thrown on to the
                        // caller.
                        LogHelper.WriteLog("ImageQualityLeft_VM_exe.Init", ex);
                        throw ex;
                    }
                }
            }
            // Reached after a failed decrypt, empty text or a mismatch. In the first two cases the
            // existing results object is kept, and the panel is notified with null results.
            ConstValue_ImageQuality.RetrurnResult?.Invoke(new Tuple<int, Object, ImageEngineCollectInfo, List<ImageLink>>(1, null, null, null));
            return imageQualityRight_VM.Init(SelectCollectModel);
        }

        /// <summary>
        /// Writes the results and a snapshot of the row's settings to the same encrypted file Init
        /// reads. Returns false when no view model or results object is available or the write
        /// fails.
        /// </summary>
        public override bool SaveData()
        {
            // With a selected row, its view model replaces the field, and a DataContext that isn't
            // an ImageQualityRight_VM ends the save; without a selected row, the field from
            // earlier use is kept.
            if (SelectCollectModel != null) { imageQualityRight_VM = SelectCollectModel.UserControl.DataContext as ImageQualityRight_VM; if (imageQualityRight_VM == null) return false; }
            if (imageQualityRight_VM != null && imageEngineCollectInfo != null)
            {
                // Settings come from the view model and the global ON_OFF_State switches.
                // IsOMagicGray is true when either the Xbit or the gray coefficient switch is on,
                // while IsO22bit and IsOGrayscale record each switch separately.
                ImageQualityConfig model = new ImageQualityConfig()
                {
                    ColourGamut_ItemSource = imageQualityRight_VM.ColourGamut_ItemSource,
                    IsBrightnessSelect = imageQualityRight_VM.IsBrightnessSelect,
                    IsColorTemperatureOverwriteSelect = imageQualityRight_VM.IsColorTemperatureOverwriteSelect,
                    IsColorTemperatureSelect = imageQualityRight_VM.IsColorTemperatureSelect,
                    IsColourGamutSelect = imageQualityRight_VM.IsColourGamutSelect,
                    IsGrayLevelSelect = imageQualityRight_VM.IsGrayLevelSelect,
                    X = imageQualityRight_VM.X,
                    Y = imageQualityRight_VM.Y,
                    O_DefaultColorGamut = imageQualityRight_VM.O_DefaultColorGamut,
                    IsOMagicGray = ON_OFF_State.Instance.IsXbitEN|| ON_OFF_State.Instance.IsGrayCoefficientEN,
                    IsO22bit = ON_OFF_State.Instance.IsXbitEN,
                    IsOGrayscale = ON_OFF_State.Instance.IsGrayCoefficientEN,
                    Is18Bit = ON_OFF_State.Instance.Bit18Switch,
                    IsOpenDyEngine = imageQualityRight_VM.IsOpenDyEngine,
                    StrengLevel = imageQualityRight_VM.StrengLevel,
                    CollectHz = SelectCollectModel.CollectHz,
                    IsColorTempreture2 = imageQualityRight_VM.IsColorTempreture2,
                    ColorGamutAddDate = imageQualityRight_VM.ColorGamutAddDate,
                    GrayAddDate = imageQualityRight_VM.GrayAddDate,
                    IsBrightTime = imageQualityRight_VM.IsBrightTime,
                    IsColorTemperatureSpeedUp = imageQualityRight_VM.IsColourTemperatureSpeedUp,
                    Colorindex = ON_OFF_State.Instance.ColorIndex,
                    IsRGBShakeAll = ON_OFF_State.Instance.IsRGBShakeAll
                };
                imageEngineCollectInfo.ImageQualityConfig = model;
                imageEngineCollectInfo.GrayExtendBit = imageQualityRight_VM.ExtendGray;

                // Custom wins over auto when both are set, and manual is recorded whenever neither
                // is.
                if (imageQualityRight_VM.IsAdvanceSelect)
                {
                    imageEngineCollectInfo.ImageQualityConfig.CollectFun = CollectFunEnum.Custom;
                }
                else if (imageQualityRight_VM.IsAutoSelect)
                {
                    imageEngineCollectInfo.ImageQualityConfig.CollectFun = CollectFunEnum.AutoCalib;
                }
                else
                {
                    imageEngineCollectInfo.ImageQualityConfig.CollectFun = CollectFunEnum.ManualCalib;
                }
                // Brightness results are rebuilt from the view model, replacing what the collect
                // callback stored, so BeforeCorrectBrightness follows the view model's
                // BrightnessBefore.
                imageEngineCollectInfo.LEDBrightInfo = new LEDBrightInfo()
                {
                    BeforeCorrectBrightness = imageQualityRight_VM.BrightnessBefore,
                    AfterCorrectBrightness = imageQualityRight_VM.BrightnessAfter,
                    PeakBrightness = imageQualityRight_VM.PeakBrightness,
                    MaxBrightness = imageQualityRight_VM.Max_Brightness
                };
                // Serialized after the config and brightness are attached, so the file holds both
                // results and settings.
                var saveJson = Commom.Helper.JsonHelper.ToJson(imageEngineCollectInfo);
                FileHelper.CreateDirectory(ConstPathValue.EncryTempDic);
                if (!DataFileKeyCodec.EncryptDatatoFile(Encoding.UTF8.GetBytes(saveJson), ConstPathValue.ImageQualityPath))
                {
                    NovaMessageBox.ShowError(LangStrResource.ModeBase.GetLangStrEx("文件保存失败", "img_saveFileFail"));
                    return false;
                }
                else
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Called at the start of a run to zero panel and row progress. The row maximum starts at 1
        /// until the amounts from InitCollect replace it. IsComplete becomes null so the row shows
        /// neither outcome until the completion callback sets it, and the gamut grid is emptied.
        /// </summary>
        protected override void ReSet()
        {
            ProgessText = "00:00:00";
            MaxProgressValueTotal = 0;
            ValueProgressTotal = 0;
            itemProgress = 0;
            PauseVisibility = Visibility.Visible;
            SelectCollectModel.ValueProgress = 0;
            SelectCollectModel.MaxProgressValue = 1;
            SelectCollectModel.IsComplete = null;
            (SelectCollectModel?.UserControl?.DataContext as ImageQualityRight_VM)?.ColorGamutGridSource?.Clear();
     
        }

        /// <summary>
        /// Created once and cached in goOn. It resumes the dispatcher and swaps the pause and
        /// resume buttons, but only while a row is selected and a run holds ImageQualityIsStart at
        /// false.
        /// </summary>
        public override GalaSoft.MvvmLight.Command.RelayCommand GoOn
        {
            get
            {
                if (goOn == null)
                {
                    goOn = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                    {
                        if (SelectCollectModel != null && !ConstValue.Instance.ImageQualityIsStart)
                        {
                            CollectStatusPro = CollectStatus.继续;
                            dispatch.SetCollectStatus(CollectStatus.继续);
                            PauseVisibility = Visibility.Visible;
                            GoOnVisibility = Visibility.Collapsed;
                        }
                    });
                }
                return goOn;
            }
        }

        /// <summary>
        /// Mirror of GoOn under the same conditions: it pauses the dispatcher and shows the resume
        /// button in place of the pause button.
        /// </summary>
        public override GalaSoft.MvvmLight.Command.RelayCommand Pause
        {
            get
            {
                if (pause == null)
                {
                    pause = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                    {
                        if (SelectCollectModel != null && !ConstValue.Instance.ImageQualityIsStart)
                        {
                            CollectStatusPro = CollectStatus.暂停;
                            dispatch.SetCollectStatus(CollectStatus.暂停);
                            PauseVisibility = Visibility.Collapsed;
                            GoOnVisibility = Visibility.Visible;
                        }
                    });
                }
                return pause;
            }
        }
    }
}
