using System;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    /// <summary>
    /// A view model of a chip page: a property set through SetProperty tells the page, and what
    /// follows the change runs after.
    /// </summary>
    public class ChipViewModelBase : ObservableObject
    {
        /// <summary>
        /// Sets the field; on a change raises PropertyChanged of the calling property and runs
        /// onChanged. False when the value was already there.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged = null, [CallerMemberName] string propertyName = null)
        {
            if (!Set(ref field, value, propertyName))
            {
                return false;
            }
            onChanged?.Invoke();
            return true;
        }
    }
}
