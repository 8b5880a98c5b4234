// Interop declarations for the Windows Firewall COM types (NetFwTypeLib), written by hand as
// netfw.idl declares them, since COM references do not build with the .NET SDK. The objects are
// created by ProgID (HNetCfg.FwPolicy2, HNetCfg.FWRule), which exist only on Windows; elsewhere
// Type.GetTypeFromProgID gives nothing and the firewall helpers cannot run.
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// This stub declares only block and allow; the NetFwTypeLib enum also has NET_FW_ACTION_MAX
    /// (2).
    /// </summary>
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1,
    }

    /// <summary>
    /// This stub has no NET_FW_PROFILE2_ALL, which NetFwTypeLib defines as 0x7FFFFFFF for all
    /// profiles at once.
    /// </summary>
    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256,
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2,
        NET_FW_RULE_DIR_MAX = 3,
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwRule
    {
        string Name { [DispId(1)] get; [DispId(1)] set; }

        string Description { [DispId(2)] get; [DispId(2)] set; }

        string ApplicationName { [DispId(3)] get; [DispId(3)] set; }

        string ServiceName { [DispId(4)] get; [DispId(4)] set; }

        int Protocol { [DispId(5)] get; [DispId(5)] set; }

        string LocalPorts { [DispId(6)] get; [DispId(6)] set; }

        string RemotePorts { [DispId(7)] get; [DispId(7)] set; }

        string LocalAddresses { [DispId(8)] get; [DispId(8)] set; }

        string RemoteAddresses { [DispId(9)] get; [DispId(9)] set; }

        string IcmpTypesAndCodes { [DispId(10)] get; [DispId(10)] set; }

        NET_FW_RULE_DIRECTION_ Direction { [DispId(11)] get; [DispId(11)] set; }

        object Interfaces { [DispId(12)] get; [DispId(12)] set; }

        string InterfaceTypes { [DispId(13)] get; [DispId(13)] set; }

        bool Enabled { [DispId(14)] get; [DispId(14)] set; }

        string Grouping { [DispId(15)] get; [DispId(15)] set; }

        int Profiles { [DispId(16)] get; [DispId(16)] set; }

        bool EdgeTraversal { [DispId(17)] get; [DispId(17)] set; }

        NET_FW_ACTION_ Action { [DispId(18)] get; [DispId(18)] set; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwRules : IEnumerable
    {
        int Count { [DispId(1)] get; }

        [DispId(2)]
        void Add(INetFwRule rule);

        [DispId(3)]
        void Remove(string name);

        [DispId(4)]
        INetFwRule Item(string name);

        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// This stub ends at Rules, unlike the NetFwTypeLib interface, which goes on with
    /// ServiceRestriction, the rule-group methods, the default inbound and outbound actions and
    /// LocalPolicyModifyState.
    /// </summary>
    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwPolicy2
    {
        int CurrentProfileTypes { [DispId(1)] get; }

        [DispId(2)]
        bool get_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType);

        [DispId(2)]
        void put_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType, bool enabled);

        [DispId(3)]
        object get_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType);

        [DispId(3)]
        void put_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType, object interfaces);

        [DispId(4)]
        bool get_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType);

        [DispId(4)]
        void put_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType, bool block);

        [DispId(5)]
        bool get_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType);

        [DispId(5)]
        void put_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled);

        [DispId(6)]
        bool get_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType);

        [DispId(6)]
        void put_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled);

        INetFwRules Rules { [DispId(7)] get; }
    }
}
