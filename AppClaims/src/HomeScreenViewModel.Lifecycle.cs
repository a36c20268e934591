/*
 * Forwards the view model's lifecycle and event callbacks to async operations, and holds three
 * nested helpers. Each async void handler awaits one task, so its exceptions surface on the
 * synchronization context rather than to a caller. Resume and pause both call ProcessRequestAsync,
 * with ascending and descending order respectively.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        /// <summary>
        /// Starts both loads together and finishes only when both are done.
        /// </summary>
        private async Task GoBackAsync()
        {
            await Task.WhenAll(LoadCoverExpiryAsync(), RefreshCoverAsync(false));
        }

        private async void OnAppearing()
        {
            await LoadHistoryAsync();
        }

        private async void OnDisappearing()
        {
            await SaveNotesAsync();
        }

        private async void OnNetworkStatusChanged(bool includeArchived)
        {
            await ConfirmCancelAsync(includeArchived);
        }

        private async void OnSessionChanged()
        {
            await WaitForSyncAsync();
        }

        private async void OnResumed()
        {
            await ProcessRequestAsync(SortOrder2.Ascending);
        }

        private async void OnRefreshRequested()
        {
            await PrintCardAsync();
        }

        private async void OnPaused()
        {
            await ProcessRequestAsync(SortOrder2.Descending);
        }

        private sealed class ArrearsState
        {
            public DateTime Today;
            public Func<AppNotification, bool> Filter;

            internal bool IsActiveOn(AppNotification notification)
            {
                // The start date is inclusive, and a missing start date sets no lower bound.
                if (notification.StartDate.HasValue && !(Today >= notification.StartDate.Value))
                {
                    return false;
                }

                if (notification.EndDate.HasValue)
                {
                    // The end date is also inclusive: Today equal to EndDate gives true, and one
                    // day later gives false.
                    return Today <= notification.EndDate.Value;
                }

                return true;
            }
        }

        private sealed class CoverNoticeContext
        {
            public HomeScreenViewModel Service;
            public DateTime? Cutoff;

            internal async Task RemoveExpiredAsync()
            {
                // Cutoff must be set here, because reading Value on a null Cutoff throws
                // InvalidOperationException.
                await Service.LoadPaidToDateAsync(Cutoff.Value);
            }
        }

        private sealed class CustomerContext
        {
            public HomeScreenItem Customer;
            public HomeScreenViewModel Service;

            internal async Task CancelAllForCustomerAsync()
            {
                await Service.AddItemAsync(Customer);
            }
        }
    }
}
