/*
 * Adds to the right-hand view model the actions that push image-quality settings to the selected
 * hardware. Two lazily built commands, Send22bit and SendGrayscale, act only when sending is
 * allowed, nothing is being edited and an item is selected. Each command shows a wait splash,
 * sends one flag read from the shared ON_OFF_State singleton, and closes the splash in a finally
 * block. SendIPParams reads an XML algorithm config and, for the SCB and SCBR connection modes
 * only, writes it to scan-board addresses one byte per PackageRequestV3 through the shared
 * SendScanBoardParameters accessor. Values wider than a byte are split across consecutive
 * addresses, low byte first.
 */
using Common.ImageQuality.CommonData;
using Common.Params;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ImageQuality;
using LangStrResource;
using Nova.Base.SplashToWPF;
using ProtocalLibComomon;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Linq;
using System.Windows;
using ThirdGenProtocolLib;

namespace ImageQualityEngine.MVVM
{
    /// <summary>
    /// View层右侧标签界面，可定义公共属性绑定等操作
    /// </summary>
   
    public partial class ImageQualityRight_VM
    {
        /// <summary>
        /// Backing field for Send22bit. It stays null until the getter first runs, and from then on
        /// the same command instance is returned on every read.
        /// </summary>
        private RelayCommand send22bit;

        public RelayCommand Send22bit
        {
            get
            {
                // Lazy creation builds the lambda once, so every binding that reads the property
                // shares one command object.
                if (send22bit == null)
                {
                    send22bit = new RelayCommand(() =>
                    {
                        // Outer gate: SendCommand, the global ConstValue.Instance.IsEditing flag
                        // and IsSelect must all allow sending, otherwise the click does nothing
                        // and no splash appears. The RelayCommand is built from an Action alone,
                        // so with MvvmLight its CanExecute is always true; the bound control stays
                        // enabled and this check is the only gate.
                        if (SendCommand && !ConstValue.Instance.IsEditing && IsSelect)
                        {
                            try
                            {
                                // Second check inside try. If the selected-equipment list is null
                                // or empty, or editing has started since the outer check, it
                                // returns before Show. Because the return is inside try, the
                                // finally block still calls Splasher.Close even though no splash
                                // was opened.
                                if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0 || ConstValue.Instance.IsEditing) return;
                                // The status text is set before Show, with both language variants
                                // of the message passed to GetLangStrEx.
                                Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("开始发送...", "Sending");
                                // Shows the WaitWindow splash over ConstValue.MainView. The send
                                // below is called synchronously from the command, so the splash
                                // stays up until that call returns or throws.
                                Splasher.Show(typeof(WaitWindow), true, ConstValue.MainView);
                                // Passes IsXbitEN as it is at the moment of the click; later
                                // changes to the flag need another execution of the command.
                                Send22BBitStatus(ON_OFF_State.Instance.IsXbitEN);
                            }
                            finally
                            {
                                // Runs on every path out of try: normal completion, the early
                                // return and any exception. There is no catch, so an exception
                                // from the send still propagates to the caller after the splash
                                // closes.
                                Splasher.Close();
                            }
                        }
                    });
                }
                return send22bit;
            }
        }
        /// <summary>
        /// Backing field for SendGrayscale, created lazily on first read in the same way as
        /// send22bit.
        /// </summary>
        private RelayCommand sendGrayscale;
        public RelayCommand SendGrayscale
        {
            get
            {
                if (sendGrayscale == null)
                {
                    sendGrayscale = new RelayCommand(() =>
                    {
                        // Same three-way gate as Send22bit, followed by the same selection and
                        // editing recheck and the same splash lifecycle.
                        if (SendCommand && !ConstValue.Instance.IsEditing && IsSelect)
                        {
                            try
                            {
                                if (SelectedEquipmentManager.Instance.SelectedEquipmentList == null || SelectedEquipmentManager.Instance.SelectedEquipmentList.Count <= 0 || ConstValue.Instance.IsEditing) return;
                                Splasher.Status = LangStrResource.ModeBase.GetLangStrEx("开始发送...", "Sending");
                                Splasher.Show(typeof(WaitWindow), true, ConstValue.MainView);
                                // Maps the boolean IsGrayCoefficientEN to a byte before sending:
                                // true sends 3 and false sends 0, through the shared
                                // ImageQualityCommand of ImageQualityCommon.
                                ImageQualityCommon.Instance.ImageQualityCommand.SetGrayCoefficientEN(ON_OFF_State.Instance.IsGrayCoefficientEN ? (byte)3 : (byte)0);
                            }
                            finally
                            {
                                Splasher.Close();
                            }
                        }
                    });
                }
                return sendGrayscale;
            }
        }

