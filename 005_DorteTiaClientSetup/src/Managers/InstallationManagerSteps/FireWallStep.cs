/*
 * Adds enabled, inbound, TCP "allow" rules to Windows Firewall through the HNetCfg COM objects,
 * one rule per name and port-list pair. A rule is skipped when any existing firewall rule already
 * has the same name. Unlike the other steps, Launch runs synchronously on the caller's thread, and
 * any exception completes the step as failed.
 */
using DorteTia.ClientSetup.Helpers;
using System;
using System.Collections.Generic;
using Logger = DorteTia.ClientSetup.Helpers.Logger;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    public class FireWallStep : InstallationStepBase
    {
        /// <summary>
        /// Contient la liste des règles à appliqué au firewall.
        /// </summary>
        private readonly List<(string Ports, string Name)> _rules;

        #region Constructeurs

        public FireWallStep(List<(string Ports, string Name)> rules) : base("Création des règles du pare-feu.", false)
        {
            _rules = rules;
        }

        #endregion

        #region Fonctions

        /// <summary>
        /// Lance l'étape.
        /// </summary>
        public override void Launch()
        {
            base.Launch();

            try
            {
                // 3 rules give 33 each, and Complete brings the bar to 100. An empty list throws
                // here and the step completes as failed.
                var progressionStep = 100 / _rules.Count;

                //On applique la liste des règles firewall
                foreach (var (Ports, Name) in _rules)
                {
                    CreateFirewallRule(
                        NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN,
                        Ports,
                        Name);

                    Progress += progressionStep;
                }

                Complete(true);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                Complete(false);
            }
        }

        /// <summary>
        /// Crée une rêgle de pare-feux.
        /// </summary>
        private void CreateFirewallRule(NetFwTypeLib.NET_FW_RULE_DIRECTION_ direction, string ports, string name)
        {
            // The rule object is created before the duplicate check and is simply dropped if a
            // rule with the same name is found.
            var firewallRule = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
            var manager = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

            // Only the name is compared, so an existing rule with different ports or a different
            // direction still causes this rule to be skipped.
            foreach (NetFwTypeLib.INetFwRule rule in manager.Rules)
            {
                if (rule.Name == name)
                {
                    return;
                }
            }

            firewallRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            firewallRule.Description = name;
            firewallRule.Direction = direction;
            firewallRule.Enabled = true;
            firewallRule.InterfaceTypes = "All";
            firewallRule.Name = name;
            firewallRule.Protocol = (int)NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            // LocalPorts takes the firewall's port syntax, such as a single port or a
            // comma-separated list.
            firewallRule.LocalPorts = ports;

            // Adding the rule to the policy's collection is the call that registers it with the
            // firewall.
            manager.Rules.Add(firewallRule);
        }

        #endregion
    }
}
