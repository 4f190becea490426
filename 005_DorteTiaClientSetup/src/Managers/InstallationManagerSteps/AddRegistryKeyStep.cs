/*
 * Writes each (key path, value name, value) entry under HKEY_LOCAL_MACHINE as a DWORD, one entry
 * at a time on a thread-pool task, creating missing keys. The first exception logs the error and
 * ends the step with Complete(false); otherwise the step completes with true.
 */
using DorteTia.ClientSetup.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    /// <summary>
    /// Etape ajouter une ou plusieurs clés de registre.
    /// </summary>
    internal class AddRegistryKeyStep : InstallationStepBase
    {
        private List<(string KeyPath, string ValueName, string Value)> _keys;

        public AddRegistryKeyStep(List<(string KeyPath, string ValueName, string Value)> keys, string stepName) : base(stepName)
        {
            _keys = keys;
        }

        public override async void Launch()
        {
            base.Launch();

            try
            {
                // Integer share per key: two keys give 50 each, reaching 100; an empty list throws
                // DivideByZeroException, which the catch turns into a failed step.
                var progressionStep = 100 / _keys.Count;
                foreach (var (KeyPath, ValueName, Value) in _keys)
                {
                    await Task.Run(() =>
                    {
                        using var key = Registry.LocalMachine.CreateSubKey(KeyPath);
                        key.SetValue(ValueName, Value, RegistryValueKind.DWord);
                    });

                    Progress += progressionStep;
                }

                Complete(true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, null, true);
                Complete(false);
            }
        }
    }
}
