/*
 * Describes an XML configuration document for System.Xml.Serialization: MGAlgorithmConfig is the
 * root element and holds three child sections, FixedItems, UnfixedItems and IPParams. Each section
 * is a class of int, ushort and float settings exposed as read-write properties over private
 * backing fields. UnfixedItems further nests a list of GrayPoseItem rows, a plain int list and a
 * CurrentRange pair. The classes do no validation or computation. XmlSerializer maps each public
 * property to a child element of the same name and leaves value-type members at 0 and reference
 * members at null when their element is absent. It throws when element text does not parse as the
 * member's type.
 */
using System.Xml.Serialization;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// XmlRoot with an empty namespace makes the document root a MGAlgorithmConfig element in no
    /// namespace; a root element carrying a default namespace declaration will not match it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class MGAlgorithmConfig {
        
        /// <summary>
        /// Backing fields for the three sections; each stays null after deserialization when its
        /// element is missing, so callers must check before reading nested values.
        /// </summary>
        private FixedItems fixedItemsField;
        
        private UnfixedItems unfixedItemsField;
        
        private IPParams iPParamsField;
        
        /// <summary>
        /// Maps to the FixedItems child element; the setter stores the reference as given, so
        /// assigning one FixedItems to two configs makes them share it.
        /// </summary>
        public FixedItems FixedItems {
            get {
                return this.fixedItemsField;
            }
            set {
                this.fixedItemsField = value;
            }
        }
        
        /// <summary>
        /// Maps to the UnfixedItems element, which itself carries the GrayPoseItems list, the
        /// GrayPose int list and a CurrentRange element.
        /// </summary>
        public UnfixedItems UnfixedItems {
            get {
                return this.unfixedItemsField;
            }
            set {
                this.unfixedItemsField = value;
            }
        }
        
        /// <summary>
        /// Maps to the IPParams element; together with the other two sections it is read and
        /// written in a single XmlSerializer pass over the root.
        /// </summary>
        public IPParams IPParams {
            get {
                return this.iPParamsField;
            }
            set {
                this.iPParamsField = value;
            }
        }
    }

    /// <summary>
    /// Flat group of int, ushort and float settings with no nested elements, so every value appears
    /// as a direct child element of FixedItems.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class FixedItems {
        
        private int lCC_PWM_Com_Gain_LUT_LayerNumField;
        
        /// <summary>
        /// Unsigned 16-bit, so the XML text must be a whole number from 0 to 65535; a negative or
        /// larger number makes deserialization throw rather than wrap.
        /// </summary>
        private ushort data_output_lengthField;
        
        private int currentLimitLengthField;
        
        private int baseScaleBitField;
        
        private int compenCoefBitField;
        
        private int minLayerSetField;
        
        /// <summary>
        /// PowerPara and KPara are floats; XmlSerializer parses them culture-invariantly, so the
        /// XML must use '.' as the decimal separator, for example 1.5, whatever the machine's
        /// locale.
        /// </summary>
        private float powerParaField;
        
        private float kParaField;
        
        /// <summary>
        /// ColorCorrentEn, ColorCorr_Mode, FullRangeMagicGrayEn and WhiteCTCEN are plain ints;
        /// nothing in this class restricts them to particular values.
        /// </summary>
        private int colorCorrentEnField;
        
        private int colorCorr_ModeField;
        
        private int fullRangeMagicGrayEnField;
        
        private int whiteCTCENField;
        
        /// <summary>
        /// The element name is the property name verbatim, LCC_PWM_Com_Gain_LUT_LayerNum, and
        /// XmlSerializer matches it case-sensitively.
        /// </summary>
        public int LCC_PWM_Com_Gain_LUT_LayerNum {
            get {
                return this.lCC_PWM_Com_Gain_LUT_LayerNumField;
            }
            set {
                this.lCC_PWM_Com_Gain_LUT_LayerNumField = value;
            }
        }
        
        public ushort Data_output_length {
            get {
                return this.data_output_lengthField;
            }
            set {
                this.data_output_lengthField = value;
            }
        }
        
        public int CurrentLimitLength {
            get {
                return this.currentLimitLengthField;
            }
            set {
                this.currentLimitLengthField = value;
            }
        }
        
        /// <summary>
        /// Lower-case first letter, unlike its neighbours; the element must be spelled baseScaleBit
        /// exactly, because an element spelled BaseScaleBit is skipped as unknown and the value
        /// stays 0.
        /// </summary>
        public int baseScaleBit {
            get {
                return this.baseScaleBitField;
            }
            set {
                this.baseScaleBitField = value;
            }
        }
        
        public int CompenCoefBit {
            get {
                return this.compenCoefBitField;
            }
            set {
                this.compenCoefBitField = value;
            }
        }
        
        public int MinLayerSet {
            get {
                return this.minLayerSetField;
            }
            set {
                this.minLayerSetField = value;
            }
        }
        
        public float PowerPara {
            get {
                return this.powerParaField;
            }
            set {
                this.powerParaField = value;
            }
        }
        
        public float KPara {
            get {
                return this.kParaField;
            }
            set {
                this.kParaField = value;
            }
        }
        
        public int ColorCorrentEn {
            get {
                return this.colorCorrentEnField;
            }
            set {
                this.colorCorrentEnField = value;
            }
        }
        
        public int ColorCorr_Mode {
            get {
                return this.colorCorr_ModeField;
            }
            set {
                this.colorCorr_ModeField = value;
            }
        }
        
        public int FullRangeMagicGrayEn {
            get {
                return this.fullRangeMagicGrayEnField;
            }
            set {
                this.fullRangeMagicGrayEnField = value;
            }
        }
        
        public int WhiteCTCEN {
            get {
                return this.whiteCTCENField;
            }
            set {
                this.whiteCTCENField = value;
            }
        }
    }

    /// <summary>
    /// The largest section: scalar tuning values, two lists and a nested CurrentRange, each
    /// settable independently with no cross-checks between members.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class UnfixedItems {
        
        private int lumRatioField;
        
        private float limitMinRatioField;
        
        /// <summary>
        /// LowGrayLength is the only ushort in this section; the other counts and limits are int,
        /// so only this one rejects values above 65535 or below 0.
        /// </summary>
        private ushort lowGrayLengthField;
        
        private int maxTimesField;
        
        private int maxIterateTimesField;
        
        /// <summary>
        /// DeltaE_Eror_Max, IterateSpeed, LimitMinRatio and the four *_Gradient values are the
        /// float members of this section and follow the same invariant-culture parsing as
        /// FixedItems.PowerPara.
        /// </summary>
        private float deltaE_Eror_MaxField;
        
        private float iterateSpeedField;
        
        private int maxIterateStepField;
        
        private int breakCycleMethodField;
        
        private int maxCycleTimesField;
        
        private int minPWMField;
        
        private int is18bitModeField;
        
        private int indexNumField;
        
        /// <summary>
        /// Both lists stay null when their wrapper element is absent from the XML, so check before
        /// iterating.
        /// </summary>
        private int[] grayPoseField;
        
        private GrayPoseItem[] grayPoseItemsField;
        
        private CurrentRange currentRangeField;
        
        /// <summary>
        /// The gradient backing fields lack the Field suffix used elsewhere, which has no effect on
        /// XML because only the public properties are mapped.
        /// </summary>
        private float pWM_Gradient;
        
        private float pAM0_Gradient;
        
        private float pAM1_Gradient;
        
        private float pAM2_Gradient;

        /// <summary>
        /// Backing fields for the expression-bodied properties at the end of the class; those
        /// properties serialize exactly like the block-bodied ones, by property name.
        /// </summary>
        private int current_Control_PWMRange_BitField;
        private int gainConfigUseField;
        private int minCurrentManualField;
        private int cTCnumsField;
        private int cTCstepWeiField;
        private int whihteCTCModeField;

        public int LumRatio {
            get {
                return this.lumRatioField;
            }
            set {
                this.lumRatioField = value;
            }
        }
        
        public float LimitMinRatio {
            get {
                return this.limitMinRatioField;
            }
            set {
                this.limitMinRatioField = value;
            }
        }
        
        public ushort LowGrayLength {
            get {
                return this.lowGrayLengthField;
            }
            set {
                this.lowGrayLengthField = value;
            }
        }
        
        public int MaxTimes {
            get {
                return this.maxTimesField;
            }
            set {
                this.maxTimesField = value;
            }
        }
        
        public int MaxIterateTimes {
            get {
                return this.maxIterateTimesField;
            }
            set {
                this.maxIterateTimesField = value;
            }
        }
        
        public float DeltaE_Eror_Max {
            get {
                return this.deltaE_Eror_MaxField;
            }
            set {
                this.deltaE_Eror_MaxField = value;
            }
        }
        
        public float IterateSpeed {
            get {
                return this.iterateSpeedField;
            }
            set {
                this.iterateSpeedField = value;
            }
        }
        
        public int MaxIterateStep {
            get {
                return this.maxIterateStepField;
            }
            set {
                this.maxIterateStepField = value;
            }
        }
        
        public int BreakCycleMethod {
            get {
                return this.breakCycleMethodField;
            }
            set {
                this.breakCycleMethodField = value;
            }
        }
        
        public int MaxCycleTimes {
            get {
                return this.maxCycleTimesField;
            }
            set {
                this.maxCycleTimesField = value;
            }
        }
        
        public int MinPWM {
            get {
                return this.minPWMField;
            }
            set {
                this.minPWMField = value;
            }
        }
        
        /// <summary>
        /// Lower-case element name is18bitMode, matched case-sensitively; it is an int, so the XML
        /// must hold a number such as 0 or 1, and the text true or false fails to parse.
        /// </summary>
        public int is18bitMode {
            get {
                return this.is18bitModeField;
            }
            set {
                this.is18bitModeField = value;
            }
        }
        
        public int IndexNum {
            get {
                return this.indexNumField;
            }
            set {
                this.indexNumField = value;
            }
        }
        
        /// <summary>
        /// Serialized as a GrayPoseItems wrapper with one GrayPoseItem child per row, each holding
        /// Gray, PWM, PAM_R, PAM_G and PAM_B elements; IsNullable=false means items are not written
        /// with xsi:nil.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("GrayPoseItem", IsNullable=false)]
        public GrayPoseItem[] GrayPoseItems {
            get {
                return this.grayPoseItemsField;
            }
            set {
                this.grayPoseItemsField = value;
            }
        }

        /// <summary>
        /// Serialized as a GrayPose wrapper with int children; for example
        /// &lt;GrayPose&gt;&lt;int&gt;0&lt;/int&gt;&lt;int&gt;64&lt;/int&gt;&lt;/GrayPose&gt;
        /// deserializes to new int[] { 0, 64 }, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("int", IsNullable=false)]
        public int[] GrayPose {
            get {
                return this.grayPoseField;
            }
            set {
                this.grayPoseField = value;
            }
        }
        
        /// <summary>
        /// PWM_Gradient and PAM0_Gradient to PAM2_Gradient are four independent float elements,
        /// each a direct child of UnfixedItems.
        /// </summary>
        public float PWM_Gradient {
            get {
                return this.pWM_Gradient;
            }
            set {
                this.pWM_Gradient = value;
            }
        }
        
        public float PAM0_Gradient {
            get {
                return this.pAM0_Gradient;
            }
            set {
                this.pAM0_Gradient = value;
            }
        }
        
        public float PAM1_Gradient {
            get {
                return this.pAM1_Gradient;
            }
            set {
                this.pAM1_Gradient = value;
            }
        }
        
        public float PAM2_Gradient {
            get {
                return this.pAM2_Gradient;
            }
            set {
                this.pAM2_Gradient = value;
            }
        }
        
        /// <summary>
        /// Nested CurrentRange element with Min and Max children; null when that element is absent.
        /// </summary>
        public CurrentRange CurrentRange {
            get {
                return this.currentRangeField;
            }
            set {
                this.currentRangeField = value;
            }
        }

        /// <summary>
        /// These expression-bodied properties behave like the block-bodied ones above: plain
        /// storage, an element named after the property, and no range checks.
        /// </summary>
        public int Current_Control_PWMRange_Bit { get => current_Control_PWMRange_BitField; set => current_Control_PWMRange_BitField = value; }
        public int GainConfigUse { get => gainConfigUseField; set => gainConfigUseField = value; }
        public int MinCurrentManual { get => minCurrentManualField; set => minCurrentManualField = value; }
        public int CTCnums { get => cTCnumsField; set => cTCnumsField = value; }
        public int CTCstepWei { get => cTCstepWeiField; set => cTCstepWeiField = value; }
        /// <summary>
        /// The element name is WhihteCTCMode exactly as spelled here, distinct from
        /// FixedItems.WhiteCTCEN; an element spelled any other way leaves the value at 0.
        /// </summary>
        public int WhihteCTCMode { get => whihteCTCModeField; set => whihteCTCModeField = value; }
    }

    /// <summary>
    /// One row of the GrayPoseItems list: five int values with no checks on their range or on the
    /// ordering between rows.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class GrayPoseItem {
        
        /// <summary>
        /// All five members are ints, so each row's elements must hold whole numbers; a decimal
        /// such as 12.5 fails deserialization.
        /// </summary>
        private int grayField;
        
        private int pWMField;
        
        private int pAM_RField;
        
        private int pAM_GField;
        
        private int pAM_BField;
        
        public int Gray {
            get {
                return this.grayField;
            }
            set {
                this.grayField = value;
            }
        }
        
        public int PWM {
            get {
                return this.pWMField;
            }
            set {
                this.pWMField = value;
            }
        }
        
        public int PAM_R {
            get {
                return this.pAM_RField;
            }
            set {
                this.pAM_RField = value;
            }
        }
        
        public int PAM_G {
            get {
                return this.pAM_GField;
            }
            set {
                this.pAM_GField = value;
            }
        }
        
        public int PAM_B {
            get {
                return this.pAM_BField;
            }
            set {
                this.pAM_BField = value;
            }
        }
    }

    /// <summary>
    /// Holds two ints; the class does not require Min to be at most Max, so values read from XML
    /// are kept in whatever order they arrive.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class CurrentRange {
        
        private int minField;
        
        private int maxField;
        
        public int Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }
        
        public int Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
    }

    /// <summary>
    /// Flat group of int and ushort settings. The ushort members (InCfgLCCSegMaxVal, the three
    /// InCfgCurrentManuGain values and the three InCfgDefaultCurrent values) reject XML numbers
    /// outside 0 to 65535, while the int members take any 32-bit value.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class IPParams {
        
        /// <summary>
        /// Every field starts at 0 on a new instance, so an IPParams read from XML with some
        /// elements missing reports 0 for those settings rather than failing.
        /// </summary>
        private int inCfgMGModeEnField;
        
        private int inCfgMGWorkModeField;
        
        private int inCfglaxShiftBaseField;
        
        private int inCfgSeglaxEnField;
        
        private ushort inCfgLCCSegMaxValField;
        
        private int inCfgAPLBlendRatioField;
        
        private int inCfgMaxBlendRatioField;
        
        private int inCfgAPLShiftBitField;
        
        private int inCfgCurrentRGBModeEnField;
        
        private int inCfgCompEnField;
        
        private int inCfgCompBaseField;
        
        private int inCfgCurrentCostThRField;
        
        /// <summary>
        /// The R, G and B variants are separate members with no shared array, so each channel's
        /// element must appear on its own in the XML.
        /// </summary>
        private int inCfgCurrentCostThGField;
        
        private int inCfgCurrentCostThBField;
        
        private int inCfgLCCCostantValMagField;
        
        private int inCfgLCCBitShiftStep1Field;
        
        private int inCfgForcePWMEnField;
        
        private int inCfgForcePWMRField;
        
        private int inCfgForcePWMGField;
        
        private int inCfgForcePWMBField;
        
        private ushort inCfgCurrentManuGainRField;
     
        private ushort inCfgCurrentManuGainGField;
        
        private ushort inCfgCurrentManuGainBField;

        private ushort inCfgDefaultCurrentRField;

        private ushort inCfgDefaultCurrentGField;
        
        private ushort inCfgDefaultCurrentBField;
        
        public int InCfgMGModeEn {
            get {
                return this.inCfgMGModeEnField;
            }
            set {
                this.inCfgMGModeEnField = value;
            }
        }
        
        public int InCfgMGWorkMode {
            get {
                return this.inCfgMGWorkModeField;
            }
            set {
                this.inCfgMGWorkModeField = value;
            }
        }
        
        /// <summary>
        /// The element name is InCfglaxShiftBase with a lower-case l, matched case-sensitively, and
        /// the same holds for InCfgSeglaxEn.
        /// </summary>
        public int InCfglaxShiftBase {
            get {
                return this.inCfglaxShiftBaseField;
            }
            set {
                this.inCfglaxShiftBaseField = value;
            }
        }
        
        public int InCfgSeglaxEn {
            get {
                return this.inCfgSeglaxEnField;
            }
            set {
                this.inCfgSeglaxEnField = value;
            }
        }
        
        public ushort InCfgLCCSegMaxVal {
            get {
                return this.inCfgLCCSegMaxValField;
            }
            set {
                this.inCfgLCCSegMaxValField = value;
            }
        }
        
        public int InCfgAPLBlendRatio {
            get {
                return this.inCfgAPLBlendRatioField;
            }
            set {
                this.inCfgAPLBlendRatioField = value;
            }
        }
        
        public int InCfgMaxBlendRatio {
            get {
                return this.inCfgMaxBlendRatioField;
            }
            set {
                this.inCfgMaxBlendRatioField = value;
            }
        }
        
        public int InCfgAPLShiftBit {
            get {
                return this.inCfgAPLShiftBitField;
            }
            set {
                this.inCfgAPLShiftBitField = value;
            }
        }
        
        public int InCfgCurrentRGBModeEn {
            get {
                return this.inCfgCurrentRGBModeEnField;
            }
            set {
                this.inCfgCurrentRGBModeEnField = value;
            }
        }
        
        public int InCfgCompEn {
            get {
                return this.inCfgCompEnField;
            }
            set {
                this.inCfgCompEnField = value;
            }
        }
        
        public int InCfgCompBase {
            get {
                return this.inCfgCompBaseField;
            }
            set {
                this.inCfgCompBaseField = value;
            }
        }
        
        public int InCfgCurrentCostThR {
            get {
                return this.inCfgCurrentCostThRField;
            }
            set {
                this.inCfgCurrentCostThRField = value;
            }
        }
        
        public int InCfgCurrentCostThG {
            get {
                return this.inCfgCurrentCostThGField;
            }
            set {
                this.inCfgCurrentCostThGField = value;
            }
        }
        
        public int InCfgCurrentCostThB {
            get {
                return this.inCfgCurrentCostThBField;
            }
            set {
                this.inCfgCurrentCostThBField = value;
            }
        }
        
        public int InCfgLCCCostantValMag {
            get {
                return this.inCfgLCCCostantValMagField;
            }
            set {
                this.inCfgLCCCostantValMagField = value;
            }
        }
        
        public int InCfgLCCBitShiftStep1 {
            get {
                return this.inCfgLCCBitShiftStep1Field;
            }
            set {
                this.inCfgLCCBitShiftStep1Field = value;
            }
        }
        
        public int InCfgForcePWMEn {
            get {
                return this.inCfgForcePWMEnField;
            }
            set {
                this.inCfgForcePWMEnField = value;
            }
        }
        
        public int InCfgForcePWMR {
            get {
                return this.inCfgForcePWMRField;
            }
            set {
                this.inCfgForcePWMRField = value;
            }
        }
        
        public int InCfgForcePWMG {
            get {
                return this.inCfgForcePWMGField;
            }
            set {
                this.inCfgForcePWMGField = value;
            }
        }
        
        public int InCfgForcePWMB {
            get {
                return this.inCfgForcePWMBField;
            }
            set {
                this.inCfgForcePWMBField = value;
            }
        }
        
        /// <summary>
        /// Per-channel ushort gains; each channel's value is limited to 0 to 65535 by the type
        /// alone.
        /// </summary>
        public ushort InCfgCurrentManuGainR {
            get {
                return this.inCfgCurrentManuGainRField;
            }
            set {
                this.inCfgCurrentManuGainRField = value;
            }
        }
        
        public ushort InCfgCurrentManuGainG {
            get {
                return this.inCfgCurrentManuGainGField;
            }
            set {
                this.inCfgCurrentManuGainGField = value;
            }
        }
        
        public ushort InCfgCurrentManuGainB {
            get {
                return this.inCfgCurrentManuGainBField;
            }
            set {
                this.inCfgCurrentManuGainBField = value;
            }
        }

        /// <summary>
        /// The InCfgDefaultCurrent R, G and B members are ushort as well, with the same 0 to 65535
        /// limit and the same 0 when their element is absent.
        /// </summary>
        public ushort InCfgDefaultCurrentR {
            get {
                return this.inCfgDefaultCurrentRField;
            }
            set {
                this.inCfgDefaultCurrentRField = value;
            }
        }

        public ushort InCfgDefaultCurrentG {
            get {
                return this.inCfgDefaultCurrentGField;
            }
            set {
                this.inCfgDefaultCurrentGField = value;
            }
        }
        
        public ushort InCfgDefaultCurrentB {
            get {
                return this.inCfgDefaultCurrentBField;
            }
            set {
                this.inCfgDefaultCurrentBField = value;
            }
        }
    }
}
