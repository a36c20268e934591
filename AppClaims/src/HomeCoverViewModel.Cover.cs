/*
 * Holds the home screen's cover details, message subscriptions, analytics calls and alert tile
 * removal. ApplyCover and ApplyPremiumDetailsAsync copy membership and premium data into bound
 * properties, and ResetCoverState clears those properties and signals cancellation to pending
 * work. RegisterMessages2 ties each message type to a handler with this instance as recipient.
 * OnDeactivated then unregisters those messages and detaches the alert collection handlers.
 * OnHomeItemRemoved removes a tile, keeps the urgent and other counters in step, and stores when
 * the tile was hidden.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;

/// <summary>
/// Represents a view model for the HomeScreen
/// </summary>
public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
{
    /// <summary>
    /// Returns a new sorted list ordered by CompareItems, so the bound collection passed in is
    /// never reordered; a null collection yields an empty list rather than null.
    /// </summary>
    public List<HomeScreenItemBase> SortItems(ObservableCollection<HomeScreenItemBase> alerts)
    {
        var alertList = alerts != null ? alerts.ToList() : null;

        if (alertList == null)
        {
            alertList = new List<HomeScreenItemBase>();
        }

        // List.Sort is not stable, so items that CompareItems ranks equal may swap places between
        // calls.
        alertList.Sort(this.CompareItems);
        return alertList;
    }

    /// <summary>
    /// Called when the view model is deactivated.
    /// </summary>
    protected override void OnDeactivated()
    {
        this.UnregisterMessages2();
        if (this.coveredMembers != null && this.coveredMembers.Value.Any())
        {
            foreach (var seeder in this.coveredMembers.Value)
            {
                // Without detaching, later changes to a member's alerts would still call
                // OnHomeScreenItemsChanged on this deactivated instance and keep it referenced
                // from that collection.
                seeder.Alerts.CollectionChanged -= this.OnHomeScreenItemsChanged;
            }
        }

        // The base deactivation runs last, after this instance's own subscriptions are gone.
        base.OnDeactivated();
    }

    /// <summary>
    /// Logs the screen opened analytics event.
    /// </summary>
    public void LogPlainEvent()
    {
        this.LogEvent(AnalyticsEvents.MotorRaceDetailsOpened);
    }

    /// <summary>
    /// Logs the primary analytics event.
    /// </summary>
    public void LogPrimaryEvent()
    {
        // Calls the cover state source directly because LogEvent always passes false as the third
        // argument, while this call passes true.
        this.coverStateSource.Value.LogEvent(StringTable.Text023, null, true, false, null);
    }

    /// <summary>
    /// Logs the secondary analytics event.
    /// </summary>
    public void LogSecondaryEvent()
    {
        this.coverStateSource.Value.LogEvent(StringTable.Text024, null, true, false, null);
    }

    /// <summary>
    /// Attempts to register with the SharedMessenger, so it can receive messages.
    /// </summary>
    /// <returns>True, if registration is successful.</returns>
    private bool RegisterMessages2()
    {
        // Each registration keys the handler by message type with this instance as recipient,
        // which is what lets Unregister<T>(this) remove it later.
        this.messenger.Value.Register<RefreshRequestedMessage>(
            this,
            this.OnItemTappedAsync);

        this.messenger.Value.Register<MembershipChangedMessage2>(
            this,
            this.OnSessionEnded);

        this.messenger.Value.Register<AuthorityChangedMessage>(
            this,
            this.OnViewDisappearingAsync);

        this.messenger.Value.Register<PaymentUpdatedMessage>(
            this,
            this.OnShareRequested);

        this.messenger.Value.Register<RawMessage>(
            this,
            this.OnNavigating);

        this.messenger.Value.Register<ChatMessage>(
            this,
            this.OnViewAppearingAsync);

        this.messenger.Value.Register<AlertRemovedMessage>(
            this,
            this.OnHomeItemRemoved);
        // Always returns true, because no step here reports failure.
        return true;
    }

    /// <summary>
    /// Unregister from all messages.
    /// </summary>
    private void UnregisterMessages2()
    {
        // Unregisters eleven message types, which include all seven registered in
        // RegisterMessages2.
        this.messenger.Value.Unregister<RefreshRequestedMessage>(this);
        this.messenger.Value.Unregister<MembershipChangedMessage2>(this);
        this.messenger.Value.Unregister<ProviderSelectedMessage>(this);
        this.messenger.Value.Unregister<AccountLinkedMessage>(this);
        this.messenger.Value.Unregister<AuthorityChangedMessage>(this);
        this.messenger.Value.Unregister<ClaimsUpdatedMessage>(this);
        this.messenger.Value.Unregister<PaymentUpdatedMessage>(this);
        this.messenger.Value.Unregister<RawMessage>(this);
        this.messenger.Value.Unregister<HomeItemsChangedMessage>(this);
        this.messenger.Value.Unregister<ChatMessage>(this);
        this.messenger.Value.Unregister<AlertRemovedMessage>(this);
    }

    /// <summary>
    /// Log an event to the analytics service.
    /// </summary>
    /// <param name="eventName">The name of the event.</param>
    /// <param name="dictionary">An optional dictionary of event parameters.</param>
    private void LogEvent(string eventName, params KeyValuePair<string, string>[] dictionary)
    {
        this.coverStateSource.Value.LogEvent(eventName, dictionary, false, false, null);
    }

    /// <summary>
    /// Clears the cover details and cancels pending work.
    /// </summary>
    private Task ResetCoverState()
    {
        this.CoverPackage = null;
        this.MembershipNumber = null;
        // default resets the flag to false, while the nullable properties are set to null.
        this.IsPayByPayrollDeduction = default;
        this.LifetimeHealthCover = null;
        this.CoverExpires = null;
        this.MembershipType = null;
        this.GovernmentRebate = null;
        this.AgeBasedDiscount = null;
        this.HospitalCover = null;
        this.MemberSince = null;
        this.PremiumFrequencyText = null;
        this.ExtrasCover = null;
        this.LastPayment = null;
        this.Premium = null;

        // Cancel only signals the token sources; they are neither disposed nor replaced here.
        if (this.activationCancellation != null)
        {
            this.activationCancellation.Cancel();
        }

        if (this.coverCancellation != null)
        {
            this.coverCancellation.Cancel();
        }

        // All the work is synchronous, so an already completed task is returned.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Method which populate cover stuff.
    /// </summary>
    /// <param name="membership">The membership details.</param>
    /// <param name="coverType">The cover type.</param>
    private Task ApplyCover(MembershipInfo membership, CoverType coverType)
    {
        // A null membership leaves every property as it was, so earlier values stay on screen.
        if (membership == null)
        {
            return Task.CompletedTask;
        }

        this.GreetingName = GreetingNameFormatter.GetName(membership.LoggedInPerson);
        // The greeting depends only on the local hour, from 0 to 23, at the time of the call.
        this.GreetingMessage = StringExtensions2.GetGreeting(DateTime.Now.Hour);
        this.MembershipNumber = membership.MembershipId;
        // A missing packaged-product flag counts as false.
        this.IsPackagedProduct = membership.IsPackagedProduct ?? false;
        this.CoverType = coverType;

        var cover = membership.Cover;

        // When Cover is null, only the greeting, membership number, packaged flag and cover type
        // change, and the cover fields keep their prior values.
        if (cover != null)
        {
            var coverProduct = cover.ProductDetailsForCover;
            if (coverProduct != null)
            {
                this.HospitalCover = coverProduct.HospitalProduct;
                this.ExtrasCover = coverProduct.AncillaryProduct;
                var hospitalProduct = coverProduct.HospitalProduct;
                this.HospitalCoverDescription = hospitalProduct?.CoverDescription;
                var ancillaryProduct = coverProduct.AncillaryProduct;
                this.AncillaryCoverDescription = ancillaryProduct?.CoverDescription;
            }
            else
            {
                // These are cleared so that product details from an earlier membership are not
                // shown for a cover that has none.
                this.HospitalCover = null;
                this.ExtrasCover = null;
                this.HospitalCoverDescription = null;
                this.AncillaryCoverDescription = null;
            }

            this.MemberSince = MembershipExtensions.GetValidMembershipStartDate(cover);
            this.CoverPackage = cover.PackageName;
            this.MembershipType = MembershipExtensions.GetFamilyTypeDisplayText(cover);
            this.IsOvcUser = cover.IsOverseasVisitor;
            this.IsHospitalOnlyCover = MembershipExtensions.IsHospitalOnlyCover(cover);
            this.IsOshcUser = cover.IsOverseasStudent;

            // The null-conditional also treats a missing ProductDetailsForCover as having no
            // ancillary product. So an overseas cover with no product details counts as
            // hospital-only overseas cover.
            if (MembershipExtensions.IsOverseasCover(cover) && cover.ProductDetailsForCover?.AncillaryProduct == null)
            {
                this.IsHospitalOnlyOverseasCover = true;
            }
            else
            {
                this.IsHospitalOnlyOverseasCover = false;
            }

            this.LifetimeHealthCover = cover.LifeTimeHealthCover;
            this.AgeBasedDiscount = cover.TotalAgeBasedDiscountRate;
            this.GovernmentRebate = cover.Rebate;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Method which populate cover  bills stuff.
    /// </summary>
    /// <param name="bill">The payment details.</param>
    private Task ApplyPremiumDetailsAsync(CoverPremiumDetails bill)
    {
        // A null bill leaves the premium, expiry and payment fields unchanged.
        if (bill == null)
        {
            return Task.CompletedTask;
        }

        this.CoverExpires = PaymentDateHelper.CoverExpiresDate(bill);
        this.PremiumFrequencyText = PaymentDateHelper.GetPremiumFrequency(bill);
        this.Premium = bill.Premium;
        this.LastPayment = PaymentDateHelper.GetPaymentDate(bill);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Method responsible to close amber and red alert
    /// </summary>
    /// <param name="message">AlertRemovedMessage message</param>
    private void OnHomeItemRemoved(object recipient, AlertRemovedMessage message)
    {
        var homeScreenItem = message.HomeScreenItem;

        if (homeScreenItem == null)
        {
            return;
        }

        // Without this guard, a repeated removal message for the same item would decrement a
        // counter a second time.
        if (!this.HomeScreenItems.Contains(homeScreenItem))
        {
            return;
        }

        this.HomeScreenItems.Remove(homeScreenItem);

        // Each removal decrements exactly one counter, urgent or other, so the two counts together
        // keep matching the items removed.
        if (homeScreenItem.ItemType == HomeScreenItemType.Urgent)
        {
            this.urgentItemCount--;
        }
        else
        {
            this.otherItemCount--;
        }

        if (homeScreenItem.Id != null)
        {
            // The key joins the prefix with the item id; for example Id 42 gives "HideTile42". The
            // returned task is discarded, so the handler returns without waiting for the save to
            // finish.
            this.secureKeyStore.Value.SaveDateTimeAsync($"HideTile{homeScreenItem.Id}", DateTime.UtcNow);
        }
    }
}
