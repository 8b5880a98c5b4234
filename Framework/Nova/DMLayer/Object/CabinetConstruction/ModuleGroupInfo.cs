/*
 * Ties a module to one data group of its cabinet.
 */
namespace Nova.DMLayer.Object.CabinetConstruction
{
    public class ModuleGroupInfo
    {
        public int DataGroupInCabinet { get; set; }
    }
}
