using System;
using System.Runtime.InteropServices;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The Windows Firewall settings of the current profile, read through HNetCfg.FwMgr into
    /// global_data.firewall_info (item, value).
    /// </summary>
    class WindowsFirewall
    {
        /// <summary>
        /// Reads the current firewall profile through late-bound COM and adds one row per setting.
        /// Nothing here clears firewall_info first, so the result of a second call depends on how
        /// SyncAdd treats an item that is already present.
        /// </summary>
        public void DisplayFirewallInformation()
        {
            // With false, an unregistered ProgID gives a null type instead of throwing.
            // CreateInstance(null) then throws ArgumentNullException, and nothing here catches it.
            dynamic manager = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr", false));
            // Members of a dynamic object are bound at run time, so a misspelt property name still
            // compiles and fails only when this line runs.
            dynamic profile = manager.LocalPolicy.CurrentProfile;
            dynamic icmp = profile.IcmpSettings;
            // The item texts are those the firewall page matches, spelling included.
            global_data.firewall_info.SyncAdd("Allow Inbound Echo Request ", icmp.AllowInboundEchoRequest.ToString());
            global_data.firewall_info.SyncAdd("Allow Inbound Mask Request ", icmp.AllowInboundMaskRequest.ToString());
            global_data.firewall_info.SyncAdd("Allow Inbound Router Request ", icmp.AllowInboundRouterRequest.ToString());
            global_data.firewall_info.SyncAdd("Allow Outbound Destination Unreachable ", icmp.AllowOutboundDestinationUnreachable.ToString());
            global_data.firewall_info.SyncAdd("Allow Outbound Packet Too Big ", icmp.AllowOutboundPacketTooBig.ToString());
            global_data.firewall_info.SyncAdd("Allow Outbound Source Quench ", icmp.AllowOutboundSourceQuench.ToString());
            global_data.firewall_info.SyncAdd("Allow Outbound Time Exceeded", icmp.AllowOutboundTimeExceeded.ToString());
            global_data.firewall_info.SyncAdd("Allow Outbout Parameter Problem ", icmp.AllowOutboundParameterProblem.ToString());
            global_data.firewall_info.SyncAdd("Allow Redirect", icmp.AllowRedirect.ToString());
            // If any read from here on throws, the ICMP rows above stay added and the rows after
            // the failing one are missing.
            global_data.firewall_info.SyncAdd("Exceptions Not Allowed", profile.ExceptionsNotAllowed.ToString());
            global_data.firewall_info.SyncAdd("Firewall Policy Type", profile.Type.ToString());
            global_data.firewall_info.SyncAdd("Notifications Disabled", profile.NotificationsDisabled.ToString());
            global_data.firewall_info.SyncAdd("Number of Authorized Applications", profile.AuthorizedApplications.Count.ToString());
            global_data.firewall_info.SyncAdd("Number of Services", profile.Services.Count.ToString());
            global_data.firewall_info.SyncAdd("Remote Administration Enabled", profile.RemoteAdminSettings.Enabled.ToString());
        }
    }
}

namespace NetFwTypeLib
{
    // The Windows Firewall manager's interfaces (hnetcfg.dll), as far as the firewall page uses them.

    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwMgr
    {
        /// <summary>
        /// With ComImport, members map to interface slots in declaration order, so any new member
        /// has to follow the COM interface's own order.
        /// </summary>
        INetFwPolicy LocalPolicy { get; }
    }

    [ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetFwProfile
    {
        int Type { get; }
        bool FirewallEnabled { get; set; }
    }
}
