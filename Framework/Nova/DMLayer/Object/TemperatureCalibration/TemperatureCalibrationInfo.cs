/*
 * Holds two kinds of temperature calibration for a receiver card. TemperatureCalibrationInfoNew
 * keeps the block read from the card as raw bytes in Data, and turns the division table into ints
 * inside its CorrectionParm. No method here fills its many In* fields or CorrectionParm's.
 * TempCalibrationInfo decodes only one switch byte from a larger block and ignores the rest.
 */
using System.Linq;

namespace Nova.DMLayer.Object.TemperatureCalibration
{
    public class TemperatureCalibrationInfoNew
    {
        public byte[] Data { get; set; }

        public bool CalcSuccess { get; set; }

        public bool IsSwitch { get; set; }

        public bool IsPullRod { get; set; }

        public bool AutoMode { get; set; }

        public int BlendMode { get; set; }

        public byte ThermaCalBlendPara { get; set; }

        /// <summary>
        /// Created with the object so BytesToInDivisionLutRdData can write into it; setting it to
        /// null makes that method throw.
        /// </summary>
        public CorrectionParm correctionParm { get; set; } = new CorrectionParm();

        /// <summary>
        /// These are public fields, not properties. Many share a name with a CorrectionParm field,
        /// but nothing here copies values between the two sets.
        /// </summary>
        public int InAplVarMin;

        public int InCfgFixedTbase;

        public int InDeltaTempPara;

        public int InHeatBalanceParaB;

        public int InHeatBalanceParaG;

        public int InHeatBalanceParaR;

        public int InHeatBalanceTempBase;

        public int InLumColorCompCoefDataB;

        public int InLumColorCompCoefDataG;

        public int InLumColorCompCoefDataR;

        public int InLumLossRatioByTempB;

        public int InLumLossRatioByTempG;

        public int InLumLossRatioByTempR;

        public int InLumLossRatio_B;

        public int InLumLossRatio_G;

        public int InLumLossRatio_R;

        public int InMaxDiff;

        public int InScaleRatio;

        public int InStaHeightBit;

        public int InStaWidthBit;

        public int InTempChangeRate0;

        public int InTempChangeRate1;

        public int InTempChangeRate2;

        public int InTempChangeRate3;

        public int InTempChangeRateBitbase;

        public int InTempChangeRatePoit;

        public int InTempIncManualSet;

        /// <summary>
        /// Keeps the division table read from the card.
        /// </summary>
        public void BytesToInDivisionLutRdData(byte[] data)
        {
            // Each byte is widened to an int in 0..255, so {0x10, 0xFF} becomes {16, 255}. A null
            // data throws from Select, and the old table is replaced, not merged.
            correctionParm.InDivisionLutRdData = data.Select(b => (int)b).ToArray();
        }

        /// <summary>
        /// Keeps the calibration block read from the card as it is sent (Data).
        /// </summary>
        public void BytesToTemperatureCalibrationInfoNew(byte[] data)
        {
            // Stores the caller's array itself, unchecked: null or any length is accepted, and
            // later writes to that array show up in Data.
            Data = data;
        }
    }

    public class CorrectionParm
    {
        public bool IsCabinetCorrect { get; set; }

        public bool IsCabinetCorrect3_1FromFile { get; set; }

        public int[] InDivisionLutRdData { get; set; }

        public int InStaWidthBit;

        public int InStaHeightBit;

        public int InScaleRatio;

        public int InHeatBalanceParaR;

        public int InHeatBalanceParaG;

        public int InHeatBalanceParaB;

        public int InTempChangeRate0;

        public int InTempChangeRate1;

        public int InTempChangeRate2;

        public int InTempChangeRate3;

        public int InTempChangeRateBitbase;

        public int InDeltaTempPara;

        public int InTempChangeRatePoit;

        public int InHeatBalanceTempBase;

        public int InLumLossRatioByTempR;

        public int InLumLossRatioByTempG;

        public int InLumLossRatioByTempB;

        public int InAmbTempCompCoefDataR;

        public int InAmbTempCompCoefDataG;

        public int InAmbTempCompCoefDataB;

        public int InAmbLossRatio;

        public int InLumColorCompCoefDataR;

        public int InLumColorCompCoefDataG;

        public int InLumColorCompCoefDataB;

        public int InLumLossRatioR;

        public int InLumLossRatioG;

        public int InLumLossRatioB;

        public int InAmbTemp;

        public int InHeatBalanceRecTemp;

        public int InHeatBalanceCabinetTmp;

        public int InCorrectParaR;

        public int InCorrectParaG;

        public int InCorrectParaB;

        public int InCfgFixedTbase;
    }

    public class TempCalibrationInfo
    {
        public bool IsThermaCalEn { get; set; }

        public byte[] Data { get; set; }

        public string FileName { get; set; }

        public byte ThermaCalBlendPara { get; set; }

        public byte ThermaCalEn { get; set; }

        public bool IsSwitchEnable { get; set; }

        /// <summary>
        /// Takes the global switch byte (505) of the 0x02000000 block: bit 0 temperature
        /// calibration on.
        /// </summary>
        public void BytesToTemperatureCalibrationInfo(byte[] block)
        {
            // Needs index 505, so Length must be at least 506. A null or shorter block returns
            // early and leaves both switch fields and Data as they were.
            if (block == null || block.Length <= GlobalSwitchOffset)
            {
                return;
            }
            ThermaCalEn = block[GlobalSwitchOffset];
            // Only bit 0 sets the flag while ThermaCalEn keeps the whole byte: 0x03 gives
            // ThermaCalEn 3 and true, and 0x02 gives 2 and false.
            IsThermaCalEn = (ThermaCalEn & 0x01) != 0;
        }

        private const int GlobalSwitchOffset = 505;
    }
}
