/*
 * Refreshes parts of the home screen through three async methods. ResetAsync syncs the shared item
 * list with each item view model's visibility and queues its alerts for adding.
 * RefreshHospitalCoverAsync, under claimsLock, builds an ordered list of menu step kinds from
 * feature toggles and cover flags, and raises itemsChangedSource only when that list changes.
 * LoadPaymentDetailsAsync, under arrearsLock, fills the payment card texts from the current
 * payment details. Both refresh methods write IsPaymentServiceToggledOn, and each releases its
 * lock in a finally block so an exception cannot leave it held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Tealium;
using WeakEvent;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        private async Task ResetAsync()
        {
            // Nothing is rebuilt while a logout is in progress.
            if (AnalyticsLazy.Value.IsLoggingOut())
            {
                return;
            }

            if (ItemsLazy == null)
            {
                return;
            }

            var items = HomeScreenItems;
            var tasks = new List<Task>();

            foreach (IHomeViewModel viewModel in ItemsLazy.Value)
            {
                // Subscribed before IsVisible is read, so a change an item makes meanwhile on another thread is heard.
                viewModel.PropertyChanged -= OnItemPropertyChanged;
                viewModel.PropertyChanged += OnItemPropertyChanged;
                if (viewModel.HomeScreenItem != null)
                {
                    if (viewModel.IsVisible)
                    {
                        if (!items.Contains(viewModel.HomeScreenItem))
                        {
                            // Inserting at Count - 1 keeps the list's last entry at the end; with
                            // three entries, a new item lands at index 2, ahead of the old last
                            // one.
                            items.Insert(items.Count - 1, viewModel.HomeScreenItem);
                        }
                    }
                    else
                    {
                        items.Remove(viewModel.HomeScreenItem);
                    }
                }

                // Handlers are removed before being added on every reset, so each view model keeps
                // a single subscription.
                viewModel.Alerts.CollectionChanged -= OnItemsCollectionChanged;
                viewModel.Alerts.CollectionChanged += OnItemsCollectionChanged;

                foreach (HomeScreenItem alert in viewModel.Alerts)
                {
                    // Alert additions start at once rather than one by one, and they are awaited
                    // together only after the list has been written back.
                    tasks.Add(AddItemAsync(alert));
                }
            }

            // Written back after the loop, so the setter sees the list with every visibility
            // change applied.
            HomeScreenItems = items;
            await Task.WhenAll(tasks);
        }

        private async Task RefreshHospitalCoverAsync()
        {
            await claimsLock.WaitAsync();
            try
            {
                var features = new List<StepKind>();

                // At most one of these two steps is added; the digital card needs both the feature
                // toggle and NFC, and only otherwise does an OSHC user get Thirteenth.
                if (await BannerServiceLazy.Value.IsDigitalCardFeatureOnAsync() && DetailsServiceLazy.Value.IsNfcAvailable)
                {
                    features.Add(StepKind.First);
                }
                else if (IsOshcUser)
                {
                    features.Add(StepKind.Thirteenth);
                }

                if (ShowExtrasUsage)
                {
                    features.Add(StepKind.Second);
                }

                // Re-read here so the payments check below uses the current toggle rather than a
                // value left by an earlier load.
                IsPaymentServiceToggledOn = await OshcServiceLazy.Value.IsPaymentFeatureOnAsync();

                if (ShowPayments && IsPaymentServiceToggledOn)
                {
                    features.Add(StepKind.Third);
                }

                // Reciprocal cover adds no cover step, while a null HospitalCover counts as not
                // reciprocal. Overseas is tested first, so it wins when both hospital-only flags
                // are true.
                if (HospitalCover?.CoverLevel != CoverLevel.Reciprocal)
                {
                    if (IsHospitalOnlyOverseasCover)
                    {
                        features.Add(StepKind.Fifth);
                    }
                    else if (IsHospitalOnlyCover)
                    {
                        features.Add(StepKind.Fourth);
                    }
                    else
                    {
                        features.Add(StepKind.Sixth);
                    }
                }

                if (IsInDomesticGpCohort)
                {
                    features.Add(StepKind.Seventh);
                }

                if (ShowInbox)
                {
                    features.Add(StepKind.Twelfth);
                }

                // These closing steps are added on every run, so the list always ends with Ninth
                // or Tenth, then Eleventh and Fourteenth.
                features.Add(IsOshcUser ? StepKind.Tenth : StepKind.Ninth);
                features.Add(StepKind.Eleventh);
                features.Add(StepKind.Fourteenth);

                // SequenceEqual compares both items and order, so an identical rebuild raises no
                // event; on the first run menuItems is null and the event is always raised.
                if (menuItems != null && menuItems.SequenceEqual(features))
                {
                    return;
                }

                menuItems = features;
                itemsChangedSource.Raise(this, menuItems);
            }
            finally
            {
                claimsLock.Release();
            }
        }

        private async Task LoadPaymentDetailsAsync()
        {
            await arrearsLock.WaitAsync();
            try
            {
                try
                {
                    IsPaymentServiceToggledOn = await OshcServiceLazy.Value.IsPaymentFeatureOnAsync();
                    var details = await OshcServiceLazy.Value.GetCurrentPaymentDetailsAsync();

                    if (ShowPayments && details != null && IsPaymentServiceToggledOn)
                    {
                        DateTime? date;
                        // Only these two options set the card; any other option returns with the
                        // previous texts unchanged, and the lock is still released by the finally
                        // block.
                        switch (details.PaymentOption)
                        {
                            case PaymentOption.DirectDebit:
                                date = CalculateNextPaymentDate(details);
                                PaymentCardSubtitleText = AppResources.PaymentsMenuManageItemSubtitle;
                                // The active direct-debit label is shown only when the computed
                                // date matches NextPaymentDueDate; otherwise the agent-branch
                                // label is used.
                                PaymentCardLabelText = date == details.NextPaymentDueDate
                                    ? AppResources.PaymentsMenuItemLabelDirectDebitActive
                                    : AppResources.PaymentsMenuItemLabelAgentBranch;
                                break;
                            case PaymentOption.AgentBranch:
                                date = details.DatePaidTo;
                                PaymentCardSubtitleText = AppResources.PaymentsMenuManageItemSubtitle;
                                PaymentCardLabelText = AppResources.MainScreenCoverExpiry;
                                break;
                            default:
                                return;
                        }

                        // Formatting takes only the Date part, which drops any time of day; a
                        // missing date falls back to a resource string.
                        PaymentCardValueText = date.HasValue
                            ? PromoServiceLazy.Value.FormatDate(date.Value.Date, DateFormat2.Iso)
                            : StringTable3.GetString(43322);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, so the card keeps whatever texts it
                    // showed before.
                    await ExtrasServiceLazy.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                arrearsLock.Release();
            }
        }
    }
}
