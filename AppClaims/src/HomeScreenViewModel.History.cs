/*
 * Answers eligibility and feature questions, runs an ordered optional-data load, and reacts to the
 * banner's action button. LoadOptionalDataAsync resets, loads membership, registers messages,
 * refreshes the banner and loads payment details in that order, then releases coverLock on every
 * path. LoadHistoryAsync chooses its behaviour by banner type, logs analytics and then saves
 * state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        public async Task<bool> HasPromoCodeAsync(string pageName)
        {
            return await this.CheckReferralAsync(pageName);
        }

        public async Task<bool> IsEligibleAsync()
        {
            // Permissions are read only after the cover start source reports ready; otherwise the
            // result is false.
            if (await this.CoverStartLazy.Value.IsReadyAsync())
            {
                return this.CoverStartLazy.Value.Permissions.HasFlag(Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.SecurityPermissions.AccessPayment);
            }

            return false;
        }

        private async Task LoadOptionalDataAsync()
        {
            // If this flag is still false, the finally block registers messages. That happens when
            // ResetAsync or LoadMembershipAsync throws, or when RegisterMessages returns false.
            bool messagesRegistered = false;
            try
            {
                await this.ResetAsync();
                await this.LoadMembershipAsync();
                messagesRegistered = this.RegisterMessages();
                await this.BannerServiceLazy.Value.RefreshAsync();
                await this.LoadPaymentDetailsAsync();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the remaining steps are skipped. For
                // example, a failing banner refresh means payment details are never loaded.
                await this.ExtrasServiceLazy.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                if (!messagesRegistered)
                {
                    this.RegisterMessages();
                }

                // Runs on success and on failure, so coverLock is released after every load
                // attempt.
                this.coverLock.Release();
            }
        }

        public async Task<bool> ValidateAsync()
        {
            return await this.CoverServiceLazy.Value.IsFeatureOnAsync(CardFlags.Premium, false);
        }

        /// <summary>
        /// Returns void, so callers cannot await the eligibility check or observe its exceptions.
        /// </summary>
        private async void ClearSelectionAsync()
        {
            await this.CheckEligibilityAsync().ConfigureAwait(false);
        }

        public async Task LoadHistoryAsync()
        {
            var banner = this.BannerMessage;
            // With no banner or a hidden action button, nothing is logged and state is not saved.
            if (banner == null || !banner.CanSeeActionButton)
            {
                return;
            }

            switch (banner.BannerMessageType)
            {
                case ReasonCode.Second:
                    // The reload is not awaited, so both analytics events are logged without
                    // waiting for it.
                    this.ReloadAsync(true);
                    this.analyticsService.Value.LogEvent(
                        StringTable.Text061,
                        new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text063)
                        },
                        false,
                        false,
                        null);
                    this.analyticsService.Value.LogEvent(StringTable.Text069, null, false, false, null);
                    break;

                case ReasonCode.Third:
                    // The page opens only for a non-empty absolute URL whose host suffix or scheme
                    // matches. The analytics event below is logged either way.
                    if (!string.IsNullOrEmpty(banner.ActionUrl)
                        && Uri.TryCreate(banner.ActionUrl, UriKind.Absolute, out Uri actionUri)
                        && (actionUri.Host.EndsWith(StringTable3.GetString(41543))
                            || actionUri.Scheme == StringTable3.GetString(42420)))
                    {
                        this.DetailsServiceLazy.Value.ShowWebPage(actionUri, false);
                    }

                    this.analyticsService.Value.LogEvent(
                        StringTable.Text061,
                        new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text064)
                        },
                        false,
                        false,
                        null);
                    break;
            }

            // Reached for both handled banner types and for any other type.
            await this.SaveStateAsync(false);
        }

        public async Task SaveNotesAsync()
        {
            // The notice is logged before the state is saved.
            this.LogArrearsNotice();
            await this.SaveStateAsync(false);
        }
    }
}
