/*
 * Reads firmware version notes, single-byte status values and, above all, the whole receiver card
 * parameter set, and decodes them into the shared ReceiverCard. The parameters come either over
 * the device link or from the binary blocks of an rcfgx file. ReadReceiverCardParam drives a fixed
 * sequence of block reads through the ReadReceiverData overloads, which choose the file or the
 * device on each call. Raw blocks collect in _receiverCardReadParam, and helper operators parse
 * them into _receiverCard. The 0x02000000 block must come first because later steps size or gate
 * their reads from values only its parse has filled. All device I/O goes through one dataAccessor
 * taken from a singleton when the instance is built.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.Helper;
using Nova.DMLayer.Object.ModuleFlash;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.ScanBoard.Mode;
using Nova.DMLayer.Object.TemperatureCalibration;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.CommunicationProtocol;
using Nova.SILayer.InternalObject;
using PDLayer.LibManage;
using ScanBoardAccessor.Opration;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.XxController;
using ThirdGenProtocolLib;
using ChipCommon.Helper;
using Common.Log;
using ProtocalLibComomon;
using Common.Params;
using ChipCommon.Factory;
using ChipCommon.Model;
using static Nova.DMLayer.Object.Cabinet.RcfgxFileHelper;
using ScanBoardAccessor;
using Nova.SampleFrameWork.Utilities;

namespace ScanBoardAccessor
{
    /// <summary>
    /// Every read goes through dataAccessor. ReadReceiverCardParam keeps its per-call state in the
    /// two instance fields, so two such calls running at once on one instance would overwrite each
    /// other's fields.
    /// </summary>
    public class ProtocolLibV3ReadCommand : IParamReadCommand
    {
        /// <summary>
        /// A field initializer, so it is captured once when the instance is created. A later change
        /// to the singleton's Accessor is not seen by this instance.
        /// </summary>
        public IDataAccessor dataAccessor = SendScanBoardParameters.Instance.Accessor;

        /// <summary>
        /// Holds the raw blocks and parsed counts of the current ReadReceiverCardParam call and is
        /// replaced at the start of every call. GetCardPointTableReadLength,
        /// GetAutoFrequencyDataReadLength and the gray-extend helper size their reads from it.
        /// </summary>
        Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam _receiverCardReadParam;
        /// <summary>
        /// 出入参
        /// </summary>
        ReceiverCard _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;

        /// <summary>
        /// Exposes the card being filled. ReadReceiverCardParam resets the backing field to the
        /// CommonConstValue singleton at its start, so a card assigned through this setter is
        /// replaced by the next parameter read.
        /// </summary>
        public ReceiverCard card
        {
            get
            {
                return this._receiverCard;
            }
            set
            {
                this._receiverCard = value;
            }
        }

        /// <summary>
        /// 读卡接口： 读取固件版本
        /// </summary>
        /// <param name="equip"></param>
        /// <returns></returns>
        public bool ReadProgramVerInfo(MxControllerEquipment equip)
        {
            try
            {
                // The info object is attached to equip before any read, so a failed return leaves
                // equip.ProgramInfo holding whatever fields were filled so far. The FPGA and MCU
                // properties on equip itself are copied only at the end, after both reads pass.
                var programinfo = new ProgramVerInfo();
                equip.ProgramInfo = programinfo;
                programinfo.OutputId = (int)equip.OutputId;
                programinfo.Index = (int)equip.Index;
                // One 256-byte request object is reused for both reads. Only ScanboardAddr changes
                // before the second read, and DataThree serves as scratch space for each reply.
                PackageRequestV3 packageFpga = new PackageRequestV3
                {
                    Length = 256,
                    ScanboardAddr = 0x08000000,
                };

                var packageResultFpga = dataAccessor.ReadData(packageFpga, false, equip);

                // The note (bytes 8..127) and the version (bytes 4..7) both lie inside the first
                // 128 bytes. Anything shorter is rejected here before decoding, instead of
                // throwing in GetString.
                if (packageResultFpga?.Data == null || packageResultFpga.Data.Length < 128)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = string.Format("读取FPGA版本信息失败：数据为空或长度不足(期望至少128字节，实际:{0}字节)",
                            packageResultFpga?.Data?.Length ?? 0)
                    });
                    return false;
                }

                packageFpga.DataThree = packageResultFpga.Data;
                // The note is 120 ASCII bytes starting at offset 8. It is trimmed and then
                // stripped of NUL characters.
                programinfo.FPGANote = Encoding.ASCII.GetString(packageFpga.DataThree, 8, 120).Trim().Replace("\0", "");
                if (packageFpga.DataThree.Length >= 8)
                {
                    // Each version byte is printed as lower-case hex without padding. For example,
                    // bytes 01 02 0A 10 give 1.2.a.10.
                    programinfo.FPGAVersion = packageFpga.DataThree[4].ToString("x") + "." +
                                              packageFpga.DataThree[5].ToString("x") + "." +
                                              packageFpga.DataThree[6].ToString("x") + "." +
                                              packageFpga.DataThree[7].ToString("x");
                }

                // This block has the same layout as the FPGA block, read from the second address.
                // Its note and version go into the MCU fields.
                packageFpga.ScanboardAddr = 0x09000000;
                var resultMcu = dataAccessor.ReadData(packageFpga, false, equip);

                if (resultMcu?.Data == null || resultMcu.Data.Length < 128)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Content = string.Format("读取MCU版本信息失败：数据为空或长度不足(期望至少128字节，实际:{0}字节)",
                            resultMcu?.Data?.Length ?? 0)
                    });
                    return false;
                }

                packageFpga.DataThree = resultMcu.Data;
                programinfo.MCUNote = Encoding.ASCII.GetString(packageFpga.DataThree, 8, 120).Trim().Replace("\0", "");
                if (packageFpga.DataThree.Length >= 8)
                {
                    programinfo.MCUVersion = packageFpga.DataThree[4].ToString("x") + "." +
                                              packageFpga.DataThree[5].ToString("x") + "." +
                                              packageFpga.DataThree[6].ToString("x") + "." +
                                              packageFpga.DataThree[7].ToString("x");
                }

                // These are copied to equip only after both blocks have decoded, so a failure in
                // either read keeps equip's previous values in these four properties.
                equip.FPGANote = programinfo.FPGANote;
                equip.FPGAVersion = programinfo.FPGAVersion;
                equip.MCUNote = programinfo.MCUNote;
                equip.MCUVersion = programinfo.MCUVersion;
            }
            catch (Exception e)
            {
                // Any exception, including one raised inside ReadData, is logged with its message
                // and stack trace and reported as false rather than rethrown.
                LogHelper.WriteLog(new MsgInfo { Content = "读取失败-" + e.Message + "\n" + e.StackTrace });
                return false;
            }

            return true;
        }

        /// <summary>
        /// 读主控固件程序信息
        /// </summary>
        /// <param name="equip">设备机</param>
        /// <param name="info">输出参数</param>
        /// <returns></returns>
        public bool ReadProgramMainVerInfo(MxControllerEquipment equip, out ProgramVerInfo info)
        {
            LogHelper.WriteLog(new MsgInfo { Caption = "ProtocolLibV3ReadCommand.ReadProgramMainVerInfo Start", ErrLevel = ErrLevel.MSG_MARK });
            // info is created before the try, so the out value is never null, even when false is
            // returned. It is also attached to equip.ProgramInfo, but the FPGA and MCU properties
            // on equip are not updated by this method.
            info = new ProgramVerInfo();
            try
            {
                equip.ProgramInfo = info;
                info.OutputId = (int)equip.OutputId;
                info.Index = (int)equip.Index;
                PackageRequestV3 packageFpga = new PackageRequestV3
                {
                    Length = 256,
                    ScanboardAddr = 0x08000000,
                };

                // Nothing is checked here. A null Data or a reply shorter than 128 bytes throws in
                // GetString or the indexer, ends in the catch, and returns false.
                packageFpga.DataThree = dataAccessor.ReadData(packageFpga, false, equip).Data;
                info.FPGANote = Encoding.ASCII.GetString(packageFpga.DataThree, 8, 120).Trim().Replace("\0", "");
                info.FPGAVersion = packageFpga.DataThree[4].ToString("x") + "." + packageFpga.DataThree[5].ToString("x") + "." + packageFpga.DataThree[6].ToString("x") + "." + packageFpga.DataThree[7].ToString("x");

                // The request is reused with the second address and the same 256-byte length.
                packageFpga.ScanboardAddr = 0x09000000;
                packageFpga.DataThree = dataAccessor.ReadData(packageFpga, false, equip).Data;
                info.MCUNote = Encoding.ASCII.GetString(packageFpga.DataThree, 8, 120).Trim().Replace("\0", "");
                info.MCUVersion = packageFpga.DataThree[4].ToString("x") + "." + packageFpga.DataThree[5].ToString("x") + "." + packageFpga.DataThree[6].ToString("x") + "." + packageFpga.DataThree[7].ToString("x");
            }
            catch (Exception e)
            {
                // Only the stack trace is logged here, without the exception message.
                LogHelper.WriteLog(new MsgInfo { Content = "读取失败-" + e.StackTrace });
                return false;
            }

            return true;
        }

        /// <summary>
        /// 读取读卡版本信息
        /// </summary>
        /// <returns></returns>
        public Tuple<PackageResult, byte[]> ReadFunctionList()
        {
            // Reads 0x40 bytes from 0x02000220 without an equipment argument and hands back the
            // state and raw bytes unparsed.
            PackageRequestV3 packageRequestV3 = new PackageRequestV3
            {
                ScanboardAddr = 0x02000220,
                Length = 0x40
            };
            var result = dataAccessor.ReadData(packageRequestV3, true);
            return new Tuple<PackageResult, byte[]>(result.State, result.Data);
        }

        /// <summary>
        /// 读取视频源格式信息
        /// </summary>
        /// <returns>返回读取状态和视频源格式代码</returns>
        public PackageReadResult ReadVideoSourceFormat()
        {
            // A fresh result is built instead of returning the accessor's own, so Data is set only
            // on PASS and stays unset on any other state. The NCP cabinet type and low-effect
            // reads below follow the same one-byte pattern.
            PackageReadResult readResult = new PackageReadResult();
            PackageRequestV3 packageRequest = new PackageRequestV3
            {
                ScanboardAddr = 0x02000107,
                Length = 0x01
            };

            PackageReadResult result = dataAccessor.ReadData(packageRequest, true);
            readResult.State = result.State;
            if (result.State == PackageResult.PASS)
            {
                readResult.Data = result.Data;
            }

            return readResult;
        }

        /// <summary>
        /// 读取NCP产品型号信息
        /// </summary>
        /// <param name="abstractEquipment">设备机对象</param>
        /// <returns>返回读取状态和NCP产品型号代码</returns>
        public PackageReadResult ReadNCPCabinetType(AbstractEquipment abstractEquipment)
        {
            // Unlike the video format and low-effect reads, this one passes the given equipment to
            // ReadData rather than calling it without one.
            PackageReadResult readResult = new PackageReadResult();
            PackageRequestV3 packageRequest = new PackageRequestV3
            {
                ScanboardAddr = 0x06000208,
                Length = 0x01
            };

            PackageReadResult result = dataAccessor.ReadData(packageRequest, false, abstractEquipment);
            readResult.State = result.State;
            if (result.State == PackageResult.PASS)
            {
                readResult.Data = result.Data;
            }

            return readResult;
        }

        /// <summary>
        /// 读取低效恢复参数
        /// </summary>
        /// <returns>返回读取状态和低效恢复参数值</returns>
        public PackageReadResult ReadLow_Effect()
        {
            PackageReadResult readResult = new PackageReadResult();
            PackageRequestV3 packageRequest = new PackageRequestV3
            {
                ScanboardAddr = 0x020001D9,
                Length = 0x01
            };

            // This is the same one-byte read-and-copy pattern as ReadVideoSourceFormat, at address
            // 0x020001D9.
            PackageReadResult result = dataAccessor.ReadData(packageRequest, true);
            readResult.State = result.State;
            if (result.State == PackageResult.PASS)
            {
                readResult.Data = result.Data;
            }

            return readResult;
        }

        /// <summary>
        /// 读取接收卡参数
        /// </summary>
        /// <param name="abstractEquipment"></param>
        /// <returns></returns>
        public PackageReadResult ReadReceiverCardParam(AbstractEquipment abstractEquipment)
        {
            // Device entry point that forwards a null file name. Which path follows depends on
            // what ReadRcfgxFile reports when there is no file, and the equipment is used for
            // every device read.
            return ReadReceiverCardParam(null, abstractEquipment);
        }

        /// <summary>
        /// 读取接收卡参数
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public PackageReadResult ReadReceiverCardParam(string fileName, AbstractEquipment abstractEquipment = null)
        {
            // A new read-param object on every call keeps blocks from an earlier read out of this
            // parse. Each later step stores its raw bytes here.
            _receiverCardReadParam = new Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam();

            // The card filled by this method is the process-wide singleton, created on demand.
            // Each step's writes are therefore visible through CommonConstValue at once, including
            // the writes made before an early failure return.
            if (CommonConstValue.Instance.ReceiverCardInstance == null)
            {
                CommonConstValue.Instance.ReceiverCardInstance = new ReceiverCard();
            }
            _receiverCard = CommonConstValue.Instance.ReceiverCardInstance;
            //工厂模式相关,当是rcfgx文件时，以文件的rcfg为准，02000000参数为了获取driverypeagc

            RcfgxFileReadParam rcfgxFileReadParam = ReadRcfgxFile(fileName);
            // For an rcfgx file, both the binary block map and the XML part must be present.
            // Otherwise the method stops before any read with ParsingReceiverCardBinFail.
            if (rcfgxFileReadParam.IsRcfgxFile)
            {
                if (rcfgxFileReadParam.binData == null || rcfgxFileReadParam.xmlData == null)
                {
                    return new PackageReadResult { State = PackageResult.UNDEFINNE, ReadFailParamType = ReadFailType.ParsingReceiverCardBinFail };
                }
            }
            // getDataResult is reused for every later block. Most steps check the state and also a
            // non-empty array, because a file read of an address absent from
            // RcfgxFileReadParam.AddressList reports PASS with null data.
            Tuple<PackageResult, byte[]> getDataResult = null;
            // This capability block is mandatory. Later steps take counts such as
            // TotalPointInTable, DoorCount and AutoFreVerion from _receiverCardReadParam, which at
            // that point only this block's parse has filled.
            var address200data = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamOccupancy,
                                 ThirdGenerationAddressMappingScanBoard.ScannerCapabilityParamAddr, rcfgxFileReadParam, abstractEquipment);//0X02000000
            if (address200data.Item1 == PackageResult.PASS && address200data.Item2?.Length > 0)
            {
                // A 0xFF at offset 0x67 is replaced by 0 in the buffer itself, before any of the
                // three parsers below sees it.
                if (address200data.Item2[0x67] == 0xff)
                {
                    address200data.Item2[0x67] = 0;
                }
                // The same array is parsed three ways: into the read param (by ref), into the
                // card, and into the temperature calibration info when the card already has one.
                _receiverCardReadParam.Address200Data = address200data.Item2;
                NormalSingleton<ReceiverCardDataReadOperate>.Instance.ScanBoardParamFromBytes(address200data.Item2, ref _receiverCardReadParam);
                NormalSingleton<ReceiverCardOperate>.Instance.Address200DataToScanBoard(_receiverCardReadParam.Address200Data, ref _receiverCard, true, rcfgxFileReadParam.IsRcfgxFile);
                _receiverCard.TempCalibrationInfo?.BytesToTemperatureCalibrationInfo(address200data.Item2);

                LogHelper.WriteLog(new MsgInfo()
                {
                    ErrLevel = ErrLevel.MSG_MARK,
                    Caption = "ReadReceiverCardParam",
                    Content = $"_receiverCardReadParam.DriverChipID-{_receiverCardReadParam.DriverChipID},_receiverCardReadParam.DriverTypePro-{_receiverCardReadParam.DriverTypePro},rcfgxFileReadParam.IsRcfgxFile={rcfgxFileReadParam.IsRcfgxFile}" +
                        $"_receiverCardReadParam.DecodeTypePro={_receiverCardReadParam.DecodeTypePro},_receiverCardReadParam.DecodeType={_receiverCardReadParam.DecodeType}"
                });
                //芯片Code在系统中不存在,则返回芯片Code不存在错误

                var isChipExists = ChipCommon.Factory.ChipFactoryHelper.IsChipExists(new ModuleChipType((int)_receiverCardReadParam.DriverChipID), (int)_receiverCardReadParam.DriverChipID);
                // For an rcfgx file, the chip must also be known in combination with
                // DriverTypePro. For device reads this extra check counts as passing.
                var isRcfgxChipNotExists = rcfgxFileReadParam.IsRcfgxFile ? !ChipFactoryHelper.IsChipExists((int)_receiverCardReadParam.DriverChipID, _receiverCardReadParam.DriverTypePro) : false;

                var isDecodeTypeDefined = Enum.IsDefined(typeof(ModuleDecodeType), (int)_receiverCardReadParam.DecodeType);
                var isDecodeChipInfoExists = ArrayChipMarker.Instance.GetAllDecodeChipInfo().Exists(p => p.DecodeTypePro == _receiverCardReadParam.DecodeTypePro && p.ChipCode == _receiverCardReadParam.DecodeType);
                // The read fails when the decode pair (DecodeTypePro, DecodeType) is unknown, or
                // when the driver chip is unknown and DecodeType is also not a ModuleDecodeType
                // value. For example, an unknown driver chip with a defined decode type and a
                // known decode pair still continues.
                if (((!isChipExists || isRcfgxChipNotExists) && !isDecodeTypeDefined) || !isDecodeChipInfoExists)
                {
                    LogHelper.WriteLog(new MsgInfo()
                    {
                        ErrLevel = ErrLevel.MSG_MARK,
                        Caption = "ReadReceiverCardParam",
                        Content = $"isChipExists-{isChipExists},isRcfgxChipNotExists={isRcfgxChipNotExists},isDecodeTypeDefined={isDecodeTypeDefined},isDecodeChipInfoExists={isDecodeChipInfoExists}"
                    });
                    // The raw 0x02000000 bytes are returned with ChipCodeNotExists so that a
                    // caller can still inspect them.
                    return new PackageReadResult { State = PackageResult.UNDEFINNE, Data = address200data.Item2, ReadFailParamType = ReadFailType.ChipCodeNotExists };
                }
            }
            else //读df00地址
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "ProtocolLibV3ReadCommand=>ReadReceiverCardParam",
                    Content = "读取接收卡02000000地址失败！",
                    ErrLevel = ErrLevel.MSG_NONE
                });
                // A failed or empty 0x02000000 block aborts the whole read and returns the state
                // reported for that read.
                return new PackageReadResult { State = address200data.Item1, Data = address200data.Item2, ReadFailParamType = ReadFailType.Read02000000Error };
            }

            // Reads 0x100 bytes from 0x02000400. A failure here is not fatal; it only leaves the
            // transition values and shutter mode untouched.
            getDataResult = ReadReceiverData(0x100, 0x02000400, rcfgxFileReadParam, abstractEquipment); //0x02000400
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                _receiverCardReadParam.Address200Offset400Data = getDataResult.Item2;

                // Bytes 193, 194 and 195 are taken as the R, G and B transition thresholds, but
                // only when the feature switch is on.
                if (FunctionConfigHelper.ControlParam.IsTransitionRangeEnable)
                {
                    _receiverCard.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.TransitionR = getDataResult.Item2[193];
                    _receiverCard.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.TransitionG = getDataResult.Item2[194];
                    _receiverCard.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.TransitionB = getDataResult.Item2[195];
                }

                // Byte 199 equal to 0x05 sets ShutterFitMode to 1. Any other value, including
                // 0xFF, gives 0.
                _receiverCard.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.ShutterFitMode = (getDataResult.Item2[199] == 0x05) ? 1 : 0;
            }

            // The 12 bytes from 0x02000537 are kept raw for later conversion; nothing is decoded
            // at this step.
            getDataResult = ReadReceiverData(12, 0x02000537, rcfgxFileReadParam, abstractEquipment); //0x02000537
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                _receiverCardReadParam.CoeffcientOfCompress = getDataResult.Item2;
            }

            getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.SoftWareSpaceOccupancy,
                ThirdGenerationAddressMappingScanBoard.SoftWareSpaceAddr, rcfgxFileReadParam, abstractEquipment); ////0x07000000
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                _receiverCardReadParam.SoftWareSpaceData = getDataResult.Item2;

                // The software space block is converted to NcpSpace and then pushed into the
                // card's software info, so the conversion must run before
                // UpdateSoftWareInfoToCard.
                _receiverCard.NcpSpace = CovertOperate.ConvertDataToNcpSpace(_receiverCardReadParam.SoftWareSpaceData);
                CovertOperate.UpdateSoftWareInfoToCard(_receiverCard);

                if (getDataResult.Item2[342] == 0x05) //阈值参数生效
                {
                    // Voltages are stored in tenths, so 55 becomes 5.5. Temperatures keep a sign
                    // in bit 7 and the magnitude in the low bits, so 0x8A (138) becomes -10, 0x1E
                    // becomes 30, and 0x80 becomes 0.
                    _receiverCard.ControlParam.ModuleThreshodeConfig = new ModuleThreshodeParam()
                    {
                        VoltageFaultMinVal = (double)getDataResult.Item2[343] / 10,
                        VoltageFaultMaxVal = (double)getDataResult.Item2[344] / 10,
                        TempFaultMinVal = getDataResult.Item2[345] >= 128 ? (int)0 - (int)(getDataResult.Item2[345] - 128) : getDataResult.Item2[345],
                        TempFaultMaxVal = getDataResult.Item2[346] >= 128 ? (int)0 - (int)(getDataResult.Item2[346] - 128) : getDataResult.Item2[346],
                        TempWarnMinVal = getDataResult.Item2[347] >= 128 ? (int)0 - (int)(getDataResult.Item2[347] - 128) : getDataResult.Item2[347],
                        TempWarnMaxVal = getDataResult.Item2[348] >= 128 ? (int)0 - (int)(getDataResult.Item2[348] - 128) : getDataResult.Item2[348]
                    };
                }

                // This is called only inside the successful software-space branch, after NcpSpace
                // has been refreshed.
                FileIdHelper.SetCabinetFileId(ref _receiverCard);
            }

            //******读取接收卡扫描点表信息：01000000
            getDataResult = ReadReceiverData(_receiverCardReadParam.TotalPointInTable * 2,
                ThirdGenerationAddressMappingScanBoard.ModuleRunLineTableAddr, rcfgxFileReadParam, abstractEquipment);
            // The point table is read as TotalPointInTable two-byte entries; for example, 1024
            // points give 2048 bytes. Any state other than PASS aborts with Read01000000Error.
            if (getDataResult.Item1 != PackageResult.PASS)
            {
                return new PackageReadResult { State = getDataResult.Item1, Data = getDataResult.Item2, ReadFailParamType = ReadFailType.Read01000000Error };// 大屏参数数据
            }

            _receiverCardReadParam.ModulePointTable = getDataResult.Item2;

            //19.读取发光板扫描队列信息：0x01010000,128byte
            getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.Module_ScanSequenceInfoOccupancy,
                ThirdGenerationAddressMappingScanBoard.Module_ScanSequenceInfoAddr, rcfgxFileReadParam, abstractEquipment);
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                _receiverCardReadParam.ModuleScanSequence = getDataResult.Item2;
            }
            else if (rcfgxFileReadParam.IsRcfgxFile)
            {
                // If the scan sequence block is missing and the source is an rcfgx file, it is
                // recovered from the 0x400-byte block at 0x1C000000. Bytes 256..383 are copied
                // out, which is why at least 384 bytes are required.
                getDataResult = ReadReceiverData(0x400, 0x1C000000, rcfgxFileReadParam, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length >= 384)
                {
                    var data = new byte[128];
                    Array.Copy(getDataResult.Item2, 256, data, 0, 128);
                    _receiverCardReadParam.ModuleScanSequence = data;
                }
            }

            getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.NewOEHighTableOccupancy,
                ThirdGenerationAddressMappingScanBoard.ScanCbbModeAddr, rcfgxFileReadParam, abstractEquipment);
            // This block must be stored before the call below, which receives the read param with
            // every block gathered so far.
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                _receiverCardReadParam.Address3720ffset1280Data = getDataResult.Item2;
            }
            ReadScanBoardParamHelper.RCFGXCommonParamsToReceiverCard(_receiverCardReadParam, _receiverCard);

            //读取接收卡异形扫描点表信息：05000000
            //需要先判断下异形参数是否有效  
            if (_receiverCardReadParam.IsIrregular && (_receiverCardReadParam.DoorCount == 1 || _receiverCardReadParam.DoorCount == 2 || _receiverCardReadParam.DoorCount > 4))
            {
                //读取05000000完成扫描参数和自动浏览模式参数
                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.ScannerIrCanbinetCfgOccupancy, ThirdGenerationAddressMappingScanBoard.ScannerIrCanbinetCfgAddr, rcfgxFileReadParam, abstractEquipment);
                // The irregular-cabinet block is read only for irregular cards whose door count is
                // 1, 2 or above 4; counts of 0, 3 and 4 skip it. Once attempted, a failure aborts
                // with Read05000000Error.
                if (getDataResult.Item1 != PackageResult.PASS)
                {
                    return new PackageReadResult { State = getDataResult.Item1, Data = getDataResult.Item2, ReadFailParamType = ReadFailType.Read05000000Error };//05000000数据信息
                }

                _receiverCardReadParam.IrCabinetData = getDataResult.Item2;
            }

            //将箱体信息应用到接收卡中
            var convertRes = NormalSingleton<ReceiverCardDataReadOperate>.Instance.IrregularCabinetDataToReceiverCard(_receiverCardReadParam, ref _receiverCard);
            // This conversion runs for regular and irregular cards alike. A false result aborts
            // with ParsingGRGBCoefficientError and returns the data of the last block read.
            if (!convertRes)
            {
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = "ProtocolLibV3ReadCommand=>ReadReceiverCardParam",
                    Content = "箱体信息解析失败！",
                    ErrLevel = ErrLevel.MSG_NONE
                });
                return new PackageReadResult { State = PackageResult.UNDEFINNE, Data = getDataResult.Item2, ReadFailParamType = ReadFailType.ParsingGRGBCoefficientError }; //箱体数据信息
            }

            //刷新发光板信息到芯片版本
            if (_receiverCard.ConstData.DriverChipVersion != null && _receiverCard.ConstData.DriverChipVersion.MainVer > 0)
            {
                // Each module gets the card's driver chip version in module form, but only when
                // such a version exists with a main number above zero.
                foreach (var module in _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos)
                {
                    module.DriverChipVersion = ChipVersionHelper.ConverToModuleChipVersion(_receiverCard.ConstData.DriverChipVersion);
                }
            }
            // The driver chip ID parsed from 0x02000000 is copied to the cabinet and to the first
            // module. GetChipRegisterReadLength below reads ModuleInfos[0].DriverChipType, so
            // these assignments must stay ahead of the register read, and ModuleInfos must already
            // hold at least one entry.
            _receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverChipType = (int)_receiverCardReadParam.DriverChipID;
            _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType = (int)_receiverCardReadParam.DriverChipID;
            _receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro = _receiverCardReadParam.DriverTypePro;

            //判断是否异形卡且非low_IC方案
            if (_receiverCardReadParam.IsIrregular && (_receiverCardReadParam.DoorCount == 1 || _receiverCardReadParam.DoorCount == 2 || _receiverCardReadParam.DoorCount > 4))
            {
                //******读取回读卡扫描点表信息：04000000
                int readLen = GetCardPointTableReadLength(_receiverCardReadParam);

                // readLen is LogicalTotalDataGroupNum x PointNumPerDrive x ScanCount x 4, and the
                // table is read only when that is positive. A failed read aborts with
                // Read04000000Error; a successful one updates the module point tables from it.
                if (readLen > 0)
                {
                    getDataResult = ReadReceiverData(readLen, ThirdGenerationAddressMappingScanBoard.ScanBoardRunLineTableAddr, rcfgxFileReadParam, abstractEquipment);
                    if (getDataResult.Item1 != PackageResult.PASS)
                    {
                        LogHelper.WriteLog(new MsgInfo
                        {
                            Caption = "ProtocolLibV3ReadCommand=>ReadReceiverCardParam",
                            Content = "读取04000000大表数据失败！",
                            ErrLevel = ErrLevel.MSG_NONE
                        });
                        return new PackageReadResult { State = getDataResult.Item1, Data = getDataResult.Item2, ReadFailParamType = ReadFailType.Read04000000Error }; // 大屏参数数据
                    }

                    _receiverCardReadParam.ScanBDPointTable = getDataResult.Item2;
                    NormalSingleton<ReceiverCardDataReadOperate>.Instance.UpdateMoudlePointTableFromScanRunLine(_receiverCardReadParam, _receiverCard.ConstData.CabinetConstructionInfo);
                }
            }         

            getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.LightPlankFlashTopologyOccupancy, ThirdGenerationAddressMappingScanBoard.LightPlankFlashTopologyAddr, rcfgxFileReadParam, abstractEquipment);
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                // ModuleFlashInfo is created on demand so the topology bytes always have a target
                // object.
                if (_receiverCard.ConstData.ModuleFlashInfo == null) _receiverCard.ConstData.ModuleFlashInfo = new ModuleFlashInfo();
                _receiverCard.ConstData.ModuleFlashInfo.BytesToLightPlankFlashTopology(getDataResult.Item2);
            }

            {
                // The register length comes from the chip type set on the first module above. A
                // result of 0 means the chip is unknown or has no register groups, and the block
                // is then skipped.
                int readLen = GetChipRegisterReadLength();
                //防止芯片没有寄存器组，用寄存器组的数量做判断
                if (readLen > 0)
                {
                    getDataResult = ReadReceiverData(GetChipRegisterReadLength(), ThirdGenerationAddressMappingScanBoard.Register5359Addres, rcfgxFileReadParam, abstractEquipment);

                    if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                    {
                        _receiverCardReadParam.ChipRegGoupsData = getDataResult.Item2;
                        NormalSingleton<ReceiverCardDataReadOperate>.Instance.UpdateScanBoardChipRegister(_receiverCardReadParam, _receiverCard);
                    }
                    else
                    {
                        // After a failed or empty register read, the card still gets one empty
                        // RegValueGroup per register group of the driver chip. Later code
                        // therefore finds an array of the chip's group count.
                        var driverChip = NormalSingleton<ChipManager>.Instance.GetChipBaseProp((ModuleChipType)_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);

                        _receiverCard.ConstData.ChipRegisterGroups = new RegValueGroup[driverChip.RegGroupCnt];

                        for (int i = 0; i < driverChip.RegGroupCnt; i++)
                        {
                            _receiverCard.ConstData.ChipRegisterGroups[i] = new RegValueGroup();
                        }
                    }
                }
            }

            getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.LowGrayCorrectEnOccupancy, ThirdGenerationAddressMappingScanBoard.LowGrayCorrectEnAddr, rcfgxFileReadParam, abstractEquipment);
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                // Low-gray correction is on only when the first byte is exactly 0x05.
                _receiverCard.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.LowGrayCorrectEn = getDataResult.Item2[0] == 0x05;
            }

            getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.Scanner_2038SBlankOptimizationLevelOccupancy, ThirdGenerationAddressMappingScanBoard.Scanner_2038SBlankOptimizationLevelAddr1, rcfgxFileReadParam, abstractEquipment);
            if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
            {
                // The block is kept raw in Address0E00Data; nothing on the card changes at this
                // step.
                _receiverCardReadParam.Address0E00Data = getDataResult.Item2;
            }

            // Every block in this branch is read from the device through the equipment overload,
            // even when a file name was given. The else branch fills the card from the file's
            // cabinet block instead.
            if (!rcfgxFileReadParam.IsRcfgxFile)
            {
                // 发发送长数据报文，建立链路
                SendPackage(GetPackage(new byte[] { 0x01 }, 0x010000A5, 1000), false, new List<AbstractEquipment> { abstractEquipment }, false, 2000);
                // The send just above carries one byte 0x01 to address 0x010000A5, to this
                // equipment only and not broadcast, with sleep time 1000 and client timeout 2000.
                // The colour gamut and gray coefficient reads follow it.
                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.ColorAdjustDataOccupancy, ThirdGenerationAddressMappingScanBoard.ColorAdjustDataAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.ColorGamutData = getDataResult.Item2;
                }

                // Each colour has a base gray coefficient block and an extended one. Each read is
                // optional, and on failure its field in the read param is left unset.
                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefOccupancy, ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.RPreciseGrayCoefData = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.GrayScaleCoefOccupancyExtendLen, ThirdGenerationAddressMappingScanBoard.RGrayScaleCoefExtendAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.RPreciseGrayCoefExtendData = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.GGrayScaleCoefOccupancy, ThirdGenerationAddressMappingScanBoard.GGrayScaleCoefAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.GPreciseGrayCoefData = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.GrayScaleCoefOccupancyExtendLen, ThirdGenerationAddressMappingScanBoard.GGrayScaleCoefExtendAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.GPreciseGrayCoefExtendData = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.BGrayScaleCoefOccupancy, ThirdGenerationAddressMappingScanBoard.BGrayScaleCoefAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.BPreciseGrayCoefData = getDataResult.Item2;
                }


                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.GrayScaleCoefOccupancyExtendLen, ThirdGenerationAddressMappingScanBoard.BGrayScaleCoefExtendAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.BPreciseGrayCoefExtendData = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewRamOccupancy, ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewRamAddr, abstractEquipment);
                // The new temperature calibration object is created before the reads, so AutoMode
                // below always has a target even if the RAM table read fails.
                if (_receiverCard.TemperatureCalibrationInfoNew == null)
                {
                    _receiverCard.TemperatureCalibrationInfoNew = new TemperatureCalibrationInfoNew();
                }
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.DivisionLutRAMNewData = getDataResult.Item2;
                    _receiverCard.TemperatureCalibrationInfoNew.BytesToInDivisionLutRdData(getDataResult.Item2);
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewOccupancy, ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.TempCalibrationNewData = getDataResult.Item2;
                    _receiverCard.TemperatureCalibrationInfoNew.BytesToTemperatureCalibrationInfoNew(getDataResult.Item2);
                }

                // Reads a single byte at 0x06000353. Only the value 1 switches AutoMode on, and a
                // failed read leaves AutoMode unchanged.
                getDataResult = ReadReceiverData(1, 0x06000353, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCard.TemperatureCalibrationInfoNew.AutoMode = getDataResult.Item2[0] == 1;
                }

                if (_receiverCard.TempCalibrationInfo.IsSwitchEnable)
                {
                    // The correction coefficients are read only when the older temperature
                    // calibration info reports its switch as enabled.
                    getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.TemptureCorrectCoefOccupancy, ThirdGenerationAddressMappingScanBoard.TemptureCorrectCoefAddr, abstractEquipment);
                    if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                    {
                        _receiverCard.TempCalibrationInfo.Data = getDataResult.Item2;
                    }
                }

                //读取混合配置数据
                int readLen = GetAutoFrequencyDataReadLength(_receiverCardReadParam);
                // The mixed-configuration length depends on AutoFreVerion: versions 1, 3, 5 and 6
                // have a length, and any other version gives 0 and skips the read. When the length
                // is positive, a failed read aborts with AutoFrequencyDataReadError.
                if (readLen > 0)
                {
                    getDataResult = ReadReceiverData(readLen, ThirdGenerationAddressMappingScanBoard.NewAutoFrequencyAddr, abstractEquipment);
                    if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                    {
                        _receiverCardReadParam.ChipAutoAdjustRefreshData = getDataResult.Item2;
                    }
                    else
                    {
                        return new PackageReadResult { State = getDataResult.Item1, Data = getDataResult.Item2, ReadFailParamType = ReadFailType.AutoFrequencyDataReadError };
                    }
                }

                {
                    // The gray-extend length is 1536 bytes per frequency. It is attempted when the
                    // base length above was positive, which happens for the same four versions,
                    // and a failure here is ignored.
                    int graubytelength = GetAutoFrequencyGrayExtendDataReadLength(_receiverCardReadParam);
                    if (readLen > 0)
                    {
                        getDataResult = ReadReceiverData(graubytelength, ThirdGenerationAddressMappingScanBoard.NewAutoFrequencyExtendGrayAddr, abstractEquipment);
                        if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                        {
                            _receiverCardReadParam.ChipAutoAdjustRefreshGrayExtendData = getDataResult.Item2;
                        }
                    }
                }

                // The PAM and PWM lookup tables follow. Each read is optional, and each table is
                // stored raw in the read param that the final auto-frequency parse receives.
                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.PAMLUT_ROccupancy, ThirdGenerationAddressMappingScanBoard.PAMLUT_RAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.PAMLUT_R = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.PAMLUT_GOccupancy, ThirdGenerationAddressMappingScanBoard.PAMLUT_GAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.PAMLUT_G = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.PAMLUT_BOccupancy, ThirdGenerationAddressMappingScanBoard.PAMLUT_BAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.PAMLUT_B = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.PAMLUTOccupancy, ThirdGenerationAddressMappingScanBoard.PAMLUTAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.PAMLUT = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.PWMLUTOccupancy, ThirdGenerationAddressMappingScanBoard.PWMLUTAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.PWMLUT = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.OddPWMLUTOccupancy, ThirdGenerationAddressMappingScanBoard.OddPWMLUTAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.OddPWMLUT = getDataResult.Item2;
                }

                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.EvenPWMLUTOccupancy, ThirdGenerationAddressMappingScanBoard.EvenPWMLUTAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.EvenPWMLUT = getDataResult.Item2;
                }

                // The scanner info block is decoded into the card's program version info only when
                // it was read successfully.
                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.ScannerInfoOccupancy, ThirdGenerationAddressMappingScanBoard.ScannerInfoAddr, abstractEquipment);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.ProgramVerData = getDataResult.Item2;
                    NormalSingleton<ReceiverCardDataReadOperate>.Instance.UpdateProgramVersionInfoToReceiverCard(_receiverCardReadParam, _receiverCard);
                }
            }
            else
            {
                // The cabinet block comes from the file through the rcfgx overload and is
                // converted with the bin variant of the NcpSpace converter.
                getDataResult = ReadReceiverData(ThirdGenerationAddressMappingScanBoard.CabinetOccupancy, ThirdGenerationAddressMappingScanBoard.CabinetAddr, rcfgxFileReadParam);
                if (getDataResult.Item1 == PackageResult.PASS && getDataResult.Item2?.Length > 0)
                {
                    _receiverCardReadParam.CabinetInfomation = getDataResult.Item2;
                    _receiverCard.NcpSpace = CovertOperate.ConvertDataToNcpSpaceByBin(_receiverCardReadParam.CabinetInfomation);
                    CovertOperate.UpdateSoftWareInfoToCard(_receiverCard);

                }

                // These resets run even when the cabinet block was missing. A file read therefore
                // always ends with modified version 0, amendment number 0 and no program.
                _receiverCard.NcpSpace.NcpModifiedVerSion = 0;
                _receiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.AmendmentNum = 0;
                _receiverCard.Program = null;
                if (_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length != 0)
                {
                    // Every module takes the module name from the file. The loop walks the
                    // singleton's modules, which are those of _receiverCard, since that field was
                    // set from the singleton at the start.
                    foreach (var module in CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos)
                    {
                        module.Name = rcfgxFileReadParam.ModuleName;
                    }
                    var module_ = _receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0];
                    // A file describing the Linear_Decode_138_RMX8649 driver type, with four
                    // serial colours and 1, 8 or 16 dots per colour, is rejected with
                    // ScreenDriverTypeErrorByRcfgx.
                    if (module_.ScreenDriverType == ModuleScreenDriverType.Linear_Decode_138_RMX8649 && module_.SerialColorNum == 4 &&
                        (module_.SerialDotsNumPerColor == 1 || module_.SerialDotsNumPerColor == 8 || module_.SerialDotsNumPerColor == 16))
                    {
                        return new PackageReadResult { State = PackageResult.UNDEFINNE, Data = getDataResult.Item2, ReadFailParamType = ReadFailType.ScreenDriverTypeErrorByRcfgx };
                    }
                }
            }
            //读取07000000后，重新生成芯片，再解析自动浏览模式

            var UpdateScanBoardChipAutoFreParamBoolResult = NormalSingleton<ReceiverCardDataReadOperate>.Instance.UpdateScanBoardChipAutoFreParam(_receiverCardReadParam, _receiverCard);
            // This step runs last for both sources, after every auto-frequency and lookup block
            // has been gathered into the read param. A false result reports
            // ParsingAutoFreParamError. On success Data is null, because the outcome lives in the
            // card.
            if (!UpdateScanBoardChipAutoFreParamBoolResult)
            {
                return new PackageReadResult { State = PackageResult.UNDEFINNE, Data = null, ReadFailParamType = ReadFailType.ParsingAutoFreParamError };
            }
            return new PackageReadResult { State = PackageResult.PASS, Data = null, ReadFailParamType = ReadFailType.None };
        }

        /// <summary>
        /// 读取显控设备帧率。
        /// </summary>
        /// <returns>返回帧率，若都是，返回>60</returns>
        public double GetDeviceFrameRate()
        {
            // 60 is the result for no connection, COM port and hub. It is also the result for
            // network modes when no screen info comes back.
            double deviceFrameRate = 60;
            switch (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode)
            {
                case EquipmentConnectionMode.None:
                case EquipmentConnectionMode.COMPort:
                case EquipmentConnectionMode.Hub:
                    break;
                case EquipmentConnectionMode.X_Server:
                case EquipmentConnectionMode.NetBroadcast:
                case EquipmentConnectionMode.NetworkControl:
                    // The screen info is requested from the IP of the first equipment in the
                    // manager's dictionary. A result that is not a List<XServerScreenInfo> becomes
                    // null through the as cast, which keeps the fallback.
                    ProtocolLibV3Command command = new ProtocolLibV3Command();
                    var equipmentDic = Singleton.NormalSingleton<EquipmentManagerService>.Instance.GetEquipmentDic();
                    var screenInfoList = command.GetScreenInfo(equipmentDic.FirstOrDefault().Value?.IpAddress) as List<XServerScreenInfo>;
                    if (screenInfoList == null)
                    {
                        break;
                    }
                    if (screenInfoList.FirstOrDefault() == null)
                    {
                        break;
                    }
                    // Only the first screen's current frame rate is used, even when several
                    // screens are listed.
                    deviceFrameRate = screenInfoList[0].CurrentFrameRate;
                    break;
            }

            return deviceFrameRate;
        }

        /// <summary>
        /// 读接收卡地址表数据
        /// </summary>
        /// <param name="readLength">读取长度</param>
        /// <param name="scanboardAddr">起始地址</param>
        /// <param name="abstractEquipment">显示控制器设备机，如果是级联需要输入实际机箱独立的设备机(在显控程序重启后,adapter已经是第一台自动分配的)，可以为null</param>
        /// <returns></returns>
        private Tuple<PackageResult, byte[]> ReadReceiverData(int readLength, uint scanboardAddr, AbstractEquipment abstractEquipment)
        {
            // Reads of up to 0x10000 bytes go out as one request; longer reads are split into
            // 0x10000-byte chunks at consecutive addresses. For example, 0x18000 bytes become
            // 0x10000 at scanboardAddr and 0x8000 at scanboardAddr + 0x10000.
            List<byte> readData = new List<byte>();
            int offsetInd = 0;
            PackageReadResult readResult = new PackageReadResult();
            if (readLength > 0x10000)
            {
                int remainLength = readLength;
                int offsetAddr = 0;
                while (remainLength > 0)
                {
                    int readLen = remainLength > 0x10000 ? 0x10000 : remainLength;
                    PackageRequestV3 packageRequestV3 = new PackageRequestV3
                    {
                        ScanboardAddr = (uint)(scanboardAddr + offsetAddr),
                        Length = readLen
                    };
                    readResult = dataAccessor.ReadData(packageRequestV3, false, abstractEquipment);
                    // A failed or empty chunk stops the loop. It returns that chunk's state with
                    // the bytes gathered so far, or null if the first chunk failed, so callers
                    // must check the state before trusting the bytes.
                    if (readResult.State != PackageResult.PASS || readResult.Data == null)
                    {
                        return new Tuple<PackageResult, byte[]>(readResult.State, readData.Count > 0 ? readData.ToArray() : null);
                    }

                    readData.AddRange(readResult.Data);
                    offsetAddr += readLen;
                    remainLength -= readLen;
                }

                return new Tuple<PackageResult, byte[]>(PackageResult.PASS, readData.ToArray());
            }
            else
            {
                // A length of exactly 0x10000, zero or a negative value also takes this
                // single-request path, with the length passed through unchanged and offsetInd
                // still 0.
                PackageRequestV3 packageRequestV3 = new PackageRequestV3
                {
                    ScanboardAddr = (uint)(scanboardAddr + offsetInd),
                    Length = readLength
                };
                readResult = dataAccessor.ReadData(packageRequestV3, false, abstractEquipment);
                return new Tuple<PackageResult, byte[]>(readResult.State, readResult.Data);
            }
        }

        /// <summary>
        /// 读取从rcfgx文件中读取地址表数据
        /// </summary>
        /// <param name="readLength"></param>
        /// <param name="scanboardAddr"></param>
        /// <returns></returns>
        private Tuple<PackageResult, byte[]> ReadReceiverData(int readLength, uint scanboardAddr, Dictionary<uint, byte[]> binData)
        {
            // Addresses outside RcfgxFileReadParam.AddressList report PASS with null data, so
            // those blocks are skipped when reading from a file. A listed address missing from
            // binData reports UNDEFINNE.
            PackageReadResult readResult = new PackageReadResult();

            //如果RcfgxFileReadParam.AddressList中地址包含当前地址，从文件中读取，反之，返回成功
            if (RcfgxFileReadParam.AddressList.Contains(scanboardAddr))
            {
                if (binData.ContainsKey(scanboardAddr))
                {
                    // The buffer always has readLength bytes. A shorter stored block is copied in
                    // and the rest stays zero: readLength 0x100 with 0x80 stored bytes gives 0x80
                    // file bytes, then 0x80 zeros. A longer stored block is cut to readLength.
                    byte[] data = new byte[readLength];
                    var temlen = binData[scanboardAddr].Length;
                    Array.Copy(binData[scanboardAddr], data, readLength > temlen ? temlen : readLength);
                    readResult.Data = data;
                    readResult.State = PackageResult.PASS;
                }
                else
                {
                    readResult.State = PackageResult.UNDEFINNE;
                }
            }
            else
            {
                readResult.State = PackageResult.PASS;
            }

            return new Tuple<PackageResult, byte[]>(readResult.State, readResult.Data);
        }

        /// <summary>
        /// 读取接收卡地址表数据并加入是否RCFGX文件判断
        /// </summary>
        /// <param name="readLength">读取长度</param>
        /// <param name="scanboardAddr">读取地址</param>
        /// <param name="rcfgxFileReadParam">rcfgx文件读取参数</param>
        /// <param name="abstractEquipment">设备机</param>
        /// <returns></returns>
        private Tuple<PackageResult, byte[]> ReadReceiverData(int readLength, uint scanboardAddr, RcfgxFileReadParam rcfgxFileReadParam, AbstractEquipment abstractEquipment = null)
        {
            // A null param, or one that is not an rcfgx file, sends the read to the device with
            // the given equipment, which may itself be null.
            if (rcfgxFileReadParam != null && rcfgxFileReadParam.IsRcfgxFile)//是否rcfgx格式文件
            {
                return ReadReceiverData(readLength, scanboardAddr, rcfgxFileReadParam.binData);
            }
            return ReadReceiverData(readLength, scanboardAddr, abstractEquipment);
        }

        /// <summary>
        /// 获取点表读取长度
        /// </summary>
        /// <param name="cardReadParam">读取参数</param>
        /// <returns></returns>
        private int GetCardPointTableReadLength(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam cardReadParam)
        {
            // For example, 16 data groups x 64 points per drive x 8 scans x 4 bytes = 32768 bytes.
            // Any zero factor gives 0, which the caller treats as no read.
            return cardReadParam.LogicalTotalDataGroupNum * cardReadParam.PointNumPerDrive * cardReadParam.ScanCount*4;
        }

        /// <summary>
        /// 获取自动浏览模式读取长度
        /// </summary>
        /// <param name="cardReadParam">读取参数</param>
        /// <returns></returns>
        private int GetAutoFrequencyDataReadLength(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam cardReadParam)
        {
            // Versions 1 and 5 use the V2 and V2_1 constants, and versions 3 and 6 use the V3 and
            // V3_1 constants. Each length is one frequency's data length times the maximum
            // frequency count; any other version returns 0.
            if (cardReadParam.AutoFreVerion == 1)
            {
                return (ConstValue.Instance.OneFrequencyDataLenghtOfV2 * ConstValue.Instance.MaxFrequencyCountOfV2);
            }
            else if (cardReadParam.AutoFreVerion == 3)
            {
                return (ConstValue.Instance.OneFrequencyDataLenghtOfV3 * ConstValue.Instance.MaxFrequencyCountOfV3);
            }
            else if (cardReadParam.AutoFreVerion == 5)
            {
                return (ConstValue.Instance.OneFrequencyDataLenghtOfV2_1 * ConstValue.Instance.MaxFrequencyCountOfV2_1);
            }
            else if (cardReadParam.AutoFreVerion == 6)
            {
                return (ConstValue.Instance.OneFrequencyDataLenghtOfV3_1 * ConstValue.Instance.MaxFrequencyCountOfV3_1);
            }

            return 0;
        }
        /// <summary>
        /// 获取20同源灰度
        /// </summary>
        /// <param name="cardReadParam"></param>
        /// <returns></returns>
        private int GetAutoFrequencyGrayExtendDataReadLength(Nova.DMLayer.Object.Cabinet.CabinetConvertHelper.RecviverCardReadParam cardReadParam)
        {
            // 3 x 4 x 128 = 1536 bytes per frequency, multiplied by the maximum frequency count
            // for the version. For example, 8 frequencies give 12288 bytes; unknown versions give
            // 0.
            int byteSize = 3 * 4 * 128;

            if (cardReadParam.AutoFreVerion == 1)
            {
                return byteSize * (ConstValue.Instance.MaxFrequencyCountOfV2);
            }
            else if (cardReadParam.AutoFreVerion == 3)
            {
                return byteSize  * (ConstValue.Instance.MaxFrequencyCountOfV3);
            }
            else if (cardReadParam.AutoFreVerion == 5)
            {
                return byteSize * (ConstValue.Instance.MaxFrequencyCountOfV2_1);
            }
            else if (cardReadParam.AutoFreVerion == 6)
            {
                return byteSize * (ConstValue.Instance.MaxFrequencyCountOfV3_1);
            }

            return 0;
        }

        /// <summary>
        /// 获取芯片寄存器读取长度
        /// </summary>
        /// <returns></returns>
        private int GetChipRegisterReadLength()
        {
            // Uses the chip type of the first module, so it depends on the assignment made in
            // ReadReceiverCardParam before the register read. An unknown chip returns 0.
            var driverChip = NormalSingleton<ChipManager>.Instance.GetChipBaseProp((ModuleChipType)_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            if (driverChip == null)
            {
                return 0;
            }

            // Two chips have fixed lengths: SM16389SF gives 97 x 8 = 776 bytes, and MBI5850 gives
            // 14 x 8 = 112 bytes.
            if ((ModuleChipType)_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == ModuleChipType.Chip_SM16389SF) //SM16389SF 特殊处理
            {
                return 97 * 8;
            }
            if ((ModuleChipType)_receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == ModuleChipType.Chip_MBI5850) //MBI5850 特殊处理
            {
                return 14 * 8;
            }
            //特殊情况特殊处理
            if (driverChip.OneGroupRegisterBytes > 0)
            { 
                // A chip-specific group size takes precedence. Otherwise each group counts as 8
                // bytes, so 6 groups give 48 bytes.
                return driverChip.RegGroupCnt * driverChip.OneGroupRegisterBytes;
            }
            return driverChip.RegGroupCnt * 8;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="package"></param>
        /// <param name="isPublicDevice"></param>
        /// <param name="listEquipment"></param>
        /// <param name="isBroadcast"></param>
        private void SendPackage(IPackage package, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000)
        {
            // A plain pass-through to dataAccessor. The defaults pass isPublicDevice true and a
            // 30000 client timeout; ReadReceiverCardParam overrides them to reach a single
            // equipment with 2000.
            dataAccessor.SendData(package, isPublicDevice, listEquipment, isBroadcast, clientTimeout);
        }

        private PackageRequestV3 GetPackage(byte[] data, uint tag, int sleepTime = 0, int timeout = 0, int afterTimeOut = 0, int scanboardindex = 0)
        {
            // Only fills the request: the address goes into ScanboardAddr and the payload into
            // DataThree. Timeout, AfterTimeout and ScanBoardIndex stay 0 unless given.
            PackageRequestV3 packageRequestV3 = new PackageRequestV3
            {
                DataThree = data,
                ScanboardAddr = tag,
                Timeout = timeout,
                SleepTime = sleepTime,
                ScanBoardIndex = scanboardindex,
                AfterTimeout = afterTimeOut
            };
            return packageRequestV3;
        }
    }
}
