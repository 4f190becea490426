// Stand-in for the Windows firewall's COM type library (NetFwTypeLib), which a COMReference cannot
// build here: only what FireWallStep uses, declared as COM interop through IDispatch, so that the same
// code drives the firewall on Windows.
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1
    }

    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        [DispId(1)] string Name { get; set; }
        [DispId(2)] string Description { get; set; }
        [DispId(5)] int Protocol { get; set; }
        [DispId(6)] string LocalPorts { get; set; }
        [DispId(11)] NET_FW_RULE_DIRECTION_ Direction { get; set; }
        [DispId(13)] string InterfaceTypes { get; set; }
        [DispId(14)] bool Enabled { get; set; }
        [DispId(18)] NET_FW_ACTION_ Action { get; set; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules : IEnumerable
    {
        [DispId(2)] void Add(INetFwRule rule);
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        [DispId(7)] INetFwRules Rules { get; }
    }
}
