/*
 * Swaps the screen shown in the main window. A host Grid is registered once, then each NavigateTo
 * call builds a fresh view and ViewModel pair, disposes the previous ViewModel and replaces the
 * host's content. The current ViewModel is static state, so only one screen's ViewModel is kept
 * alive.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.ViewModels;
using DorteTia.ClientSetup.ViewModels.Core;
using DorteTia.ClientSetup.Views;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorteTia.ClientSetup.Helpers
{
    /// <summary>
    /// Affiche les écrans du setup dans l'hôte de la fenêtre principale.
    /// </summary>
    internal static class NavigationHelper
    {
        private static Grid _moduleHost;
        private static VmBase _currentViewModel;

        public static void RegisterModuleHost(Grid moduleHost)
        {
            _moduleHost = moduleHost;
        }

        /// <summary>
        /// Crée la vue du type donné avec son ViewModel, libère le ViewModel précédent et affiche la vue.
        /// </summary>
        public static void NavigateTo(ModuleType moduleType)
        {
            // Runs through the dispatcher, so code on a worker thread can navigate.
            // RegisterModuleHost must have been called before, or clearing the host fails.
            Application.Current.Dispatcher.Invoke(() =>
            {
                (ModuleBase View, VmBase ViewModel) module = moduleType switch
                {
                    ModuleType.Landing => (new LandingModule(), new LandingModuleVm()),
                    ModuleType.ChooseMode => (new ChooseModeModule(), new ChooseModeModuleVm()),
                    ModuleType.Installation => (new InstallationModule(), new InstallationModuleVm()),
                    ModuleType.Uninstallation => (new UninstallationModule(), new UninstallationModuleVm()),
                    ModuleType.Finish => (new FinishModule(), new FinishModuleVm()),
                    _ => throw new ArgumentOutOfRangeException(nameof(moduleType))
                };
                module.View.DataContext = module.ViewModel;

                // The old ViewModel is disposed only after the new pair is built. On the first
                // navigation it is null and nothing is disposed.
                _currentViewModel?.Dispose();
                _currentViewModel = module.ViewModel;

                _moduleHost.Children.Clear();
                _moduleHost.Children.Add(module.View);
            });
        }
    }
}
