namespace BRARARIO.ControllerMode
{
    /// <summary>
    /// How the program reaches the selected equipment. Where the tree spells one mode in several
    /// ways, each spelling is an alias of that mode's value.
    /// </summary>
    public enum EquipmentConnectionMode
    {
        None = 0,
        USB = 1,
        Small = 2,
        UDP = 3,
        Udp = 3,
        MultCard = 4,
        NetworkControl = 5,
        Serial = 6,
        Serialll = 6,
        COMPort = 7,
        MX = 8,
        Mx = 8,
        CX = 9,
        Cx = 9,
        ControllerCx = 9,
        TcpIp = 10,
        Direct = 11,
        Broadcast = 12,
        NetBroadcast = 13,
        Hub = 14,
        X_Server = 15,
        LINE = 16,
        ISA = 17,
        WIFI = 18,
        Connect_NetPort = 19,
        Connect_CardReader = 20,
        Connect_USB = 21,
        Usb_Network = 22,
        ControllerNetworkLite = 23,
        ControllerOriginalPackage = 24,
        SCB = 25,
        SCBR = 26,
        Esam = 27,
        FourthGen = 28,
        ThirdGen = 29,
        ColorProcessor = 30,
        E3 = 31,
        E3_LAN = 32,
        TCPBinServer = 33,
        File = 34,
    }
}
