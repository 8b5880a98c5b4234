namespace Common.Public.Models
{
    /// <summary>
    /// An entry of a selection list: its key, its value and the text shown for it.
    /// </summary>
    public class KeyAndValue
    {
        public int Key { get; set; }

        public object Value { get; set; }

        public string DispalyName { get; set; }
    }
}