        /// <summary>
        /// Loads the algorithm parameters from XML and writes them one address at a time. Nothing
        /// is returned and any return value of SendData is discarded, so the caller gets no
        /// per-write result.
        /// </summary>
        private void SendIPParams()
        {
            //配置文件读取
            var mGPLconfig = new MGAlgorithmConfig();
            // The path is built from Environment.CurrentDirectory, the process working directory
            // rather than the executable's folder, so the file is found only when that directory
            // holds Resource\Config. The config is passed by ref, so the helper may replace the
            // default-constructed instance.
            Commom.Helper.XmlHelper.DeSerializeData<MGAlgorithmConfig>(Environment.CurrentDirectory + "\\Resource\\Config\\MGAlgorithmConfig.xml", ref mGPLconfig);

            // Only SCB and SCBR are handled. There is no default branch, so any other connection
            // mode sends nothing, even though the XML has already been read.
            switch (SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode)
            {
                case BRARARIO.ControllerMode.EquipmentConnectionMode.SCB:
                case BRARARIO.ControllerMode.EquipmentConnectionMode.SCBR:
                    //MG大模式  能量补充  软件配置  关闭
                    PackageRequestV3 packageMG_P_OPEN_ENABLE = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200017C,
                        DataThree = new byte[1] { 0xE0 }
                    };
                    // The first three writes go out before any parameter load: a fixed 0xE0 to
                    // 0x200017C, a fixed 0x05 to 0x20001EC, then the configured work mode to
                    // 0x20001F6.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageMG_P_OPEN_ENABLE, true, null, true);

                    //MG大模式  接收卡快返屏蔽  关闭
                    PackageRequestV3 packageMG_P_OPEN_ENABLE1 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001EC,
                        DataThree = new byte[1] { 0x05 }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageMG_P_OPEN_ENABLE1, true, null, true);

