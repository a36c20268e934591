namespace App.Claims;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

internal sealed partial class PaymentArrearsService : CoverMembershipService, IDisposable
{
    /// <summary>
    /// Applies the arrears payment date range to the date selection.
    /// </summary>
    /// <param name="barrearsPaymentDate">Current selected arrears date, prevents overwriting users choice</param>
    /// <param name="blastDueDate">Last active member due date.</param>
    /// <param name="bnextDueDate">Next upcoming due date.</param>
    /// <param name="binternalView">Payment internal view.</param>
    private void ApplyDateRange(
        DateTime? barrearsPaymentDate,
        DateTime blastDueDate,
        DateTime? bnextDueDate,
        DatePickerState binternalView)
    {
        if (bnextDueDate >= blastDueDate)
        {
            // Lifted comparison: false when bnextDueDate is null, so Value is only read here when
            // a next due date exists.
            binternalView.SelectedDate = bnextDueDate.Value.Date;
        }

        // A null barrearsPaymentDate fails every branch below, leaving MinimumDate unchanged.
        if (barrearsPaymentDate > blastDueDate)
        {
            binternalView.MinimumDate = barrearsPaymentDate.Value.Date;
            // An arrears date later than the next due date wins over the selection made above;
            // returning keeps it from being touched again.
            if (barrearsPaymentDate != null && bnextDueDate != null && barrearsPaymentDate > bnextDueDate.Value)
            {
                binternalView.SelectedDate = barrearsPaymentDate.Value.Date;
                return;
            }
        }
        else if (barrearsPaymentDate == blastDueDate
                 && bnextDueDate != null && bnextDueDate == blastDueDate)
        {
            // When all three dates match, the last due date itself stays selectable.
            binternalView.MinimumDate = blastDueDate;
        }
        else if (barrearsPaymentDate < blastDueDate)
        {
            // An arrears date before the last due date is not offered; the earliest choice is the
            // day after, e.g. last due 10 March gives 11 March.
            binternalView.MinimumDate = blastDueDate.AddDays(1);
        }
    }

    /// <summary>
    /// Sets minimum arrears payment date.
    /// </summary>
    /// <param name="barrearsPaymentDate">Selected arrears date to prevent overwriting users choice.</param>
    /// <param name="bnewLastDueDate">New report due date from api call with default date</param>
    /// <param name="binternalView">Payment internal view.</param>
    /// <param name="bnextDueDate">Next upcoming due date.</param>
    private static void ApplyDateLimits(
        DateTime? barrearsPaymentDate,
        DateTime bnewLastDueDate,
        DateTime? bnextDueDate,
        DatePickerState binternalView)
    {
        // A null arrears date makes this false and falls through to the guarded update below.
        if (barrearsPaymentDate < bnewLastDueDate)
        {
            if (bnextDueDate != null && bnewLastDueDate <= bnextDueDate)
            {
                // Selected and minimum dates move together to the day after the new last due date,
                // so the selection is never below the minimum.
                binternalView.SelectedDate =
                    binternalView.MinimumDate = bnewLastDueDate.AddDays(1);
                return;
            }
        }

        // Update the date in the arrears date selector
        if (barrearsPaymentDate != null)
        {
            binternalView.SelectedDate = binternalView.MinimumDate = barrearsPaymentDate.Value.Date;
        }
    }

    /// <summary>
    /// Each source is cancelled before it is replaced, so requests still running under the old
    /// token stop and later ones get a fresh token.
    /// </summary>
    private Task CancelAndResetTokens()
    {
        this.cancelPaymentDetails?.Cancel();
        this.cancelPaymentDetails = new System.Threading.CancellationTokenSource();

        this.bankDetailsCts?.Cancel();
        this.bankDetailsCts = new System.Threading.CancellationTokenSource();

        this.arrearsCts?.Cancel();
        this.arrearsCts = new System.Threading.CancellationTokenSource();

        this.cancelPaymentFeature?.Cancel();
        this.cancelPaymentFeature = new System.Threading.CancellationTokenSource();

        // Cached results are cleared with the tokens so the next load fetches them again.
        this.cachedPaymentDetails = null!;
        this.arrearsInfo = null!;

        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Adds a new credit card from its secure token.
    /// </summary>
    /// <param name="membershipId">Membership id.</param>
    /// <param name="personId">Person id.</param>
    /// <param name="sttToken">Secure token of the card.</param>
    /// <param name="cardHolderName">Name of the card holder.</param>
    /// <returns>The added credit card details.</returns>
    public async Task<CreditCard> AddNewCreditCardAsync(
        long membershipId,
        long? personId,
        string sttToken,
        string cardHolderName)
    {
        // Starting a new add cancels any add still running, so only the latest request completes
        // normally.
        this.cancelAddCreditCard?.Cancel();
        this.cancelAddCreditCard = new System.Threading.CancellationTokenSource();

        var token = this.cancelAddCreditCard.Token;
        var request = new PaymentIdentity
        {
            MembershipId = membershipId,
            PersonId = personId,
            SttToken = sttToken,
            CardHolderName = cardHolderName,
        };

        return await this.paymentApi.Value.AddNewCreditCardAsync(request, token);
    }

    private void OnPaymentsUpdated(object? sender, RefreshRequestedMessage message)
    {
        if (message.IsRefreshRequired)
        {
            // The refresh runs off the caller's thread and is not awaited; its exceptions are not
            // observed here.
            _ = System.Threading.Tasks.Task.Run(this.RefreshPaymentInfoAsync);
        }
    }

    private void UnregisterMessages()
    {
        this.lazyMessenger.Value.Unregister<RefreshRequestedMessage>(this);
        this.lazyMessenger.Value.Unregister<AuthorityChangedMessage>(this);
        // The lock is disposed here, so nothing may take it after messages are unregistered.
        this.loadLock.Dispose();
    }

    private Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType[] GetAvailableFrequencies()
    {
        var types = Enum.GetValues(typeof(Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType)).Cast<Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType>().ToList();

        // Unknown and Weekly are removed from every enum value, leaving only frequencies a member
        // may choose.
        _ = types.Remove(Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Unknown);
        _ = types.Remove(Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Weekly);

        // We do not allow weekly
        return types.ToArray();
    }
}
