/*
 * Creates and removes Windows Firewall rules through the COM firewall interfaces from
 * NetFwTypeLib. Each add method builds a rule object from the "HNetCfg.FWRule" ProgID and fills in
 * its fields. It then creates a policy object from "HNetCfg.FwPolicy2" and adds the rule to that
 * policy's collection. Removal scans the same collection by application path. No state is kept
 * between calls, since each method creates its own COM objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NetFwTypeLib;

namespace BRARARIO.ControllerNetworkLayer
{
    public static class AddNccoFirewallRule
    {
        /// <param name="applicationName"> C:\\MyTestApp.exe"</param>
        /// <param name="ruleName">World Wide Web Services (HTTP Traffic-In)</param>
        /// <param name="ruleGroup">DorroTor</param>
        public static void AddAppIdAssembly(string applicationName,
                                            string ruleName,
                                            string ruleGroup,
                                            NetFwTypeLib.NET_FW_ACTION_ action,
                                            NetFwTypeLib.NET_FW_PROFILE_TYPE2_ profileType,
                                            NetFwTypeLib.NET_FW_IP_PROTOCOL_ iPProtocol,
                                            uint[] localPorts)
        {
            // The new rule has no effect on the firewall until it is added to the policy's rule
            // collection at the end of the method.
            INetFwRule newRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
            newRule.Action = action;

            newRule.ApplicationName = applicationName;
            newRule.Name = ruleName;
            newRule.Description = ruleName;
            newRule.Grouping = ruleGroup;
            newRule.RemoteAddresses = "*";
            newRule.Protocol = (int)(iPProtocol);
            // Ports are joined into the comma-separated string the rule expects, so {80, 443}
            // becomes "80,443".
            newRule.LocalPorts = string.Join(",", localPorts);


            newRule.Enabled = true;
            newRule.InterfaceTypes = "All";
            // The profile value is a bit flag set, so a combination of profiles is passed as one
            // integer.
            newRule.Profiles = (int)(profileType);
            newRule.RemotePorts = "*";

            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(
                Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
            firewallPolicy.Rules.Add(newRule);

        }


        /// <summary>
        /// Unlike AddAppIdAssembly, this method fixes the action to allow, the profiles to private
        /// plus public, and the protocol to any. Addresses and ports are passed through as raw
        /// strings.
        /// </summary>
        public static void AddRule(string exeLocation, string ruleName, string ruleGroup, string localAddresses, string remoteAddresses, string localPorts, string remotePorts)
        {


            NetFwTypeLib.NET_FW_ACTION_ action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            NetFwTypeLib.NET_FW_PROFILE_TYPE2_ profileType = NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE | NetFwTypeLib.NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
            NetFwTypeLib.NET_FW_IP_PROTOCOL_ iPProtocol = NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_ANY;


            INetFwRule newRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
            newRule.Action = action;

            //get exe name from path
            string exeName = (new FileInfo(exeLocation)).Name;
            // Spaces are stripped from the file name, so "My App.exe" becomes "MyApp.exe".
            exeName = exeName.Replace(" ", "");

            // Every argument except localAddresses goes into the rule name, joined by colons. For
            // example, exe "a.exe", group "g", rule "r", remote "*", ports "80" and "*" give
            // "rule:a.exe:<path>:g:r:*:80:*".
            newRule.Name = "rule:" + exeName + ":" + exeLocation + ":" + ruleGroup + ":" + ruleName + ":" + remoteAddresses + ":" + localPorts + ":" + remotePorts;
            newRule.ApplicationName = exeLocation;
            newRule.Description = ruleName;
            newRule.Grouping = ruleGroup;
            newRule.LocalAddresses = localAddresses;
            newRule.RemoteAddresses = remoteAddresses;

            newRule.LocalPorts = localPorts;
            newRule.RemotePorts = remotePorts;


            newRule.Enabled = true;
            newRule.InterfaceTypes = "All";
            newRule.Profiles = (int)(profileType);
            newRule.Protocol = (int)(iPProtocol);


            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(
                Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
            firewallPolicy.Rules.Add(newRule);

        }


        public static void RemoveAllDorroTorRule()
        {


            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(
                Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));


            List<INetFwRule> oldRules = new List<INetFwRule>();//Use temp list because we cant remove rule
            foreach (INetFwRule wwwRule2 in firewallPolicy.Rules)
            {

                // Matching ignores case and looks for a substring of the application path. Rules
                // without an application path are skipped. The rule name and group are not
                // checked.
                if (wwwRule2.ApplicationName != null && wwwRule2.ApplicationName.ToLower().Contains("marswebserver"))
                {
                    oldRules.Add(wwwRule2);
                }
            }

            foreach (INetFwRule oldRule in oldRules)
            {
                // Rules are removed by name, using the names collected in the first pass.
                firewallPolicy.Rules.Remove(oldRule.Name);
            }

        }
    }
}
