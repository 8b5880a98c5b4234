/*
 * Turns raw bytes read back from a receiver card and its scan board into the fields of a
 * ReceiverCard. ScanBoardParamFromBytes first fills a RecviverCardReadParam from a 512-byte block,
 * and the other methods take that object as their input. IrregularCabinetDataToReceiverCard builds
 * an irregular-cabinet model, keeps it in the instance field and writes the cabinet construction.
 * UpdateMoudlePointTableFromScanRunLine reuses that field, so it must run afterwards on the same
 * instance. UpdateScanBoardChipRegister fills the register groups that
 * UpdateScanBoardChipAutoFreParam reads before it picks a calibration version and sends the
 * coefficient data to one of the V2_1, V2 or V3 parsers. The program version is matched separately
 * against the scanned program file list.
 */
using ChipCommon.Enums;
using ChipCommon.Factory;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.ImageQuality.Enum;
using Common.Params;
using Common.Public.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.LCT.GigabitSystem.Common;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using PDLayer.LibManage;
using PDLayer.LibManage.ScanProvider;
using ProgramInfo.Entity;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Nova.SILayer.InternalObject;
using Common.Public;
using Nova.SILayer.HardwareWrapper;
using Newtonsoft.Json.Converters;
using Commom.Helper;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// 从单元板中读取信息的操作类
    /// </summary>
    public class ReceiverCardDataReadOperate : AbstractService<ReceiverCardDataReadOperate>
    {
        #region 成员变量
        /// <summary>
        /// Holds the irregular cabinet model from the last IrregularCabinetDataToReceiverCard call,
        /// including null when the conversion fails. UpdateMoudlePointTableFromScanRunLine reads
        /// it, so this instance carries state between those two calls.
        /// </summary>
        private IrRegularCabinetProperty _lctIrIrRegularCabinet=null;
        #endregion

        #region 公共接口
        /// <summary>
        /// 将接收卡返回的字节数据转换成读卡数据对象
        /// </summary>
        /// <param name="data">512个字节数据</param>
        /// <param name="cardReadParam">读卡数据对象</param>
        public void ScanBoardParamFromBytes(byte[] data, ref CabinetConvertHelper.RecviverCardReadParam cardReadParam)
        {
            // A null or short buffer returns with no signal and leaves cardReadParam untouched,
            // even when it is null. Callers cannot tell this case from a successful parse.
            if (data == null || data.Length < 512)
            {
                return;
            }
            if (cardReadParam == null)
            {
                // Because the parameter is passed by ref, a newly created object reaches the
                // caller. A non-null object is updated in place, and any field not set below keeps
                // its earlier value.
                cardReadParam = new CabinetConvertHelper.RecviverCardReadParam();
            }
            cardReadParam.PhysicalDataGroupNum = (UInt16)data[27];
            cardReadParam.LogicalTotalDataGroupNum = (UInt16)data[34];
            // Two-byte fields are little-endian, with the high byte at the higher index. For
            // example, data[29]=0x40 and data[30]=0x01 give 0x0140 = 320 points.
            cardReadParam.TotalPointInTable = (UInt16)((data[30] << 8) | (data[29]));
            cardReadParam.PointNumPerDrive = (UInt16)((data[32] << 8) | (data[31]));
            cardReadParam.ScanCount = (UInt16)data[13];
            cardReadParam.GroupSwapInfoData = new byte[33];
            // Copies the 33 bytes at offsets 183 to 215 into a new array, so later edits to data
            // do not affect it.
            Array.Copy(data, 183, cardReadParam.GroupSwapInfoData, 0, cardReadParam.GroupSwapInfoData.Length);
            // Only bit 0 of byte 33 is used here. The high nibble of the same byte is read again
            // below for the door count.
            cardReadParam.IsIrregular = ((data[33] & 0x01) > 0);
            cardReadParam.ModuelCols = data[21];
            cardReadParam.ModuelRows = data[22];
            cardReadParam.CabinetWidth = (UInt16)((data[24] << 8) | (data[23]));
            cardReadParam.CabinetHeight = (UInt16)((data[26] << 8) | (data[25]));
            cardReadParam.GroupNumInModule = (UInt16)data[16];
            cardReadParam.AutoFreVerion = data[130];
            // A value below 255 in byte 12 is the chip ID itself. The value 255 works as an
            // escape: the ID then comes from the little-endian word at bytes 503–504 plus 255. For
            // example, data[503]=0x02 and data[504]=0x00 give 2+255=257.
            if (data[12] < 255)
            {
                cardReadParam.DriverChipID = (UInt16)data[12];
            }
            else
            {
                cardReadParam.DriverChipID = (UInt16)((((data[504] << 8) | data[503]))+255);
            }
            // Byte 103 holds two nibbles: the low one is the driver type and the high one the
            // decode type. For example, 0x21 gives DriverTypePro 1 and DecodeTypePro 2.
            cardReadParam.DriverTypePro = (byte)(data[103] & 0x0f);
            cardReadParam.DecodeTypePro = (byte)((data[103] & 0xf0) >> 4);
            //驱动为ICND2165并且驱动类型为2，转换成ICND1069
            if ((ModuleChipType)cardReadParam.DriverChipID == ModuleChipType.Chip_ICND2165 && cardReadParam.DriverTypePro == 2)
            {
                cardReadParam.DriverChipID = (UInt16)ModuleChipType.Chip_ICND1069.ChipCode;
                cardReadParam.DriverTypePro = (byte)0;
            }
            //驱动为CFD555B并且驱动类型为1，转换成CFD535A
            if ((ModuleChipType)cardReadParam.DriverChipID == ModuleChipType.Chip_CFD555B && cardReadParam.DriverTypePro == 1)
            {
                cardReadParam.DriverChipID = (UInt16)ModuleChipType.Chip_CFD535A.ChipCode;
                cardReadParam.DriverTypePro = (byte)0;
            }
            cardReadParam.DecodeType = data[15];

            //读取模组级联方向
            int cascadeDiretion = data[28];
            // A value not defined in ModuleCascadeDiretion leaves ModuleCasDiretion as it was: the
            // default for a new object, or the earlier value for a reused one.
            if(Enum.IsDefined(typeof(ModuleCascadeDiretion), cascadeDiretion))
            {
                //使用级联方向
                cardReadParam.ModuleCasDiretion = (ModuleCascadeDiretion)Enum.Parse(typeof(ModuleCascadeDiretion), cascadeDiretion.ToString());
            }

            // The door count is set by bit 0 of byte 98 first, which forces 2. Otherwise the high
            // nibble of byte 33 decides: 1 gives 4, 2 gives 3, and any other value gives 1. For
            // example, data[98]=0x00 and data[33]=0x21 give nibble 2, so 3 doors, and IsIrregular
            // is also true.
            if ((data[98] & 0x01) > 0)
            {
                cardReadParam.DoorCount = 2;//双门标志位为1，四门标志位为0，驱动窗口数量设置为2
            }
            else
            {
                //设置通讯端口数量，需要根据驱动窗口数量判断
                int driverTypeCount = (int)(data[33] >> 4);
                if (driverTypeCount == 1)
                {
                    cardReadParam.DoorCount = 4;
                }
                else if (driverTypeCount == 2)
                {
                    cardReadParam.DoorCount = 3;
                }
                else//默认值
                {
                    cardReadParam.DoorCount = 1;
                }
            }

            // The 9 Magnitude bytes are taken from offsets 474 to 482.
            // UpdateScanBoardChipAutoFreParam may later overwrite slot 8 with a compression
            // coefficient.
            cardReadParam.Magnitude = new byte[9];
            Array.Copy(data, 474, cardReadParam.Magnitude, 0, cardReadParam.Magnitude.Length);
            // The card counts as large payload when bit 0 or bit 4 of byte 251 is set. For
            // example, 0x01 and 0x10 are both true, while 0x02 is false.
            cardReadParam.IsLargePayLoad = (((data[251] & 0x1) == 0x1) || ((data[251] & 0x10) == 0x10));

            // ChipChannelCount is set only when ChipManager knows the chip, so an unknown chip
            // keeps the earlier value. IrregularCabinetDataToReceiverCard later passes this count
            // to CabinetConvertHelper.
            var chipProp = ChipManager.Instance.GetChipBaseProp((ModuleChipType)cardReadParam.DriverChipID);
            if (chipProp != null)
            {
                cardReadParam.ChipChannelCount = (UInt16)chipProp.ChannelCnt;
            }

            //扩展模式
            cardReadParam.DExtendMode = (UInt16)data[36];
        }

        /// <summary>
        /// 将异形柜参数转换成接收卡对象
        /// </summary>
        /// <param name="cardReadParam">读卡数据对象</param>
        /// <param name="receiverCard">接收卡对象</param>
        /// <returns></returns>
        public bool IrregularCabinetDataToReceiverCard(CabinetConvertHelper.RecviverCardReadParam cardReadParam,ref ReceiverCard receiverCard)
        {
            // There are three paths. Non-empty IrCabinetData that parses becomes the model and
            // requires the scan-board line table to be read. Data that fails to parse, or data
            // that is empty or null, is rebuilt from the read parameters, and the line table is
            // skipped.
            var cabinetData = cardReadParam.IrCabinetData;
            //是否读扫描板行表格，默认不读
            if (cabinetData != null && cabinetData.Length > 0)
            {
                //解析ScanBasicInfoEntity里面的IrCabinetMessage，组建IrRegularCabinetProperty
                IrRegularCabinetProperty irCabinet;
                if (CustomTransform.LoadIrCabinetPropFromData(cabinetData, out irCabinet))
                {
                    _lctIrIrRegularCabinet = irCabinet;

                    //如果是异形柜，7100这边是要读扫描板器件表，因为原连点的异形柜，现在修改了，而且IrregularCabinetModel里面的异形信息没有库表的信息，这样逻辑改变了
                    cardReadParam.IsNeedReadScanBoardLineTable = true;

                    //解析200地址里面的 DecType!!
                    int decodeType = cardReadParam.Address200Data[15];
                    // The decode type comes from byte 15 of Address200Data, the same offset
                    // ScanBoardParamFromBytes uses for DecodeType. It is applied to every module
                    // only when it is a defined DecodeType, and otherwise the parsed modules keep
                    // their own. DecodeTypePro uses the same high-nibble rule on byte 103, so
                    // Address200Data must hold at least 104 bytes.
                    if (Enum.IsDefined(typeof(DecodeType), decodeType))
                    {
                        foreach (var item in _lctIrIrRegularCabinet.ModuleListInCabinet)
                        {
                            LEDModuleProperty module = item.ModuleProperty;
                            module.DecType = (DecodeType)Enum.Parse(typeof(DecodeType), decodeType.ToString());
                            module.DecodeTypePro = (byte)((cardReadParam.Address200Data[103] & 0xf0) >> 4);
                        }
                    }
                }
                else
                {
                    // This is the fallback for IrCabinetData that does not parse. The model is
                    // derived from the fields ScanBoardParamFromBytes filled, and it may be null,
                    // which the check below catches.
                    _lctIrIrRegularCabinet = CabinetConvertHelper.LCTRegularCabinetToIrRegular(cardReadParam);
                    //拖拉的是旧异形柜，5100异形柜，没有
                    cardReadParam.IsNeedReadScanBoardLineTable = false;
                }
            }
            else
            {
                //转换成光棒定制异形柜，从原异型柜点的数据里面解析出物理修改行宽高
                _lctIrIrRegularCabinet = CabinetConvertHelper.LCTRegularCabinetToIrRegular(cardReadParam);
                //拖拉的是旧异形柜，扫描板数据为空
                cardReadParam.IsNeedReadScanBoardLineTable = false;
            }
            //转换成标准异形柜信息
            if (_lctIrIrRegularCabinet == null)
            {
                // Returning false leaves the receiver card's construction info unchanged. The
                // field still holds null until the next call.
                return false;
            }
            // The construction info is passed through a local variable by ref. Changes the helper
            // makes to the existing object reach receiverCard, but a replacement object assigned
            // to the parameter stays only in this local.
            var constructionInfo = receiverCard.ConstData.CabinetConstructionInfo;
            // The channel count is handed over through a static on CabinetConvertHelper, not as an
            // argument. It must therefore be set right before the conversion, and it is shared by
            // every caller of the helper.
            CabinetConvertHelper.ChipChannelCount = cardReadParam.ChipChannelCount;
            var isSuccess = CabinetConvertHelper.LCTIrRegularCabinetToCabinet(_lctIrIrRegularCabinet, ref constructionInfo);
            return isSuccess;
        }

        /// <summary>
        /// 将扫描板增高行表格数据转换到模组增高行表格
        /// </summary>
        /// <param name="cardReadParam">读卡数据对象</param>
        /// <param name="constructionInfo">柜体架构信息</param>
        public void UpdateMoudlePointTableFromScanRunLine(CabinetConvertHelper.RecviverCardReadParam cardReadParam, CabinetConstructionInfo constructionInfo)
        {
            // Needs _lctIrIrRegularCabinet from an earlier IrregularCabinetDataToReceiverCard call
            // on this instance. The three steps run in a fixed order: pump lines, then the
            // scan-board run-line table, then the module point table.
            CabinetConvertHelper.OperatePumpLinesInfo(_lctIrIrRegularCabinet, constructionInfo);
            //接收卡的扫描板增高行表是由显卡传下来进行更改
            CabinetConvertHelper.UpdateMoudlePointTableFromScanRunLine(cardReadParam, constructionInfo);
            //接收卡的模组点表是由显卡传下来进行更改
            CabinetConvertHelper.UpdateMoudlePointTable(cardReadParam, constructionInfo);
        }

        /// <summary>
        /// 更新扫描板器件寄存器
        /// </summary>
        /// <param name="cardReadParam">读卡数据对象</param>
        /// <param name="receiverCard">接收卡对象</param>
        public void UpdateScanBoardChipRegister(CabinetConvertHelper.RecviverCardReadParam cardReadParam, ReceiverCard receiverCard)
        {
            // Only the first module's driver chip decides the layout, so ModuleInfos must hold at
            // least one entry. MBI5850 register data uses its own fixed layout and returns early.
            if ((ModuleChipType)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == ModuleChipType.Chip_MBI5850)
            {
                //MBI5850作特殊处理
                ConvertChipMBI5850RegisterData(cardReadParam,receiverCard);
                return;
            }
            ChipBaseProp driverChip = ChipManager.Instance.GetChipBaseProp((ModuleChipType)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            // Each register group is 8 bytes unless the chip declares a positive
            // OneGroupRegisterBytes. The group count is the data length divided by step, and any
            // remainder is dropped. For example, 50 bytes with step 8 give 6 groups, with the last
            // 2 bytes ignored.
            int step = 8;
            if(driverChip!=null && driverChip.OneGroupRegisterBytes>0)
            {
                step=driverChip.OneGroupRegisterBytes;
            }
            // ChipRegGoupsData must not be null. The existing group array is replaced, not merged.
            receiverCard.ConstData.ChipRegisterGroups = new RegValueGroup[cardReadParam.ChipRegGoupsData.Length / step];
            for (int i = 0; i < receiverCard.ConstData.ChipRegisterGroups.Length; i++)
            {
                var regValue = new RegValueGroup();
                // Each colour is a little-endian word: red from bytes 0–1, green from 2–3 and blue
                // from 4–5 of the group. The reads reach offset i*step+5, so a group must be at
                // least 6 bytes. For example, bytes 0x34,0x12 give Red=0x1234.
                regValue.Red = (UInt32)(cardReadParam.ChipRegGoupsData[i * step + 1] << 8 | cardReadParam.ChipRegGoupsData[i * step]);
                regValue.Green = (UInt32)(cardReadParam.ChipRegGoupsData[i * step + 3] << 8 | cardReadParam.ChipRegGoupsData[i * step + 2]);
                regValue.Blue = (UInt32)(cardReadParam.ChipRegGoupsData[i * step + 5] << 8 | cardReadParam.ChipRegGoupsData[i * step + 4]);
                // VRed is read only when the group is exactly 8 bytes. With any other size it
                // keeps its default value.
                if (step==8)
                {
                    regValue.VRed = (UInt32)(cardReadParam.ChipRegGoupsData[i * step + 7] << 8 | cardReadParam.ChipRegGoupsData[i * step + 6]);
                }
                receiverCard.ConstData.ChipRegisterGroups[i] = regValue;
            }
        }

        /// <summary>
        /// 更新扫描板器件自校正参数
        /// </summary>
        /// <param name="cardReadParam">读卡数据对象</param>
        /// <param name="receiverCard">接收卡对象</param>
        public bool UpdateScanBoardChipAutoFreParam(CabinetConvertHelper.RecviverCardReadParam cardReadParam, ReceiverCard receiverCard)
        {
            // Also returns false without touching FreqVersion when there is no module to take the
            // driver chip from.
            if (cardReadParam == null || receiverCard == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos == null ||receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length==0)
            {
                return false;
            }

            //只有CBB方案会有芯片驱动和解码分离手动配置情况
            if (cardReadParam.AutoFreVerion == 1)
            {
                //后面会在ReceiverCard对象中被改掉
                receiverCard.FreqVersion = FreVerionEnum.F_2K2K;
            }
            else if (cardReadParam.AutoFreVerion == 3)
            {
                //后面会在ReceiverCard对象中被改掉
                receiverCard.FreqVersion = FreVerionEnum.F_4K2K;
            }
            else if (cardReadParam.AutoFreVerion == 5)
            {
                receiverCard.FreqVersion = FreVerionEnum.F_2K1K;
            }
            else if (cardReadParam.AutoFreVerion == 6)
            {
                receiverCard.FreqVersion = FreVerionEnum.F_1K1K;
            }
            else
            {
                // AutoFreVerion maps 1 to F_2K2K, 3 to F_4K2K, 5 to F_2K1K and 6 to F_1K1K. Any
                // other value, such as 0, 2 or 4, gives F_Invalid, which later selects the generic
                // coefficient path.
                receiverCard.FreqVersion = FreVerionEnum.F_Invalid;
            }

            // Any exception in the steps below resets IsReadParamFromScan and returns false, so
            // the card may be left partly updated.
            try
            {
                // Chip and ChipList are cleared before the user control is created. ChipList[0] is
                // read later, and this method never assigns it before that point.
                receiverCard.Chip = null;
                receiverCard.ChipList = null;
                
                //判定扫描板宣称是否支持芯片驱动和解码控制分离
                var chip = ChipManager.Instance.GetChipBaseProp((ModuleChipType)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
                // For CBB-capable chips, the decode type read from byte 15 replaces the
                // cabinet-level and first-module decode chip type. This happens before dectype is
                // captured, so the user control below is created for the scan board's decode chip.
                if (chip.SupportCbb)
                {
                    //如果是CBB芯片，则将从扫描板读取的DécodechipType赋给cabinetconstruction
                    receiverCard.ConstData.CabinetConstructionInfo.ModuleDecodeChipType = cardReadParam.DecodeType;
                    receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DecodeChipType = (ModuleDecodeType)cardReadParam.DecodeType;
                }

                //针对拷贝扫描板数据后，常规芯片的自校正以扫描板读取的自校正版本为准
                ModuleChipType driveChipType = (ModuleChipType)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;
                ModuleDecodeType dectype = receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DecodeChipType;

                // CommonConstValue.Instance.IsReadParamFromScan是否从扫描板读取自校正参数，读写自校正参数用到。
                CommonConstValue.Instance.IsReadParamFromScan = true;

                //根据读取的已经计算好的模式,设置模式
                if ((ModuleChipType)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == ModuleChipType.Chip_MBI5754B)
                {
                    // For MBI5754B, bits 8–9 of register group 4's Red value pick the mode: 2
                    // gives OESMode, and anything else gives DoubleMode. For example, Red=0x0200
                    // gives 2, so OESMode. This needs UpdateScanBoardChipRegister to have filled
                    // at least five groups beforehand.
                    receiverCard.ChipModlEnum = (receiverCard.ConstData.ChipRegisterGroups[4].Red >> 8 & 0x03) == 2 ? ChipMode.OESMode: ChipMode.DoubleMode;
                }

                //1.如果设备固件支持对应的自校正版本点击驱动芯片信息，则设置正确频率自校正版本
                //2.如果不支持，则获得当前芯片最后一个正常的频率自校正版本
                if (!ChipFactoryHelper.IsSupportFreVersion((string)driveChipType, receiverCard.FreqVersion.Value, false))
                {
                    // A version the firmware does not support, including F_Invalid, is replaced by
                    // the chip's last frequency version. This can change which parser is chosen
                    // below.
                    receiverCard.FreqVersion = ChipFactoryHelper.GetLastFrequencyVersion(driveChipType);
                }
                bool isDefault = false;
                // If isDefault comes back false, the method returns false without touching any
                // calibration data.
                ChipFactoryHelper.CreateUserControl((string)driveChipType, dectype.ToString(), TransferState.ToObject, out isDefault, false);

                if (isDefault)
                {
                    // A missing or non-numeric ReceiverCardObiectVersion setting throws here and
                    // ends in the catch block, which returns false.
                    receiverCard.Version = int.Parse(ConfigurationManager.AppSettings["ReceiverCardObiectVersion"].ToString()); //接收卡的版本号
                    //如果器件专控是继承IConvertChipReadDataFromScanBoard接口的类
                    if (receiverCard.ChipList[0] is IConvertChipReadDataFromScanBoard)
                    {
                        //从cardreadparam中分析出器件使用到的相关数据
                        ((IConvertChipReadDataFromScanBoard)receiverCard.ChipList[0]).AnalysisChipRelatedData(cardReadParam, ref receiverCard);
                    }

                    #region 从cardreadparam中分析出自校正、偏色等参数
                    // The generic path runs when the version is invalid or the chip does not
                    // implement IConvertChipReadDataFromScanBoard. Otherwise the version decides:
                    // F_4K2K uses V3, F_2K2K uses V2, and the remaining versions (2K1K, 1K1K) use
                    // V2_1.
                    if (receiverCard.FreqVersion == FreVerionEnum.F_Invalid || !(receiverCard.ChipList[0] is IConvertChipReadDataFromScanBoard))
                    {
                        //非光棒方案处理所有芯片通用的从飞线中获取自校正参数和白平衡系数========================
                        if (receiverCard.MutiModeCalibrationInfo == null)
                        {
                            receiverCard.MutiModeCalibrationInfo = new MutiModeCalibrationInfo();
                        }
                        //清除之前所有数据
                        if (receiverCard.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList == null)
                        {
                            receiverCard.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList = new List<OneMutiModePreciseGrayscaleCoef>();
                        }
                        // Clearing the list drops every earlier mode. At most one "Mode1" entry is
                        // added back below.
                        receiverCard.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Clear();
                        //调整系数发送命令
                        List<PreciseGrayscaleCoef> newColorCoef = new List<PreciseGrayscaleCoef>();

                        ImageLink imageLink = default(ImageLink);
                        // The helper sets the image link from the read data. For 14-bit and 12-bit
                        // client links, the compression coefficient is moved into Magnitude slot 8
                        // before conversion.
                        ReadScanBoardParamHelper.HandleImageLinkData(cardReadParam, ref imageLink);
                        if (imageLink == ImageLink.Client14bit || imageLink == ImageLink.Client12bit)
                        {
                            //这里面要将系数压缩系数放在Magnitude的第八个位置上，因为SendPackageHelper的方法都会去Magnitude第八个位置取压缩系数
                            cardReadParam.Magnitude[8] = cardReadParam.CoeffcientOfCompress[0];

                        }
                        // The generic path builds one coefficient from the scan-board gray data
                        // and pairs it only with the first frequency default.
                        PreciseGrayscaleCoef coef = ReadScanBoardParamHelper.ConvertImageEngineData(((IChipCommon)receiverCard.ChipList[0]).FrequencyDefaults.First(),
                          cardReadParam.RPreciseGrayCoefData,
                          cardReadParam.GPreciseGrayCoefData,
                          cardReadParam.BPreciseGrayCoefData,
                          cardReadParam.Magnitude,
                          cardReadParam.ColorGamutData,
                          (int)imageLink);
                        if (coef != null)
                        {
                            // Depths are the low 7 bits of bytes 472 and 473. finalDepth is
                            // min(source+8, link maximum), and GrayExtendBit is the extend value
                            // minus the source depth. For example, source 10, extend 14 and a
                            // 16-bit link give finalDepth min(18,16)=16 and GrayExtendBit 4.
                            int grayExtendBit = cardReadParam.Address200Data[472] & 0x7f;
                            int sourceGrayDepth = cardReadParam.Address200Data[473] & 0x7f;
                            var maxSourceDepth = ImageQualityHelper.GetIntImageLinkBit(imageLink);
                            var finalDepth = Math.Min(sourceGrayDepth + 8, maxSourceDepth);
                            coef.GammaBitMax = new int[] { finalDepth };
                            coef.GrayExtendBit = grayExtendBit - sourceGrayDepth;
                            coef.CollectGrayDepth = sourceGrayDepth;
                            newColorCoef.Add(coef); 
                        }
                        // When conversion returns null, no mode is added and the calibration list
                        // stays empty.
                        if (newColorCoef.Count > 0)
                        {
                            OneMutiModePreciseGrayscaleCoef temp = new OneMutiModePreciseGrayscaleCoef();
                            temp.ModeName = "Mode1";
                            temp.PreciseGrayscaleCoefsList = newColorCoef;
                            receiverCard.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(temp);

                        }
                     //==========================================================   
                    }
                    else if(receiverCard.FreqVersion == FreVerionEnum.F_4K2K)
                    {
                        //光棒方案的4K自校正数据读取=======================================
                        AnalysisChipRelatedDataV3(cardReadParam, ref receiverCard);

                    }
                    else if(receiverCard.FreqVersion == FreVerionEnum.F_2K2K)
                    {
                        //2K自校正的数据读取=========================================
                        AnalysisChipRelatedDataV2(cardReadParam, ref receiverCard);
                    }
                    else
                    {
                        //光棒方案1K的数据读取=================================================
                        AnalysisChipRelatedDataV2_1(cardReadParam, ref receiverCard);
                    }
                    #endregion
                    
                    #region 重新设置驱动芯片频率为默认频率，然后再初始化CodeChipList的频率默认值让他们都和驱动芯片频率值保持一致
                    IChipCommon chipCommon = receiverCard.ChipList[0] as IChipCommon;
                    // The first frequency default is reset to NcpSpace.NCPFreqPerSet only when the
                    // version is still F_Invalid here.
                    if (chipCommon != null && receiverCard.FreqVersion == FreVerionEnum.F_Invalid)
                    {
                        //还原初始频率配置
                        chipCommon.FrequencyDefaults[0].FixedValue = (float)receiverCard.NcpSpace.NCPFreqPerSet;
                    }

                    //重新解析解码芯片的相关数据
                    if (chipCommon.CodeChipList != null && chipCommon.CodeChipList.Count > 0)
                    {
                        // Each decode chip that implements both interfaces parses its own data
                        // from cardReadParam, after the driver chip has already done so.
                        for (int i = 0; i < chipCommon.CodeChipList.Count; i++)
                        {
                            object code = chipCommon.CodeChipList[i];
                            if (code is IDecodeChipCommon)
                            {
                                //如果解码芯片器件也是读扫描板传送工作参数的标准
                                if (code is IConvertChipReadDataFromScanBoard)
                                {
                                    //从cardreadparam中分析出器件使用到的相关数据
                                    ((IConvertChipReadDataFromScanBoard)chipCommon.CodeChipList[i]).AnalysisChipRelatedData(cardReadParam, ref receiverCard);
                                }
                            }
                        }
                    }
                    #endregion

                    #region 读取电信4数据组相关参数
                    // Data-group extension data is parsed only when the chip implements the
                    // extension interface and the global IsBPDataGroupExtend flag is set.
                    if (receiverCard.ChipList[0] is IChipBPExtendCommunication && ConstFunctionList.Instance.IsBPDataGroupExtend)
                    {
                        ((IChipBPExtendCommunication)receiverCard.ChipList[0]).AnalysisDataGroupExtendData(cardReadParam,receiverCard);
                    }
                    #endregion

                    #region 更新图像引擎和公共参数相关的信息
                    // Image-engine and common model parameters are applied after all the
                    // chip-specific parsing above.
                    ReadScanBoardParamHelper.ConvertImageEngineInfoToReceiverCard( cardReadParam, receiverCard);
                    ReadScanBoardParamHelper.ConvertModelCommonParamsToReceiverCard(cardReadParam, receiverCard);
                    #endregion

                    // ChipList[0] is replaced by its JSON text. From here on it is no longer the
                    // chip object, so any work that needs the object must happen above this line.
                    receiverCard.ChipList[0] = JsonHelper.ToJson(receiverCard.ChipList[0],false);

                    // IsReadParamFromScan is reset on every way out of the method: success,
                    // isDefault false, and exception.
                    CommonConstValue.Instance.IsReadParamFromScan = false;
                    return true;
                }
                else
                {
                    CommonConstValue.Instance.IsReadParamFromScan = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception message goes only to debug output. The caller sees nothing but the
                // false result.
                Debug.WriteLine(ex.Message);
                CommonConstValue.Instance.IsReadParamFromScan = false;
                return false;
            }
        }

        #region 芯片自校正参数解析
        /// <summary>
        /// Parses the coefficient data into one coefficient per frequency block. The data must hold
        /// at least one block, the block count is the length divided by
        /// OneFrequencyDataLenghtOfV2_1, and any remainder is ignored. Block number fre is read
        /// starting at fre × 8192.
        /// </summary>
        public  void AnalysisChipRelatedDataV2_1(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam,ref ReceiverCard card)
        {
            if (readScanBoardParam != null && readScanBoardParam.ChipAutoAdjustRefreshData != null && readScanBoardParam.ChipAutoAdjustRefreshData.Length >= ConstValue.Instance.OneFrequencyDataLenghtOfV2_1)
            {
                byte[] headInfo = readScanBoardParam.ChipAutoAdjustRefreshData;
                //存储图像引擎标定数据
                if (card.MutiModeCalibrationInfo == null)
                {
                    card.MutiModeCalibrationInfo = new MutiModeCalibrationInfo();
                }
                //清除之前所有数据
                if (card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList == null)
                {
                    card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList = new List<OneMutiModePreciseGrayscaleCoef>();
                }
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Clear();
                //调整系数发送命令
                List<PreciseGrayscaleCoef> newColorCoef = new List<PreciseGrayscaleCoef>();

                int validCount = 0;
                //为方案五自校正数据4f2000添加循环
                for (int fre = 0; fre < headInfo.Length / ConstValue.Instance.OneFrequencyDataLenghtOfV2_1; fre++)
                {
                    // Block layout: an 8-byte header at 0, and a 1024-byte status area also from
                    // 0, overlapping the header. R, G and B are 2048 bytes each at 2048, 4096 and
                    // 6144. Magnitude is 9 bytes from offset 513 of the status area.
                    byte[] oneFrequencyData = new byte[ConstValue.Instance.OneFrequencyDataLenghtOfV2_1];
                    byte[] oldProduceData = new byte[8];//出厂信息
                    byte[] oldAdjustSuccessedData = new byte[1024];  //自校正成功状态数据
                    byte[] oldRChannelCoefData = new byte[2048];//R自校正系数数据
                    byte[] oldGChannelCoefData = new byte[2048];//G自校正系数数据
                    byte[] oldBChannelCoefData = new byte[2048];//B自校正系数数据
                    byte[] temMagnitudeData = new byte[9];//Magnitude数据

                    Array.Copy(headInfo, fre * 8192, oneFrequencyData, 0, oneFrequencyData.Length);
                    Array.Copy(oneFrequencyData, 0, oldProduceData, 0, oldProduceData.Length);//出厂信息
                    Array.Copy(oneFrequencyData, 0, oldAdjustSuccessedData, 0, 1024);//自校正成功状态数据
                    Array.Copy(oneFrequencyData, 2048, oldRChannelCoefData, 0, oldRChannelCoefData.Length);//R自校正系数数据
                    Array.Copy(oneFrequencyData, 4096, oldGChannelCoefData, 0, oldGChannelCoefData.Length);//G自校正系数数据
                    Array.Copy(oneFrequencyData, 6144, oldBChannelCoefData, 0, oldBChannelCoefData.Length);//B自校正系数数据
                    Array.Copy(oldAdjustSuccessedData, 513, temMagnitudeData, 0, temMagnitudeData.Length);

                    // A block whose header fails the check for the current FreqVersion is skipped.
                    // Converted blocks still use their own position fre to pick FrequencyDefaults,
                    // so each coefficient pairs with the default at the same index.
                    if (!ReadScanBoardParamHelper.VerifyHead(oldProduceData, card.FreqVersion))
                        continue;
                    int imageLink = 0;
                    // The helper may rewrite the three coefficient arrays and sets imageLink for
                    // this block.
                    ReadScanBoardParamHelper.HandleImageDataV2_1(readScanBoardParam, fre, ref oldRChannelCoefData, ref oldGChannelCoefData, ref oldBChannelCoefData,ref imageLink);
                    PreciseGrayscaleCoef coef = ReadScanBoardParamHelper.ConvertImageEngineData(((IChipCommon)card.ChipList[0]).FrequencyDefaults[fre],
                       oldRChannelCoefData,
                       oldGChannelCoefData,
                       oldBChannelCoefData,
                       temMagnitudeData,
                       readScanBoardParam.ColorGamutData,
                       imageLink);
                    if (coef != null)
                    {
                        // The extend bits come from status byte 546 and the source depth from byte
                        // 512, both masked to 7 bits. The final depth is capped at source+8 and at
                        // the link's bit width.
                        int grayExtendBit = oldAdjustSuccessedData[546] & 0x7f;//图像引擎增加的扩展位
                        int sourceGrayDepth = oldAdjustSuccessedData[512] & 0x7f;//图像引擎采集到的源数据深度
                        var maxSourceDepth = ImageQualityHelper.GetIntImageLinkBit((ImageLink)imageLink);
                        var finalDepth= Math.Min(sourceGrayDepth + 8, maxSourceDepth);
                        coef.GammaBitMax = new int[] { finalDepth };
                        coef.GrayExtendBit = grayExtendBit - sourceGrayDepth;
                        coef.CollectGrayDepth = sourceGrayDepth;
                        newColorCoef.Add(coef);
                    }
                    validCount++;
                }
                // "Mode1" holds every valid block's coefficient in block order. It is added only
                // if at least one block converted.
                if (newColorCoef.Count > 0)
                {
                    OneMutiModePreciseGrayscaleCoef temp = new OneMutiModePreciseGrayscaleCoef();
                    temp.ModeName = "Mode1";
                    temp.PreciseGrayscaleCoefsList = newColorCoef;
                    card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(temp);
                }
            }
        }

        /// <summary>
        /// 自校正数据解析 用于2K
        /// </summary>
        /// <param name="readScanBoardParam"></param>
        /// <param name="card"></param>
        public void AnalysisChipRelatedDataV2(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam,ref ReceiverCard card)
        {
            if (readScanBoardParam != null && readScanBoardParam.ChipAutoAdjustRefreshData != null
                && readScanBoardParam.ChipAutoAdjustRefreshData.Length >= ConstValue.Instance.OneFrequencyDataLenghtOfV2_1)
            {
                // Same flow as the V2_1 parser, but with 10240-byte blocks. The block count is the
                // length divided by OneFrequencyDataLenghtOfV2.
                byte[] headInfo = readScanBoardParam.ChipAutoAdjustRefreshData;
                //存储图像引擎标定数据
                if (card.MutiModeCalibrationInfo == null)
                {
                    card.MutiModeCalibrationInfo = new MutiModeCalibrationInfo();
                }
                //清除之前所有数据
                if (card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList == null)
                {
                    card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList = new List<OneMutiModePreciseGrayscaleCoef>();
                }
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Clear();
                //调整系数发送命令
                List<PreciseGrayscaleCoef> newColorCoef = new List<PreciseGrayscaleCoef>();
                
                int validCount = 0;
                //为方案五自校正数据4f2000添加循环
                for (int fre = 0; fre < headInfo.Length / ConstValue.Instance.OneFrequencyDataLenghtOfV2; fre++)
                {
                    // Block layout: a 16-byte header, a 512-byte status area at 16, and R, G, B at
                    // 4096, 6144 and 8192. Magnitude is 9 bytes from status offset 474, which is
                    // block offset 490.
                    byte[] oneFrequencyData = new byte[ConstValue.Instance.OneFrequencyDataLenghtOfV2];
                    byte[] oldProduceData = new byte[16];//出厂信息
                    byte[] oldAdjustSuccessedData = new byte[512];  //自校正成功状态数据
                    byte[] oldRChannelCoefData = new byte[2048];//R自校正系数数据
                    byte[] oldGChannelCoefData = new byte[2048];//G自校正系数数据
                    byte[] oldBChannelCoefData = new byte[2048];//B自校正系数数据
                    byte[] temMagnitudeData = new byte[9];//Magnitude数据

                    Array.Copy(headInfo, fre * 10240, oneFrequencyData, 0, oneFrequencyData.Length);
                    Array.Copy(oneFrequencyData, 0, oldProduceData, 0, oldProduceData.Length);//出厂信息
                    Array.Copy(oneFrequencyData, 16, oldAdjustSuccessedData, 0, oldAdjustSuccessedData.Length);//自校正成功状态数据
                    Array.Copy(oneFrequencyData, 4096, oldRChannelCoefData, 0, oldRChannelCoefData.Length);//R自校正系数数据
                    Array.Copy(oneFrequencyData, 6144, oldGChannelCoefData, 0, oldGChannelCoefData.Length);//G自校正系数数据
                    Array.Copy(oneFrequencyData, 8192, oldBChannelCoefData, 0, oldBChannelCoefData.Length);//B自校正系数数据
                    Array.Copy(oldAdjustSuccessedData, 474, temMagnitudeData, 0, temMagnitudeData.Length);

                    // A failed header skips the block before validCount is incremented. Skipped
                    // blocks therefore do not use up a frequency default, and the next valid block
                    // takes the next default in order.
                    if (!ReadScanBoardParamHelper.VertifyAutoFre2Head(oldProduceData))
                        continue;
                    int imageLink = 0;
                    ReadScanBoardParamHelper.HandleImageDataV2_1(readScanBoardParam, fre, ref oldRChannelCoefData, ref oldGChannelCoefData, ref oldBChannelCoefData, ref imageLink);
                    PreciseGrayscaleCoef coef = ReadScanBoardParamHelper.ConvertImageEngineData(((IChipCommon)card.ChipList[0]).FrequencyDefaults[validCount],
                        oldRChannelCoefData,
                        oldGChannelCoefData,
                        oldBChannelCoefData,
                        temMagnitudeData,
                        readScanBoardParam.ColorGamutData,
                        imageLink);
                    if (coef != null)
                    {
                        var chipBaseProp = ChipManager.Instance.GetChipBaseProp((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
                        // The extend-bit byte is status offset 0 for chips with IsXMChipFrequency
                        // and 37 otherwise. The chip must be known to ChipManager, since the
                        // result is used without a null check.
                        var depthAddress = chipBaseProp.IsXMChipFrequency ? 0 : 37;
                        int  grayExtendBit = oldAdjustSuccessedData[depthAddress] & 0x7f;//图像引擎增加的扩展位
                        // The source depth is status byte 472, masked to 7 bits. For example, 0x8C
                        // gives 12, so finalDepth is min(20, link maximum).
                        int sourceGrayDepth = oldAdjustSuccessedData[472] & 0x7f;//图像引擎采集到的源数据深度
                        var maxSourceDepth = ImageQualityHelper.GetIntImageLinkBit((ImageLink)imageLink);
                        var finalDepth = Math.Min(sourceGrayDepth + 8, maxSourceDepth);
                        coef.GammaBitMax = new int[] { finalDepth };
                        coef.GrayExtendBit = grayExtendBit - sourceGrayDepth;
                        coef.CollectGrayDepth = sourceGrayDepth;
                        newColorCoef.Add(coef);
                    }
                    validCount++;
                }
                if (newColorCoef.Count > 0)
                {
                    OneMutiModePreciseGrayscaleCoef temp = new OneMutiModePreciseGrayscaleCoef();
                    temp.ModeName = "Mode1";
                    temp.PreciseGrayscaleCoefsList = newColorCoef;
                    card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(temp);

                }
            }
            return;
        }

        public  void AnalysisChipRelatedDataV3(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam,ref ReceiverCard card)
        {
            // Parses 4K calibration data in 65536-byte blocks. The image link is worked out once
            // from Magnitude and CoeffcientOfCompress and used for every block.
            if (readScanBoardParam != null && readScanBoardParam.ChipAutoAdjustRefreshData != null && readScanBoardParam.ChipAutoAdjustRefreshData.Length >= ConstValue.Instance.OneFrequencyDataLenghtOfV3)
            {
                byte[] headInfo = readScanBoardParam.ChipAutoAdjustRefreshData;
                //存储图像引擎标定数据
                if (card.MutiModeCalibrationInfo == null)
                {
                    card.MutiModeCalibrationInfo = new MutiModeCalibrationInfo();
                }
                //清除之前所有数据
                if (card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList == null)
                {
                    card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList = new List<OneMutiModePreciseGrayscaleCoef>();
                }
                card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Clear();
                //调整系数发送命令
                List<PreciseGrayscaleCoef> newColorCoef = new List<PreciseGrayscaleCoef>();

                int imageLink = (int)ReadScanBoardParamHelper.GetImageLinkFromCoefData(readScanBoardParam.Magnitude, readScanBoardParam.CoeffcientOfCompress);
                for (int fre = 0; fre < headInfo.Length / ConstValue.Instance.OneFrequencyDataLenghtOfV3; fre++)
                {
                    byte[] oneFrequencyData = new byte[ConstValue.Instance.OneFrequencyDataLenghtOfV3];
                    Array.Copy(headInfo, fre * 65536, oneFrequencyData, 0, oneFrequencyData.Length);

                    // The helper splits a block into seven parts. Only the header (Item1), the R,
                    // G and B coefficients (Items 4–6) and the magnitude (Item7) are used here.
                    Tuple<byte[], byte[], byte[], byte[], byte[], byte[], byte[]> temp = ReadScanBoardParamHelper.ParseFre3OneFrequencyData(oneFrequencyData);
                    if (temp == null)
                    {
                        break;
                    }
                    byte[] head = temp.Item1;
                    AddFrequencyModel nowFre;
                    if (!ReadScanBoardParamHelper.VertifyAutoFre3Head(head, out nowFre))
                    { //不符合协议的X写法，就break
                        break;
                    }
                    //在下面判断是否存在图像扩展模式
                    PreciseGrayscaleCoef preciseGrayscaleCoef = null;
                    //只有3个有图像扩展模式，必须处理；
                    byte[] rChannelCoefData = temp.Item4;
                    byte[] gChannelCoefData = temp.Item5;
                    byte[] bChannelCoefData = temp.Item6;
                    byte[] temMagnitudeData = temp.Item7;
                    // Only the 14-bit and 12-bit client links need extra gray data merged into the
                    // coefficient arrays before conversion.
                    if (imageLink == (int)ImageLink.Client14bit || imageLink == (int)ImageLink.Client12bit)
                    {
                        HandleImageDataV3(imageLink, oneFrequencyData, ref rChannelCoefData, ref gChannelCoefData, ref bChannelCoefData);
                    }
                    preciseGrayscaleCoef = ReadScanBoardParamHelper.ConvertImageEngineData(((IChipCommon)card.ChipList[0]).FrequencyDefaults[fre],
                            rChannelCoefData,
                            gChannelCoefData,
                            bChannelCoefData,
                            temMagnitudeData,
                            readScanBoardParam.ColorGamutData,
                            imageLink);

                    if (preciseGrayscaleCoef != null)
                    {
                        var chipBaseProp = ChipManager.Instance.GetChipBaseProp((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
                        // The source-depth byte sits at offset×8+32, with the offset depending on
                        // the driver chip. For example, offset 2 reads byte 48. The extend bits
                        // always come from byte 8209.
                        var offset = ChipCommon.Helper.SendPackageHelper.GetV3GrayDepthOffset(card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);

                        int grayExtendBit = oneFrequencyData[8209] & 0x7f;//图像引擎增加的扩展位
                        int sourceGrayDepth = oneFrequencyData[(int)offset * 8 + 32] & 0x7f;//图像引擎采集到的源数据深度

                        var maxSourceDepth = ImageQualityHelper.GetIntImageLinkBit((ImageLink)imageLink);
                        var finalDepth = Math.Min(sourceGrayDepth + 8, maxSourceDepth);
                        preciseGrayscaleCoef.GrayExtendBit = grayExtendBit - sourceGrayDepth;
                        preciseGrayscaleCoef.GammaBitMax = new int[] { finalDepth };
                        preciseGrayscaleCoef.CollectGrayDepth = sourceGrayDepth;
                        newColorCoef.Add(preciseGrayscaleCoef);
                    }
                }
                if (newColorCoef.Count > 0)
                {
                    OneMutiModePreciseGrayscaleCoef temp = new OneMutiModePreciseGrayscaleCoef();
                    temp.ModeName = "Mode1";
                    temp.PreciseGrayscaleCoefsList = newColorCoef;
                    card.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Add(temp);

                }
            }
            return;
        }

        /// <summary>
        /// For 14-bit and 12-bit links, takes three consecutive 512-byte slices (R at 12288, G at
        /// 12800, B at 13312) and merges them into the referenced coefficient arrays. For any other
        /// link it does nothing.
        /// </summary>
        private void  HandleImageDataV3(int imageLink, byte[] oneFrequencyData,ref byte[] rGrayCoefData,ref byte[] gGrayCoefData,ref byte[] bGrayCoefData)
        {
            if (imageLink == (int)Common.ImageQuality.Enum.ImageLink.Client14bit || imageLink == (int)Common.ImageQuality.Enum.ImageLink.Client12bit)
            {
                byte[] rChannelData = new byte[512];
                byte[] gChannelData = new byte[512];
                byte[] bChannelData = new byte[512];
                Array.Copy(oneFrequencyData, 12288, rChannelData, 0, rChannelData.Length);
                Array.Copy(oneFrequencyData, 12288 + 512, gChannelData, 0, gChannelData.Length);
                Array.Copy(oneFrequencyData, 12288 + 1024, bChannelData, 0, bChannelData.Length);
                ReadScanBoardParamHelper.MergeGrayData((ImageLink)imageLink, rChannelData, gChannelData, bChannelData,
                    ref rGrayCoefData, ref gGrayCoefData, ref bGrayCoefData);
            }
        }
        #endregion

        /// <summary>
        /// 更新程序版本信息到接收卡
        /// </summary>
        /// <param name="cardReadParam">读卡数据对象</param>
        /// <param name="receiverCard">接收卡对象</param>
        public void UpdateProgramVersionInfoToReceiverCard(CabinetConvertHelper.RecviverCardReadParam cardReadParam, ReceiverCard receiverCard)
        {
            // ProgramVerData must hold at least 10 bytes, because bytes 0–1 and 6–9 are read
            // below.
            if (cardReadParam == null || cardReadParam.ProgramVerData == null || cardReadParam.ProgramVerData.Length == 0 || receiverCard == null)
            {
                return;
            }
            byte[] data = cardReadParam.ProgramVerData;
            // The module ID is bytes 0–1 as a little-endian word in four upper-case hex digits.
            // For example, data[0]=0x34 and data[1]=0x12 give "1234". The string comparison below
            // is case-sensitive.
            string receiverID = ((data[1] << 8) | data[0]).ToString("X4");
            byte[] versionByteData = new byte[] {data[6], data[7], data[8],data[9] };
            // Bytes 6–9 become a dotted hex version. For example, {0x01,0x0A,0x12,0x00} gives
            // "1.A.12.0".
            string version = BytesToString(versionByteData);

            var fileInfos = Operation.GetInstance().fileOp.ScanFiles;
            // Program is cleared first, so it stays null when no file matches.
            receiverCard.Program = null;
            for (int i = 0; i < fileInfos.Count; i++)
            {
                // The leading and trailing 'V' or 'v' is stripped from the shared file list entry
                // itself, not from a copy. The comparison then works on the bare version text.
                fileInfos[i].Version=fileInfos[i].Version.Trim(new char[] { 'V', 'v' });
                // The first entry matching both version and module ID wins, and its ini info is
                // cloned so the card gets its own copy.
                if (fileInfos[i].Version.Equals(version) && receiverID.Equals(fileInfos[i].IniInfo.basicInfo.moduleID))
                {
                    receiverCard.Program = new Program();
                    receiverCard.Program.FileModel = fileInfos[i].FileModel;
                    receiverCard.Program.FileTypeStr = fileInfos[i].FileTypeStr;
                    receiverCard.Program.IniInfo = ((ScanCardIni)fileInfos[i].IniInfo.CloneObject());
                    receiverCard.Program.Number = fileInfos[i].Number;
                    receiverCard.Program.ProgramFilePath = fileInfos[i].FilePath;
                    receiverCard.Program.ProgramIniFilePath = fileInfos[i].FileIniPath;
                    receiverCard.Program.ProgramName = fileInfos[i].FileName;
                    receiverCard.Program.PrograTime = fileInfos[i].ModifyTime;
                    receiverCard.Program.Version = fileInfos[i].Version;
                    receiverCard.Program.ProgramNameWithExtension = Path.GetFileName(fileInfos[i].FilePath);
                    break;
                }
            }
        }

        #endregion

        #region 私有辅助方法
        /// <summary>
        /// Formats exactly the first four bytes as hex without leading zeros and joins them with
        /// dots. Bytes beyond the fourth are ignored, and fewer than four bytes give an empty
        /// string.
        /// </summary>
        private string BytesToString(byte[] bytesData)
        {
            if (bytesData == null || bytesData.Length < 4)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                if (bytesData[i] > 0x0f)
                {
                    sb.Append(bytesData[i].ToString("X2") + ".");
                }
                else
                {
                    sb.Append(bytesData[i].ToString("X1") + ".");
                }
            }
            // Removes the trailing dot left by the loop.
            return sb.ToString().TrimEnd('.');
        }

        /// <summary>
        /// 将扫描板读取的MBI5850的寄存器数据转换成接收卡的器件寄存器结构对象
        /// </summary>
        /// <param name="cardReadParam">读卡数据对象</param>
        /// <param name="receiverCard">接收卡对象</param>
        private static void ConvertChipMBI5850RegisterData(CabinetConvertHelper.RecviverCardReadParam cardReadParam, ReceiverCard receiverCard)
        {
            // The array of 8 groups is created before the length check, so a source under 48 bytes
            // leaves 8 null entries and no ICVLED values.
            if (cardReadParam == null || cardReadParam.ChipRegGoupsData == null)
            {
                return;
            }
            receiverCard.ConstData.ChipRegisterGroups = new RegValueGroup[8];
            byte[] source = cardReadParam.ChipRegGoupsData;
            if (source.Length < 48)
            {
                return;
            }
            // Groups 0 and 1 are interleaved, with 6 bytes each holding R, G and B words in bytes
            // 0–11.
            for (int i = 0; i < 2; i++)
            {
                var regValue = new RegValueGroup();
                regValue.Red = (UInt32)(source[i * 6 + 1] << 8 | source[i * 6]);
                regValue.Green = (UInt32)(source[i * 6 + 3] << 8 | source[i * 6 + 2]);
                regValue.Blue = (UInt32)(source[i * 6 + 5] << 8 | source[i * 6 + 4]);
                receiverCard.ConstData.ChipRegisterGroups[i] = regValue;
            }
            // Groups 2 to 7 are planar: R words from bytes 12–23, G from 24–35 and B from 36–47.
            // For example, group 3 (i=1) takes R from 14–15, G from 26–27 and B from 38–39.
            for (int i = 0; i < 6; i++)
            {
                var regValue = new RegValueGroup();
                regValue.Red = (UInt32)(source[12 + i * 2 + 1] << 8 | source[12 + i * 2]);
                regValue.Green = (UInt32)(source[24 + i * 2 + 1] << 8 | source[24 + i * 2]);
                regValue.Blue = (UInt32)(source[36 + i * 2 + 1] << 8 | source[36 + i * 2]);
                receiverCard.ConstData.ChipRegisterGroups[i + 2] = regValue;
            }
            //ICVLED的16个子场的值
            receiverCard.ConstData.ICVLED = new UInt32[16];
            for (int i = 0; i < 16; i++)
            {
                // Each 4-byte ICVLED value is read only if it lies fully inside source. Missing
                // entries stay 0.
                if(48 + i * 4 + 3 < source.Length)
                {
                    // Byte order within each value is [2],[3],[0],[1] from most to least
                    // significant. For example, bytes 0x11,0x22,0x33,0x44 give 0x33441122.
                    receiverCard.ConstData.ICVLED[i] = (UInt32)(source[48 + i * 4 + 2] << 24 | source[48 + i * 4 + 3]<<16 | source[48 + i * 4]<<8|source[48 + i * 4 + 1]);
                }
                
            }
        }
        #endregion
    }

}
