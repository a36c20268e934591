#region using directives

using System;
using System.Threading.Tasks;

#endregion

namespace App.Claims
{
    /// <summary>
    /// Licences View Model
    /// </summary>
    public sealed class LicencesViewModel : ViewModelBase
    {
        /// <summary>
        /// Licences Json file name
        /// </summary>
        public const string LicencesKey = "licences";
        private readonly Lazy<ITermsProvider> termsProvider;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private string licencesText;
        private readonly AsyncLock licencesLock = new AsyncLock();

        /// <summary>
        /// Initializes a new instance of the <see cref="LicencesViewModel"/> class.
        /// </summary>
        /// <param name="termsProvider">Terms provider</param>
        /// <param name="mainThreadDispatcher">Main Thread Invoker</param>
        public LicencesViewModel(Lazy<ITermsProvider> termsProvider, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.termsProvider = termsProvider;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.licencesText = string.Empty;
            // Loading starts as soon as the view model is built; LicencesText stays empty until
            // the provider returns, so bindings first see an empty string.
            this.LoadLicences();
        }

        /// <summary>
        /// Gets or sets the licences text
        /// </summary>
        public string LicencesText
        {
            get => licencesText;
            set => SetProperty(ref licencesText, value);
        }

        private void LoadLicences()
        {
            // Fire and forget on the thread pool keeps the constructor synchronous; the discarded
            // task means an exception from the provider is never observed here.
            _ = Task.Run(this.GetLicencesAsync);
        }

        private async Task GetLicencesAsync()
        {
            // Serialises loads so two overlapping calls cannot set the text out of order.
            using (await this.licencesLock.LockAsync())
            {
                var markdownString = await this.termsProvider.Value.GetLicencesAsync();
                // The property raises change notification, so it is set on the main thread where
                // bound views read it.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.LicencesText = markdownString);
            }
        }
    }
}