                    //MG大模式使能
                    PackageRequestV3 packageMG_P_OPEN_ENABLE2 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001F6,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgMGWorkMode }
                    };
                    // The (byte) cast keeps only the low 8 bits of InCfgMGWorkMode, so a larger
                    // configured value is truncated, not clamped.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageMG_P_OPEN_ENABLE2, true, null, true);

                    /*
                     * 加载参数
                     */
                    //帧内最大能量增益
                    PackageRequestV3 packageM_P_OPEN_ENABLE30 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000480,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgLCCSegMaxVal & 0xFF) }
                    };
                    // InCfgLCCSegMaxVal is sent as 16 bits over two addresses: the low byte to
                    // 0x2000480 here and the high byte to 0x2000481 next. Example: 0x1234 sends
                    // 0x34, then 0x12.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE30, true, null, true);

                    //帧内最大能量增益
                    PackageRequestV3 packageM_P_OPEN_ENABLE3 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000481,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgLCCSegMaxVal & 0xff00) >> 8) }
                    };
                    // (v & 0xff00) >> 8 isolates bits 8 to 15, so any bits above 15 in the
                    // configured value are dropped.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE3, true, null, true);

                    //混合元素开关
                    PackageRequestV3 packageM_P_OPEN_ENABLE4 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000146,
                        DataThree = new byte[1] { 0x08 }
                    };
                    // Addresses 0x2000146 through 0x2000149 receive the fixed bytes 0x08, 0x80,
                    // 0x00 and 0x00 in that order, whatever the XML contains.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE4, true, null, true);

                    PackageRequestV3 packageM_P_OPEN_ENABLE5 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000147,
                        DataThree = new byte[1] { 0x80 }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE5, true, null, true);

                    PackageRequestV3 packageM_P_OPEN_ENABLE6 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000148,
                        DataThree = new byte[1] { 0x00 }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE6, true, null, true);

                    PackageRequestV3 packageM_P_OPEN_ENABLE7 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000149,
                        DataThree = new byte[1] { 0x00 }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE7, true, null, true);

                    //白平衡起点（APL）
                    PackageRequestV3 packageM_P_OPEN_ENABLE11 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x20000ED,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgAPLBlendRatio }
                    };
                    // InCfgAPLBlendRatio goes to 0x20000ED, and the next write sends
                    // InCfgMaxBlendRatio to the lower address 0x20000EB; both are cut to one byte.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE11, true, null, true);

                    //白平衡终点（APL）
                    PackageRequestV3 packageM_P_OPEN_ENABLE12 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x20000EB,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgMaxBlendRatio }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE12, true, null, true);

                    //APL缩减比特数
                    PackageRequestV3 packageM_P_OPEN_ENABLE13 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000482,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgAPLShiftBit }
                    };
                    // InCfgAPLShiftBit is sent as a single byte to 0x2000482, between the two-byte
                    // segment maximum and the later 0x2000483 writes.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE13, true, null, true);

                    //复用MG32去坏点使能
                    PackageRequestV3 packageM_P_OPEN_ENABLE14 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000492,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgCurrentRGBModeEn }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE14, true, null, true);
                    //复用MG32去坏点使能
                    PackageRequestV3 packageM_P_OPEN_ENABLE16 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000410,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgCompBase }
                    };
                    // InCfgCompBase is written to 0x2000410, outside the 0x2000476 to 0x2000492
                    // range used by the writes around it, and is cut to one byte like the other
                    // single-byte values.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE16, true, null, true);

                    //看近灰判断电流（低8位）
                    PackageRequestV3 packageM_P_OPEN_ENABLE17 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000476,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgCurrentCostThR & 0xFF) }
                    };
                    // The R, G and B current thresholds each take two addresses, low byte then
                    // high: R at 0x2000476 and 0x2000477, G at 0x2000478 and 0x2000479, B at
                    // 0x200047A and 0x200047B. Example: InCfgCurrentCostThR = 300 (0x012C) sends
                    // 0x2C, then 0x01.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE17, true, null, true);
                    ////看近灰判断电流（高8位）
                    PackageRequestV3 packageM_P_OPEN_ENABLE18 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000477,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgCurrentCostThR & 0xff00) >> 8) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE18, true, null, true);

                    //看近灰判断电流（低8位）
                    PackageRequestV3 packageM_P_OPEN_ENABLE19 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000478,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgCurrentCostThG & 0xFF) }
                    };
                    // The G threshold uses the same low-byte-first split as R, at the next pair of
                    // addresses.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE19, true, null, true);
                    //看近灰判断电流（高8位）
                    PackageRequestV3 packageM_P_OPEN_ENABLE20 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000479,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgCurrentCostThG & 0xff00) >> 8) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE20, true, null, true);
                    //看近灰判断电流（低8位）
                    PackageRequestV3 packageM_P_OPEN_ENABLE21 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200047A,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgCurrentCostThB & 0xFF) }
                    };
                    // The B threshold follows the same split; bits above 15 of any threshold are
                    // never sent.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE21, true, null, true);
                    ////看近灰判断电流（高8位）
                    PackageRequestV3 packageM_P_OPEN_ENABLE22 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200047B,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgCurrentCostThB & 0xff00) >> 8) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE22, true, null, true);

                    //复用MG32去坏点阈值
                    PackageRequestV3 packageM_P_OPEN_ENABLE23 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000483,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgLCCCostantValMag }
                    };
                    // InCfgLCCCostantValMag goes to 0x2000483 and InCfgLCCBitShiftStep1 to
                    // 0x2000484 next, both as single truncated bytes.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE23, true, null, true);
                    //复用MG32去坏点阈值
                    PackageRequestV3 packageM_P_OPEN_ENABLE24 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000484,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgLCCBitShiftStep1 }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE24, true, null, true);
                    //强制配光使能
                    PackageRequestV3 packageM_P_OPEN_ENABLE25 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000485,
                        DataThree = new byte[1] { (byte)mGPLconfig.IPParams.InCfgForcePWMEn }
                    };
                    // InCfgForcePWMEn is sent to 0x2000485, before the three factor groups that
                    // follow it.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE25, true, null, true);
                    //强制配光因子R
                    PackageRequestV3 packageM_P_OPEN_ENABLE26 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000486,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgForcePWMR & 0xFF) }
                    };
                    // Each force-PWM factor spans three addresses: bits 0 to 7, bits 8 to 15, then
                    // bits 16 and 17 masked with 0x03. Only an 18-bit value, 0 to 262143, is sent
                    // intact. Example: 0x2A1F3 sends 0xF3, 0xA1, 0x02.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE26, true, null, true);
                    //强制配光因子R
                    PackageRequestV3 packageM_P_OPEN_ENABLE27 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000487,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgForcePWMR & 0xff00) >> 8) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE27, true, null, true);
                    //强制配光因子R
                    PackageRequestV3 packageM_P_OPEN_ENABLE28 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000488,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgForcePWMR >> 16) & 0x03) }
                    };
                    // The & 0x03 mask discards bit 18 and up, so a larger configured R factor is
                    // sent as its value modulo 2^18.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE28, true, null, true);

                    //强制配光因子G
                    PackageRequestV3 packageM_P_OPEN_ENABLE29 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000489,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgForcePWMG & 0xff) }
                    };
                    // The G factor repeats the three-byte split at 0x2000489, 0x200048A and
                    // 0x200048B.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE29, true, null, true);
                    //强制配光因子G
                    PackageRequestV3 packageM_P_OPEN_ENABLE31 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200048A,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgForcePWMG & 0xff00) >> 8) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE31, true, null, true);
                    //强制配光因子G
                    PackageRequestV3 packageM_P_OPEN_ENABLE32 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200048B,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgForcePWMG >> 16) & 0x03) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE32, true, null, true);

                    //强制配光因子B
                    PackageRequestV3 packageM_P_OPEN_ENABLE33 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200048C,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgForcePWMB & 0xff) }
                    };
                    // The B factor repeats it at 0x200048C, 0x200048D and 0x200048E, completing a
                    // run of nine consecutive addresses for the three factors.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE33, true, null, true);
                    //强制配光因子B
                    PackageRequestV3 packageM_P_OPEN_ENABLE34 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200048D,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgForcePWMB & 0xff00) >> 8) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE34, true, null, true);
                    //强制配光因子B
                    PackageRequestV3 packageM_P_OPEN_ENABLE35 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200048E,
                        DataThree = new byte[1] { (byte)((mGPLconfig.IPParams.InCfgForcePWMB >> 16) & 0x03) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE35, true, null, true);

                    //接收卡r通道数字增益系数
                    PackageRequestV3 packageM_P_OPEN_ENABLE36 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001EF,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgCurrentManuGainR - 1) }
                    };
                    // Manual gains are sent minus one: a configured 1 becomes 0x00 and 256 becomes
                    // 0xFF. Under C#'s default unchecked arithmetic, 0 wraps to 0xFF and 257 to
                    // 0x00, so only config values from 1 to 256 map one to one.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE36, true, null, true);
                    //接收卡g通道数字增益系数
                    PackageRequestV3 packageM_P_OPEN_ENABLE37 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001F0,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgCurrentManuGainG - 1) }
                    };
                    // The G gain uses the same minus-one offset at 0x20001F0, next to the R gain
                    // at 0x20001EF.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE37, true, null, true);
                    //接收卡B通道数字增益系数
                    PackageRequestV3 packageM_P_OPEN_ENABLE38 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x20001F1,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgCurrentManuGainB - 1) }
                    };
                    // The B gain at 0x20001F1 completes the three consecutive gain addresses.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE38, true, null, true);
                    //灰阶444初始值寄存器R
                    PackageRequestV3 packageM_P_OPEN_ENABLE39 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x200048F,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgDefaultCurrentR - 1) }
                    };
                    // The default currents use the same minus-one offset and 1 to 256 range, at
                    // 0x200048F, 0x2000490 and 0x2000491 for R, G and B.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE39, true, null, true);
                    //灰阶444初始值寄存器G
                    PackageRequestV3 packageM_P_OPEN_ENABLE40 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000490,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgDefaultCurrentG - 1) }
                    };
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE40, true, null, true);
                    //灰阶444初始值寄存器B
                    PackageRequestV3 packageM_P_OPEN_ENABLE41 = new PackageRequestV3()
                    {
                        ScanboardAddr = 0x2000491,
                        DataThree = new byte[1] { (byte)(mGPLconfig.IPParams.InCfgDefaultCurrentB - 1) }
                    };
                    // The last write sends the B default current. After it, nothing reads back or
                    // confirms any address, and the method returns.
                    ScanBoardAccessor.SendScanBoardParameters.Instance.Accessor.SendData(packageM_P_OPEN_ENABLE41, true, null, true);
                    // This is the only exit from the handled cases; all of the preceding writes
                    // are sent in sequence before it.
                    break;
            }
        }
    }
}
