// Stand-in for the chip database and the chip scripts (outside the tree): every driver chip is
// known, with no optional feature (no CBB, P615, reset or low-gray correction) and active-low
// 22-bit data. Of the scripts, "getXBitData" answers the chip's ChipXBitData and
// "getNewGammaTable" computes the table from its GammaParameter with Gamma.GetNewGammaTable;
// any other script answers null, which the callers take as "no script".
using System.Linq;
using Newtonsoft.Json.Linq;
using Nova.DMLayer.Common;

namespace Nova.DMLayer.Object.ChipManager
{
    public class ChipManager
    {
        public static ChipManager Instance
        {
            get { return Singleton.NormalSingleton<ChipManager>.Instance; }
        }

        public ChipBaseProp GetChipBaseProp(ModuleChipType chipType)
        {
            return new ChipBaseProp();
        }

        public ChipXBitData GetChipXBitData(ModuleChipType chipType)
        {
            return new ChipXBitData();
        }

        public object CallToJs(ModuleChipType chipType, string function, params object[] args)
        {
            switch (function)
            {
                case "getXBitData":
                    return new JObject { ["xBitHighValidEn"] = GetChipXBitData(chipType).XBitHighValidEn };
                case "getNewGammaTable":
                    var param = args?.OfType<GammaParameter>().FirstOrDefault();
                    if (param == null)
                    {
                        return null;
                    }
                    return new JArray(new Gamma().GetNewGammaTable(GammaConverter.ConvertToGammaTableParam(param)).Gamma);
                default:
                    return null;
            }
        }
    }
}
