namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using Bravavel.Mobile.MyBravavel.Core.Services.DialogService;
    using System.Threading.Tasks;

    /// <summary>
    /// The popup screen view model.
    /// </summary>
    public sealed class PopupScreenViewModel : DeactivatableBase
    {
        /// <summary>
        /// The popup screen key.
        /// </summary>
        public const string PopupScreenKey = "popupScreen";

        /// <summary>
        /// Placeholder markers inside the remote co-payment text, replaced by the year rows and the
        /// overall amount.
        /// </summary>
        private const string CoPaymentListTag = "<coPaymentList/>";
        private const string CoPaymentAmountTag = "<coPaymentAmount/>";
        /// <summary>
        /// One table row per year: {0} is the year, {1} the amount from ToCurrencyWithCents.
        /// </summary>
        private const string CoPaymentRowFormat = "<div class='div-table-row'><div class='div-table-col'>{0}</div><div class='div-table-col'>{1}</div></div>";

        private readonly System.Lazy<IRemoteConfiguration> configurationService;
        private readonly System.Lazy<IExtendedDialogService> dialogService;
        private readonly System.Lazy<IClaimsLookupService> coPaymentService;
        private readonly System.Lazy<ILoggingService> loggingService;
        private readonly System.Lazy<IMainThreadDispatcher> dispatcher;
        private readonly AsyncLockProvider asyncLock = new ();
        private PopupScreenType popupScreenType;
        private string popupScreenTitle;
        private string popupScreenContent;

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupScreenViewModel"/> class.
        /// </summary>
        /// <param name="coPaymentService">Co Payment service.</param>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="configurationService">Configuration service.</param>
        /// <param name="loggingService">Logging service.</param>
        /// <param name="dispatcher">Dispatcher service.</param>
        public PopupScreenViewModel(
            System.Lazy<IClaimsLookupService> coPaymentService,
            System.Lazy<IExtendedDialogService> dialogService,
            System.Lazy<IRemoteConfiguration> configurationService,
            System.Lazy<ILoggingService> loggingService,
            System.Lazy<IMainThreadDispatcher> dispatcher)
        {
            this.coPaymentService = coPaymentService;
            this.dialogService = dialogService;
            this.configurationService = configurationService;
            this.loggingService = loggingService;
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Gets the title of the popup screen.
        /// </summary>
        /// <value>
        /// The title of the popup screen.
        /// </value>
        public string PopupScreenTitle
        {
            get
            {
                return this.popupScreenTitle;
            }

            private set
            {
                this.SetProperty(ref this.popupScreenTitle, value, nameof(this.PopupScreenTitle));
            }
        }

        /// <summary>
        /// Gets the content of the popup screen.
        /// </summary>
        /// <value>
        /// The content of the popup screen.
        /// </value>
        public string PopupScreenContent
        {
            get
            {
                return this.popupScreenContent;
            }

            private set
            {
                this.SetProperty(ref this.popupScreenContent, value, nameof(this.PopupScreenContent));
            }
        }

        /// <summary>
        /// Shows the popup of the given type.
        /// </summary>
        /// <param name="popupScreenType">Type of the popup screen.</param>
        public void ShowPopup(PopupScreenType popupScreenType)
        {
            this.popupScreenType = popupScreenType;
            this.StartLoadingContent();
        }

        /// <summary>
        /// Gets the exclusions description.
        /// </summary>
        /// <returns>Exclusions description.</returns>
        private async Task<string> GetExclusionsAsync()
        {
            return await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ExclusionsDescription).ConfigureAwait(true);
        }

        /// <summary>
        /// Gets the co-payment description.
        /// </summary>
        /// <returns>Co-payment description.</returns>
        private async Task<string> GetCoPaymentDescriptionAsync()
        {
            return await this.configurationService.Value.GetStringAsync(ConfigurationKeys.CoPaymentDescription).ConfigureAwait(true);
        }

        /// <summary>
        /// Gets the popup screen title.
        /// </summary>
        /// <returns>Returns popup screen header title.</returns>
        private string GetPopupScreenTitle()
        {
            return this.popupScreenType switch
            {
                PopupScreenType.Exclusions => AppResources.PopupExclusionsTitle,
                PopupScreenType.CoPayment => AppResources.PopupCopaymentTitle,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Gets the co payment details.
        /// </summary>
        /// <returns>co-payment details.</returns>
        private async Task<string> GetCoPaymentDetailsAsync()
        {
            var content = string.Empty;
            try
            {
                content = await this.GetCoPaymentDescriptionAsync().ConfigureAwait(true);
                var amount = string.Empty;
                var oVC = string.Empty;
                var coPaymentDetails = await this.coPaymentService.Value.GetCoPaymentAsync().ConfigureAwait(true);
                // With no claims data or no list, both placeholders are replaced by empty strings,
                // so the text is shown without the table or overall amount.
                if (coPaymentDetails?.DomesticList is not null)
                {
                    var coPaymentList = coPaymentDetails.DomesticList;
                    for (int i = 0; i < coPaymentList.Length; i++)
                    {
                        var details = coPaymentList[i];
                        // Null entries are skipped so one missing year does not drop the whole
                        // table.
                        if (details is not null)
                        {
                            // Rows are appended in the order of DomesticList; nothing here sorts
                            // them by year.
                            amount += string.Format(CoPaymentRowFormat, details.Year, details.CoPaymentAmount.ToCurrencyWithCents());
                        }
                    }

                    // Set only when the list exists; without the list the overall amount stays
                    // empty even if OvcAmount has a value.
                    oVC = coPaymentDetails.OvcAmount.ToCurrencyWithCents();
                }

                // Replace swaps every occurrence of each tag; a text without the tags is returned
                // unchanged.
                content = content.Replace(CoPaymentListTag, amount);
                content = content.Replace(CoPaymentAmountTag, oVC);

                return content;
            }
            catch (System.Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(true);
                // This second fetch is outside the try, so if the configuration call fails again
                // its exception propagates out of the method.
                content = await this.GetCoPaymentDescriptionAsync().ConfigureAwait(true);

                // Both tags are removed so raw placeholder markup never reaches the popup.
                return content.Replace(CoPaymentAmountTag, string.Empty).Replace(CoPaymentListTag, string.Empty);
            }
        }

        /// <summary>
        /// Starts loading the popup content in the background.
        /// </summary>
        private void StartLoadingContent()
        {
            // Fire-and-forget: the caller returns at once, and an exception escaping
            // LoadContentAsync is logged.
            TaskExtensions.ObserveFaultsWithLogging(Task.Run(this.LoadContentAsync), this.loggingService);
        }

        /// <summary>
        /// Loads the popup title and content.
        /// </summary>
        /// <returns>A task that completes when the content is loaded.</returns>
        private async Task LoadContentAsync()
        {
            // The lock serialises loads so two quick ShowPopup calls cannot interleave their wait
            // dialog and property updates; a second call waits for the first to finish, then
            // reloads with whatever type is current by then.
            using (await this.asyncLock.LockAsync().ConfigureAwait(true))
            {
                await this.dialogService.Value.ShowWaitAsync().ConfigureAwait(true);
                try
                {
                    // Reads popupScreenType inside the lock, so it reflects the most recent ShowPopup
                    // call rather than the one that started this load.
                    var popupTitle = this.GetPopupScreenTitle();
                    await this.dispatcher.Value.InvokeOnMainThreadAsync(() => this.PopupScreenTitle = popupTitle).ConfigureAwait(true);

                    var popupContent = string.Empty;
                    // A type other than Exclusions or CoPayment leaves the content empty, matching the
                    // empty title from GetPopupScreenTitle.
                    if (this.popupScreenType == PopupScreenType.Exclusions)
                    {
                        popupContent = await this.GetExclusionsAsync().ConfigureAwait(true);
                    }
                    else if (this.popupScreenType == PopupScreenType.CoPayment)
                    {
                        popupContent = await this.GetCoPaymentDetailsAsync().ConfigureAwait(true);
                    }

                    // Property changes are raised on the main thread because the load runs on a
                    // thread-pool thread started by Task.Run.
                    await this.dispatcher.Value.InvokeOnMainThreadAsync(() => this.PopupScreenContent = popupContent).ConfigureAwait(true);
                }
                finally
                {
                    // Reached whether or not an earlier step throws, so the wait dialog never
                    // stays shown.
                    await this.dialogService.Value.DismissWaitAsync().ConfigureAwait(true);
                }
            }
        }
    }
}
