// Stand-in for the host's chip library (Nova.PDLayer.Plugins.ChipsLoader, outside the tree): it
// gives a chip's default receiver card. The library's tables are not here; the default card has
// as many register groups as the chip database gives the chip (ChipManager), each at zero.
using System.Linq;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.PDLayer.Plugins.ChipsLoader
{
    public static class FourthChipLoader
    {
        public static ReceiverCard GetFourthGenerationReceiverCard(ModuleChipType chipType)
        {
            var count = Nova.DMLayer.Object.ChipManager.ChipManager.Instance.GetChipBaseProp(chipType)?.RegGroupCnt ?? 0;
            var card = new ReceiverCard();
            card.ConstData.ChipRegisterGroups = Enumerable.Range(0, count).Select(i => new RegValueGroup()).ToArray();
            return card;
        }
    }

    public static class ModuleChipTypeHelpher
    {
        /// <summary>
        /// The chip of a chip code (a module's DriverChipType).
        /// </summary>
        public static ModuleChipType Parse(int chipCode)
        {
            return (ModuleChipType)chipCode;
        }
    }
}
