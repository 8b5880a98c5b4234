using System.Collections.Generic;
using System.Windows.Controls;
using ChipCommon.Interfaces;

namespace ChipCommon.Model
{
    /// <summary>
    /// One chip register: its value for red, green and blue, and V; Index counts from 1.
    /// </summary>
    public class Register
    {
        public int Index { get; set; }

        public uint R { get; set; }

        public uint G { get; set; }

        public uint B { get; set; }

        public uint V { get; set; }
    }

    /// <summary>
    /// The registers of one chip, and the extend view that edits them (null where the host makes
    /// no view).
    /// </summary>
    public class RegisterModel
    {
        public List<Register> Registers { get; set; } = new List<Register>();

        public UserControl UC_Resister { get; set; }

        /// <summary>
        /// Hands the registers to the extend view's model.
        /// </summary>
        public void Init()
        {
            if (UC_Resister?.DataContext is IUCPropertyNotify notify)
            {
                notify.RegisterList = Registers;
            }
        }

        public void AddRegister(Register register)
        {
            Registers.Add(register);
        }
    }

    /// <summary>
    /// The register views the host shows of a chip (third-generation register page): each with
    /// its view model, and the views still loading.
    /// </summary>
    public class RegisterViewList : List<RegisterViewItem>
    {
        public List<RegisterViewItem> LoadingView { get; } = new List<RegisterViewItem>();
    }

    public class RegisterViewItem
    {
        public object VM { get; set; }

        public UserControl View { get; set; }
    }

    /// <summary>
    /// A register change an extend view asks for: bits StartBitIndex (high) to EndBitIndex (low)
    /// of the values RGBType names in register Index take Value.
    /// </summary>
    public class UCPropertyNotifyModel
    {
        public int Index { get; set; }

        public RGBType RGBType { get; set; }

        public int StartBitIndex { get; set; }

        public int EndBitIndex { get; set; }

        public int Value { get; set; }
    }

    /// <summary>
    /// A GCLK/DCLK ratio R and the P, M and N that give it.
    /// </summary>
    public class PMNRStruct
    {
        public float R { get; set; }

        public byte P { get; set; }

        public byte M { get; set; }

        public byte N { get; set; }
    }
}
