/*
 * Holds one network adapter's name, description and availability, set once by the constructor and
 * only readable afterwards.
 */
namespace BRARARIO.ControllerMode._5G
{
    /// <summary>
    /// A network adapter of this computer.
    /// </summary>
    public class NormalAdapterInfo
    {
        /// <summary>
        /// Takes the values as given, without checks, so null or empty names pass through
        /// unchanged.
        /// </summary>
        public NormalAdapterInfo(string adapterName, string description, bool isAvailable)
        {
            AdapterName = adapterName;
            Description = description;
            IsAvailable = isAvailable;
        }

        public string AdapterName { get; }

        public string Description { get; }

        public bool IsAvailable { get; }
    }
}
