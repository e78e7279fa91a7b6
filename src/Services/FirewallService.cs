/*
 * Registers an inbound Windows Firewall rule that allows TCP traffic on local port 4545 for one
 * program, using the COM firewall policy and rule objects. AddRule first deletes any rule with the
 * same name and then builds and adds a new one. Calling it again therefore replaces the rule
 * instead of adding a second copy.
 */
using static NetFwTypeLib.NET_FW_ACTION_;
using static NetFwTypeLib.NET_FW_RULE_DIRECTION_;

namespace PriraRa.Installer.Services
{
    internal class FirewallService
    {
        private const string FirewallRuleName = "EA-to-cBot-Bridge";
        private const string FirewallRulePort = "4545";
        private const string FirewallRuleDescription = "Port 4545 for cBots";

        /// <summary>
        /// program becomes the rule's ApplicationName, so only that executable gets the allowed
        /// port.
        /// </summary>
        public static void AddRule(string program)
        {
            var policy = (NetFwTypeLib.INetFwPolicy2)System.Activator.CreateInstance(
                System.Type.GetTypeFromProgID("HNetCfg.FwPolicy2")
            );

            // Remove the rule first if it already exists, otherwise creation will fail
            policy.Rules.Remove(FirewallRuleName);

            // Create the rule to add to the firewall.
            var firewallRule = (NetFwTypeLib.INetFwRule2)System.Activator.CreateInstance(
                System.Type.GetTypeFromProgID("HNetCfg.FWRule")
            );
            firewallRule.Action = NET_FW_ACTION_ALLOW;
            firewallRule.Name = FirewallRuleName;
            firewallRule.Description = FirewallRuleDescription;
            firewallRule.Direction = NET_FW_RULE_DIR_IN;
            firewallRule.Enabled = true;
            firewallRule.ApplicationName = program;
            // "All" applies the rule to every interface type (LAN, wireless and remote access).
            firewallRule.InterfaceTypes = "All";
            // Protocol must be TCP or UDP before LocalPorts is set, otherwise the firewall API
            // rejects the port assignment.
            firewallRule.Protocol = (int)System.Net.Sockets.ProtocolType.Tcp;
            firewallRule.LocalPorts = FirewallRulePort;

            // Add the firewall rule to the firewall.
            policy.Rules.Add(firewallRule);
        }
    }
}
