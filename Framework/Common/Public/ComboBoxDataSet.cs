namespace Common.Public
{
    /// <summary>
    /// An entry of a drop-down list: the text shown and the value it selects.
    /// </summary>
    public class ComboBoxDataSet
    {
        public ComboBoxDataSet(string displayName, int value)
        {
            DisplayName = displayName;
            Value = value;
        }

        public string DisplayName { get; set; }

        public int Value { get; set; }
    }
}
