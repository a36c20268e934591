/*
 * Manages home-screen items and two notices. LoadPremiumAsync asks each lazily loaded item to add
 * its actions, and AddItemAsync inserts an item in order unless TryRemoveItemAsync succeeds.
 * CheckStatusAsync decides whether a notice is due; each run cancels the previous one.
 * LoadCoverExpiryAsync shows a one-time message when cover has not yet started, records that it
 * was shown, then runs the context's cleanup on the main thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        private async Task LoadPremiumAsync()
        {
            if (ItemsLazy == null)
                return;

            foreach (var item in ItemsLazy.Value)
            {
                await item.AddActionsIfNeededAsync();
            }
        }

        private async Task AddItemAsync(HomeScreenItem item)
        {
            // A true result from TryRemoveItemAsync skips insertion, so only a false result leads
            // to an ordered insert.
            if (await TryRemoveItemAsync(item))
                return;

            InsertItemOrdered(item);
        }

        private async Task<bool> CheckStatusAsync()
        {
            if (!await ValidateAsync())
                return false;

            // Cancelling the earlier run makes an overlapping older call throw at its next
            // checkpoint and return false through the catch, leaving only the newest call able to
            // return true.
            this.claimsCancellation?.Cancel();
            this.claimsCancellation = new CancellationTokenSource();
            var token = this.claimsCancellation.Token;
            try
            {
                var isInCohort = await CoverStartLazy.Value.IsInDomesticGpPilotCohortAsync();
                token.ThrowIfCancellationRequested();
                if (!isInCohort)
                    return false;

                var policy = await SettingsStoreLazy.Value.GetCurrentPolicyAsync(token);
                token.ThrowIfCancellationRequested();
                if (policy == null)
                    return false;

                var flag = await PolicyServiceLazy.Value.GetBoolAsync(StringTable3.GetString(45221), policy);
                token.ThrowIfCancellationRequested();
                // A null flag counts as false, so a missing setting does not block the notice.
                if (flag.GetValueOrDefault())
                    return false;

                await Task.Delay(100, token);
                token.ThrowIfCancellationRequested();
                DateTime? lastShown = await MembersServiceLazy.Value.GetDateTimeAsync(StringTable3.GetString(45135), policy);
                // Returns true when no date is stored or the window has passed; with a 30-day
                // window and a date 31 days ago, the sum is before now.
                if (!lastShown.HasValue || lastShown.Value.Add(HomeScreenViewModel.ExpiryWindow) < DateTime.UtcNow)
                    return true;
            }
            catch (OperationCanceledException)
            {
            }

            return false;
        }

        private async Task LoadCoverExpiryAsync()
        {
            var context = new CoverNoticeContext();
            context.Service = this;
            var membership = this.CoverStartLazy.Value.Membership;
            if (membership == null)
                return;
            if (this.IsCoverCommenced)
                return;

            context.Cutoff = null;
            var isCoverNotifiable = false;
            var alreadyShown = await this.MembersServiceLazy.Value.GetBoolAsync(StringTable3.GetString(45852));
            // A missing stored value counts as not shown.
            if (!alreadyShown.GetValueOrDefault(false))
            {
                context.Cutoff = membership.Cover?.StartDate;
                // The start date must be strictly after the current local time.
                isCoverNotifiable = this.NavigationServiceLazy.Value.CanNotify && context.Cutoff.HasValue && context.Cutoff.Value > DateTime.Now;
            }

            if (!isCoverNotifiable)
                return;

            string startDate = this.PromoServiceLazy.Value.FormatDate(context.Cutoff.Value, DateFormat2.Short);
            var message = string.Format(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.CoverNotCommencedMessage, startDate);
            // The flag is saved before the message is shown, so a failing dialog still suppresses
            // later repeats.
            await MembersServiceLazy.Value.SaveBoolAsync(StringTable3.GetString(45852), true);
            await SettingsServiceLazy.Value.ShowMessage(message, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.CoverNotCommencedTitle, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OkButton, null);
            await MessageHubLazy.Value.InvokeOnMainThreadAsync(context.RemoveExpiredAsync);
        }
    }
}
