using System.Threading;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

    /// <summary>
    /// App View Model.
    /// </summary>
    internal sealed class StartupViewModel : ViewModelBase
    {
        /// <summary>
        /// The is busy.
        /// </summary>
        private static int isStarting; // avoid concurrent startup

        /// <summary>
        /// The navigation service lazy
        /// </summary>
        private readonly Lazy<INavigationService> navigationServiceLazy;

        /// <summary>
        /// The startup destination provider
        /// </summary>
        private readonly Lazy<IStartupDestinationProvider> startupDestinationProviderLazy;

        /// <summary>
        /// The startup command.
        /// </summary>
        private RelayCommand startupCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="StartupViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="startupDestinationProvider">The startup destination provider.</param>
        public StartupViewModel(
            Lazy<INavigationService> navigationService,
            Lazy<IStartupDestinationProvider> startupDestinationProvider)
        {
            navigationServiceLazy = navigationService;
            startupDestinationProviderLazy = startupDestinationProvider;
        }

        /// <summary>
        /// Gets the startup command.
        /// </summary>
        /// <value>
        /// The startup command.
        /// </value>
        public RelayCommand StartupCommand
        {
            get
            {
                // The command is built on first read and then reused, so every binding to
                // StartupCommand shares one instance.
                return startupCommand ?? (startupCommand
                    = new RelayCommand(ExecuteStartup));
            }
        }

        /// <summary>
        /// Decides the startup destination and navigates to it.
        /// </summary>
        private async Task RunStartupAsync()
        {
            // The guard is static, so while a launch is running here a second one from any
            // StartupViewModel instance returns at once and is dropped rather than queued.
            if (Interlocked.CompareExchange(ref isStarting, 1, 0) != 0)
            {
                return; // avoid concurrent startup
            }

            try
            {
                // Decide navigation route
                NamedValue? navigationDestination = await startupDestinationProviderLazy.Value.GetStartupDestinationAsync();
                // A destination with a value navigates with that value as a parameter; one with a
                // null value navigates by name only.
                if (navigationDestination!.Value != null)
                {
                    navigationServiceLazy.Value.NavigateTo(navigationDestination.Name, navigationDestination.Value);
                }
                else
                {
                    navigationServiceLazy.Value.NavigateTo(navigationDestination.Name);
                }
            }
            finally
            {
                // Cleared in finally so that a failed provider call or navigation still lets a
                // later launch run.
                _ = Interlocked.Exchange(ref isStarting, 0); // reset guard
            }
        }

        /// <summary>
        /// Executes the startup.
        /// </summary>
        private async void ExecuteStartup()
        {
            // async void is required by the RelayCommand callback; an exception escaping here is
            // not returned to the caller.
            try
            {
                await RunStartupAsync();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }
    }
}
