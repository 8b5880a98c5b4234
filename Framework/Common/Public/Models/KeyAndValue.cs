using System.ComponentModel;

namespace Common.Public.Models
{
    /// <summary>
    /// An entry of a selection list: its key, its value and the text shown for it. Entries of one
    /// key are the same entry (an edited custom gamut removes the listed one of its key), and a new
    /// text is announced to what shows it.
    /// </summary>
    public class KeyAndValue : INotifyPropertyChanged
    {
        private string _dispalyName;

        public int Key { get; set; }

        public object Value { get; set; }

        public string DispalyName
        {
            get { return _dispalyName; }
            set
            {
                _dispalyName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DispalyName)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override bool Equals(object obj)
        {
            return obj is KeyAndValue other && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key;
        }
    }
}
