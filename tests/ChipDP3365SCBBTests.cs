using System.Linq;
using Chip_DP3365SCBB_Pro.ViewModel;
using Nova.DMLayer.Object.RegValue;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 005 DP3365SCBB (not a plug-in): its default-register helper and its extend page's view
    /// model over the program's card. The helper is internal to the chip's assembly, so it is
    /// reached by its type name.
    /// </summary>
    [Collection("ReceiverCardInstance")]
    public class ChipDP3365SCBBTests : ChipHostTestBase
    {
        public ChipDP3365SCBBTests() : base(DpChipHostTestsBase.NewCard(0))
        {
        }

        [Fact]
        public void DefaultRegisters_MarkTheExternalResistor()
        {
            var modify = typeof(UC_DP3365SCBB_ExtendViewModel).Assembly.GetType("Chip_DP3365SCBB_Pro.ChipModifyDefaultHelper", true).GetMethod("ModifyRegisterDefault");
            var groups = new RegValueGroup[41];
            for (int i = 0; i < groups.Length; i++)
            {
                groups[i] = new RegValueGroup { Red = 1, Green = 2, Blue = 3 };
            }

            modify.Invoke(null, new object[] { _card, groups });
            Assert.Equal(new uint[] { 1, 2, 3 }, new[] { groups[7].Red, groups[7].Green, groups[7].Blue });

            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverTypePro = 1;
            modify.Invoke(null, new object[] { _card, groups });
            Assert.Equal(new uint[] { 0x81, 0x82, 0x83 }, new[] { groups[7].Red, groups[7].Green, groups[7].Blue });
            // Fewer than 41 groups are left alone.
            var eightGroups = Enumerable.Range(0, 8).Select(i => new RegValueGroup()).ToArray();
            modify.Invoke(null, new object[] { _card, eightGroups });
            Assert.Equal(0u, eightGroups[7].Red);
        }

        [Fact]
        public void ViewModel_TakesTheResistorFromTheModule_AndComputesTheCurrentGain()
        {
            Assert.Equal(0, new UC_DP3365SCBB_ExtendViewModel().IsExternalResistor);
            _card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverTypePro = 1;
            var viewModel = new UC_DP3365SCBB_ExtendViewModel();
            Assert.Equal(1, viewModel.IsExternalResistor);

            // 5 mA of the DP3365S's 20 is step 16 of 64 (code 15), knee grade 1.
            int reg08 = 0, reg0f = 0;
            viewModel.CallDllToReg(ref reg08, ref reg0f, 5, 1);
            Assert.Equal(new[] { 15, 1 }, new[] { reg08, reg0f });
        }
    }
}
