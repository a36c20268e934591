namespace App.Claims;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using my_bravavel.Constants;
using MyBravavel.Model;

/// <summary>
/// Payment arrears service.
/// </summary>
internal sealed partial class PaymentArrearsService : CoverMembershipService, IDisposable
{
    /// <summary>
    /// The load lock.
    /// </summary>
    readonly SemaphoreSlim loadLock = new(1);

    readonly Lazy<IPaymentApi> paymentApi;
    readonly Lazy<MembershipService> lazyProfileService;
    readonly Lazy<ICacheService> lazyDateService;
    readonly Lazy<IRemoteConfiguration> lazyCustomerService;
    readonly Lazy<ISiblingTokenIssuer> lazyDirectDebitService;
    readonly Lazy<IExtendedDialogService> lazyFrequencyService;
    readonly Lazy<IAnalyticsTracker> lazyPaymentRepository;
    readonly Lazy<ISharedMessenger> lazyMessenger;

    CancellationTokenSource cancelPaymentDetails = new();
    CancellationTokenSource bankDetailsCts = new();
    CancellationTokenSource arrearsCts = new();
    CancellationTokenSource cancelPaymentFeature = new();
    CancellationTokenSource cancelFrequencyDetails = new();
    CancellationTokenSource cancelCatchupCalculator = new();
    CancellationTokenSource cancelDirectDebitProcessing = new();
    CancellationTokenSource cancelOneOffPayment = new();
    CancellationTokenSource cancelAddCreditCard = new();
    CancellationTokenSource cancelDirectDebitChecks = new();

    PaymentDetails3 cachedPaymentDetails = null!;

    PaymentDetails2 arrearsInfo = null!;

    ScheduledPaymentAmount[] cachedFrequencyDetails = null!;

    /// <summary>
    /// Initializes a new instance of the <see cref="PaymentArrearsService" /> class.
    /// </summary>
    /// <param name="paymentApi">The payment api.</param>
    /// <param name="profileService">The membership service.</param>
    /// <param name="dateService">The cache service.</param>
    /// <param name="customerService">The remote configuration.</param>
    /// <param name="directDebitService">The sibling token issuer.</param>
    /// <param name="frequencyService">The dialog service.</param>
    /// <param name="paymentRepository">The analytics tracker.</param>
    /// <param name="messenger">The shared messenger.</param>
    public PaymentArrearsService(
        Lazy<IPaymentApi> paymentApi,
        Lazy<MembershipService> profileService,
        Lazy<ICacheService> dateService,
        Lazy<IRemoteConfiguration> customerService,
        Lazy<ISiblingTokenIssuer> directDebitService,
        Lazy<IExtendedDialogService> frequencyService,
        Lazy<IAnalyticsTracker> paymentRepository,
        Lazy<ISharedMessenger> messenger)
    {
        this.paymentApi = paymentApi;
        lazyProfileService = profileService;
        lazyCustomerService = customerService;
        lazyDirectDebitService = directDebitService;
        lazyDateService = dateService;
        lazyFrequencyService = frequencyService;
        lazyPaymentRepository = paymentRepository;
        lazyMessenger = messenger;

        // Both registrations use this instance as the recipient. Dispose and the finalizer undo
        // them through UnregisterMessages.
        lazyMessenger.Value.Register<RefreshRequestedMessage>(this, OnPaymentsUpdated);
        lazyMessenger.Value.Register<AuthorityChangedMessage>(this, OnPaymentsCleared);

        // The lock has a count of 1 and is taken on the constructing thread before warm-up starts
        // on the thread pool. Any later Wait on loadLock blocks until it is released.
        loadLock.Wait();
        _ = Task.Run(WarmUpCacheAsync);
    }

    /// <summary>
    /// The finalizer lets the registrations be dropped even when Dispose is never called.
    /// </summary>
    ~PaymentArrearsService()
    {
        UnregisterMessages();
    }

    /// <summary>
    /// Releases the message registrations.
    /// </summary>
    public void Dispose()
    {
        UnregisterMessages();
        // The registrations are already released here, so the finalizer need not run again.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gets the current payment details.
    /// </summary>
    /// <returns></returns>
    public async Task<PaymentDetails3?> GetCurrentPaymentDetailsAsync()
    {
        // The ??= recreates the token source if it has been set to null, so the call always gets a
        // live token.
        cancelPaymentFeature ??= new CancellationTokenSource();
        return await paymentApi.Value.GetCurrentPaymentDetailsAsync(MemberNumber, cancelPaymentFeature.Token);
    }

    /// <summary>
    /// Gets the current direct debit details.
    /// </summary>
    /// <returns></returns>
    public async Task<PaymentDetails2?> GetCurrentDirectDebitDetailsAsync()
    {
        arrearsCts ??= new CancellationTokenSource();
        return await paymentApi.Value.GetCurrentDirectDebitDetailsAsync(MemberNumber, PersonNumber, arrearsCts.Token);
    }

    /// <summary>
    /// Determines whether [has direct debit setup].
    /// </summary>
    /// <returns>
    /// A boolean to confirm if hassetup or not.
    /// </returns>
    public bool HasDirectDebitSetup()
    {
        // This needs the cached plan to be DirectDebit and at least one payment method on the
        // cached debit details. With a null cache or no method, it returns false.
        if (cachedPaymentDetails?.PaymentOption != PaymentOption.DirectDebit)
        {
            return false;
        }

        if (arrearsInfo?.BankAccount != null
            || arrearsInfo?.CreditCard != null
            || arrearsInfo?.PayPal != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the maximum of months for next payment date selection.
    /// </summary>
    /// <value>
    /// The maximum selectable months.
    /// </value>
    public int MaximumSelectableMonths => 14;

    /// <summary>
    /// Gets the pending transactions.
    /// </summary>
    /// <returns>
    /// A list of transactions.
    /// </returns>
    public async Task<StatusResponse[]> GetPendingSinglePaymentTransactionsAsync2()
    {
        cancelCatchupCalculator ??= new CancellationTokenSource();
        return await paymentApi.Value.GetPendingSinglePaymentTransactionsAsync(MemberNumber, cancelCatchupCalculator.Token);
    }

    /// <summary>
    /// Gets the user current payment option details async.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    /// The current payment details.
    /// </returns>
    public async Task<PaymentDetails3?> GetCurrentPaymentDetailsAsync2(CancellationToken cancellationToken)
    {
        cancelDirectDebitProcessing ??= new CancellationTokenSource();
        // The call stops if either the caller's token or this service's token source is cancelled.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancelDirectDebitProcessing.Token);
        PaymentDetails3? data = null;
        try
        {
            data = await paymentApi.Value.GetCurrentPaymentDetailsAsync(MemberNumber, cts.Token);
        }
        catch (TaskCanceledException ex)
        {
            // A TaskCanceledException while neither token is cancelled is swallowed, and the
            // method returns null. One that comes from a cancelled token is rethrown.
            if (cts.IsCancellationRequested)
                throw ex;
        }

        return data;
    }

    /// <summary>
    /// Gets the user current direct debit details async.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    /// The current direct debit details.
    /// </returns>
    public async Task<PaymentDetails2?> GetCurrentDirectDebitDetailsAsync2(CancellationToken cancellationToken)
    {
        cancelOneOffPayment ??= new CancellationTokenSource();
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancelOneOffPayment.Token);
        PaymentDetails2? data = null;
        try
        {
            data = await paymentApi.Value.GetCurrentDirectDebitDetailsAsync(MemberNumber, PersonNumber, cts.Token);
        }
        catch (TaskCanceledException ex)
        {
            if (cts.IsCancellationRequested)
                throw ex;
        }

        return data;
    }

    /// <summary>
    /// Determines whether [is payment feature on asynchronous].
    /// </summary>
    /// <returns>
    /// true if [is payment feature on asynchronous]; otherwise, false.
    /// </returns>
    public async Task<bool> IsPaymentFeatureOnAsync()
    {
        var result = await IsPaymentFeatureOnAsync2();

        return result;
    }

    /// <summary>
    /// Gets the payment frequency details.
    /// </summary>
    /// <returns>
    /// The list of available frequencies.
    /// </returns>
    public async Task<ScheduledPaymentAmount[]> GetPaymentFrequencyDetailsAsync()
    {
        var result = await GetPaymentFrequencyDetailsAsync(false);

        return result;
    }

    /// <summary>
    /// Gets the payment frequency details.
    /// </summary>
    /// <param name="forceSync">Whether we want to force the refresh.</param>
    /// <returns>
    /// The list of available frequencies.
    /// </returns>
    async Task<ScheduledPaymentAmount[]> GetPaymentFrequencyDetailsAsync(bool forceSync)
    {
        cancelFrequencyDetails ??= new CancellationTokenSource();
        // The cached array is reused until forceSync is set. An empty array counts as cached,
        // because only null triggers a fetch.
        if (!forceSync && cachedFrequencyDetails != null)
            return cachedFrequencyDetails;
        cachedFrequencyDetails = await paymentApi.Value.GetPaymentFrequencyDetailsAsync(new PaymentFrequencyOptions { MembershipId = MemberNumber, PaymentFrequencies = GetAvailableFrequencies() }, cancelFrequencyDetails.Token);

        return cachedFrequencyDetails;
    }

    /// <summary>
    /// Gets the catchup details.
    /// </summary>
    /// <param name="nextPayment">The next payment.</param>
    /// <param name="referenceDate">The reference date.</param>
    /// <returns>
    /// The catchup information.
    /// </returns>
    public async Task<CatchUpBalance?> GetCatchupPaymentCalculatorAsync(DateTime nextPayment, DateTime referenceDate)
    {
        // Only the service's own token can cancel this call, because it is linked to
        // CancellationToken.None.
        var cts = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken.None, cancelAddCreditCard.Token);
        CatchUpBalance? data;
        try
        {
            data = await paymentApi.Value.CatchupPaymentCalculatorAsync(MemberNumber, new PaymentDateChange { CatchupPaymentDate = nextPayment, NewScheduledPaymentDate = referenceDate }, cts.Token);
        }
        catch (TaskCanceledException ex)
        {
            // On any cancellation the cache is warmed first, then the exception is rethrown if it
            // was a requested cancellation. Otherwise an empty CatchUpBalance is returned instead
            // of null.
            await WarmUpCacheAsync();
            if (cts.IsCancellationRequested)
                throw ex;
            data = new CatchUpBalance();
        }

        return data;
    }

    /// <summary>
    /// Maps the direct debit details.
    /// </summary>
    /// <param name="applicationId">The application identifier.</param>
    /// <param name="bankAccount">The bank account details.</param>
    /// <param name="frequencyType">Type of the frequency.</param>
    /// <param name="nextPayment">The next payment.</param>
    /// <param name="lastPaymentDob">The last payment dob.</param>
    /// <param name="amount">The amount.</param>
    /// <returns>
    /// A list of direct debit process option.
    /// </returns>
    public async Task<PaymentResponse> ProcessDirectDebitDetailsAsync(
        long applicationId,
        BankAccountDetails bankAccount,
        PaymentFrequencyType frequencyType,
        DateTime nextPayment,
        int? lastPaymentDob,
        int? amount)
    {
        // A null bankAccount sends null bank details. A null amount is sent as 0, and nextPayment
        // goes in as the selected date.
        var requestDetails = new DirectDebitRequestDetails()
        {
            ApplicationId = applicationId,
            BankAccountDetails = bankAccount != null
                ? new BankAccountDetails
                {
                    AccountName = bankAccount.AccountName,
                    AccountNumber = bankAccount.AccountNumber,
                    BsbNumber = bankAccount.BsbNumber,
                    DirectDebitAmount = amount == null ? 0 : amount.Value,
                    SelectedDate = nextPayment,
                }
                : null,
            FrequencyType = frequencyType,
            LastPaymentDetails = lastPaymentDob != null
                ? new LastPaymentDetails
                {
                    LastPaymentDate = lastPaymentDob.Value,
                }
                : null,
        };
        var result = await paymentApi.Value.ProcessDirectDebitDetailsAsync(new DirectDebitProcessRequest
        {
            ApplicationId = applicationId,
            PaymentOption = (int)PaymentOption.DirectDebit,
            ProcessOption = (int)PaymentProcessOption.NewDDProcess,
            DirectDebitRequestDetails = requestDetails,
        });

        return result;
    }

    /// <summary>
    /// Processes the one off payment asynchronous.
    /// </summary>
    /// <param name="applicationId">The application identifier.</param>
    /// <param name="newAmount">The amount.</param>
    /// <param name="nextPaymentDate">The payment DOB.</param>
    /// <param name="paymentMethodType">Type of the payment.</param>
    /// <param name="paymentReferenceNumber">The payment reference number.</param>
    /// <param name="transactionId">The transaction id.</param>
    /// <returns>
    /// The payment status.
    /// </returns>
    public async Task<PaymentStatusResponse> ProcessOneOffPaymentAsync2(
        long applicationId,
        decimal newAmount,
        DateTime nextPaymentDate,
        BankAccountDetails paymentMethodType,
        int? paymentReferenceNumber,
        int? transactionId)
    {
        // The type starts as BankAccount and stays so when neither an account number nor a card
        // number is given. In that case no method details are attached.
        var requestDetails = new OneOffPaymentDetailsRequest()
        {
            Amount = newAmount,
            PaymentDate = nextPaymentDate.ToString(@"dd-MM-yyyy"),
            PaymentMethodType = (int)PaymentType.BankAccount,
            PaymentReferenceNumber = paymentReferenceNumber,
            TransactionId = transactionId,
        };
        // An account number takes priority, so a card is used only when no account number is
        // present.
        if (paymentMethodType?.AccountNumber != null)
        {
            requestDetails.PaymentMethodType = (int)PaymentType.BankAccount;
            requestDetails.BankAccountDetails = new BankAccountDetails
            {
                DirectDebitAmount = paymentMethodType.DirectDebitAmount,
                SelectedDate = paymentMethodType.SelectedDate,
                AccountNumber = paymentMethodType.AccountNumber,
                AccountName = paymentMethodType.AccountName,
                BsbNumber = paymentMethodType.BsbNumber,
            };
        }
        else if (paymentMethodType?.CardNumber != null)
        {
            requestDetails.PaymentMethodType = (int)PaymentType.CreditCard;
            requestDetails.CardDetails = new CreditCardDetails
            {
                CardNumber = paymentMethodType.CardNumber,
                CardType = paymentMethodType.CardType,
                CardExpiry = paymentMethodType.CardExpiry,
                CardHolderName = paymentMethodType.CardHolderName,
                CardToken = paymentMethodType.CardToken,
            };
        }

        var result = await paymentApi.Value.ProcessOneOffPaymentAsync(new OneOffPaymentRequest
        {
            ApplicationId = applicationId,
            PaymentOption = (int)PaymentOption.OneOffPayment,
            OneOffPaymentDetailsRequest = requestDetails,
        });

        return result;
    }

    /// <summary>
    /// Adds the new credit card asynchronous.
    /// </summary>
    /// <param name="applicationId">The application identifier.</param>
    /// <param name="membershipIndividualPartyAccountId">The membership individual party identifier.</param>
    /// <param name="number">The credit card number.</param>
    /// <param name="holderName">The credit card holder name.</param>
    /// <returns>
    /// The added credit card.
    /// </returns>
    public async Task<CreditCard> AddNewCreditCardAsync2(
        long applicationId,
        long? membershipIndividualPartyAccountId,
        string number,
        string holderName)
    {
        // Type, expiry, billing address and provider go out as empty or 0. Only party, number and
        // holder name come from the caller.
        var cardDetails = new CreditCardRequestDetails
        {
            PartyAccountId = membershipIndividualPartyAccountId,
            CardNumber = number,
            CardType = string.Empty,
            CardExpiry = string.Empty,
            BillingAddressId = 0,
            CardHolderName = holderName,
            ProviderId = 0,
        };
        var result = await paymentApi.Value.AddNewCreditCardAsync(new AddCreditCardRequest
        {
            ApplicationId = applicationId,
            PaymentOption = (int)PaymentOption.DirectDebit,
            ProcessOption = (int)PaymentProcessOption.NewDDProcess,
            CreditCardRequestDetails = cardDetails,
        });

        return result;
    }

    /// <summary>
    /// Checks the DD has changes.
    /// </summary>
    /// <returns>
    /// True or False.
    /// </returns>
    public async Task<bool> CheckUserDirectDebitDetailsAsync()
    {
        // This returns true whenever the fetch completes. A failed fetch throws instead of
        // returning false.
        await GetCurrentDirectDebitDetailsAsync();
        return true;
    }

    /// <summary>
    /// Checks the DD has changes.
    /// </summary>
    /// <returns>
    /// True or False.
    /// </returns>
    public async Task<bool> CheckUserDirectDebitDateInBetweenToday()
    {
        var currentDDDetails = await GetCurrentDirectDebitDetailsAsync();
        // This returns false when the details or the bank account is missing.
        if (currentDDDetails is not { BankAccount: not null })
            return false;

        // SpecifyKind relabels the stored value as UTC without shifting it, and the result is
        // compared to the current UTC time.
        var selectedDateAsUtc = DateTime.SpecifyKind(currentDDDetails.BankAccount.SelectedDate, DateTimeKind.Utc);
        return selectedDateAsUtc < DateTime.UtcNow;
    }

    /// <summary>
    /// Checks if the next direct debit date is in the past and should be moved to the future.
    /// This happens when DPT has taken place.
    /// </summary>
    /// <returns>
    /// True or False.
    /// </returns>
    public async Task<bool> CheckUserDirectDebitDateIsInFutureAsync(bool forceSync = false)
    {
        var paymentFrequencyDetails = await GetPaymentFrequencyDetailsAsync(forceSync);

        // This is true if any frequency amount has a monthly value of zero or less. An empty array
        // gives false.
        return paymentFrequencyDetails.Any(x => x.PaymentFrequencyAmounts.Any(y => y.FrequencyMonthly <= 0));
    }

    /// <summary>
    /// Checks the DPT date has a past date and the next DD date is a future date.
    /// </summary>
    /// <returns>
    /// True and False.
    /// </returns>
    public async Task<bool> CheckDptDateInPastAndNextDdDateInFutureAsync()
    {
        var currentPaymentDetail = await GetCurrentPaymentDetailsAsync();
        var currentDDDetails = await GetCurrentDirectDebitDetailsAsync();

        // A missing third-transaction date gives false before the debit details are checked.
        if (currentPaymentDetail?.DirectDebitThirdTransactionDate == null)
            return false;

        var dptDateAsUtc = DateTime.SpecifyKind(currentPaymentDetail.DirectDebitThirdTransactionDate.Value, DateTimeKind.Utc);

        if (currentDDDetails?.BankAccount?.SelectedDate == null)
            return false;

        var currentDDSelectedDateAsUtc = DateTime.SpecifyKind(currentDDDetails.BankAccount.SelectedDate, DateTimeKind.Utc);

        // The third-transaction date must be strictly in the past. The selected date may be now or
        // later.
        return dptDateAsUtc < DateTime.UtcNow && currentDDSelectedDateAsUtc >= DateTime.UtcNow;
    }

    /// <summary>
    /// Assigns the direct debit dates.
    /// </summary>
    /// <returns>
    /// Direct debit dates.
    /// </returns>
    public async Task<DatePickerState?> AssignDirectDebitDatesAsync()
    {
        // Two schedules share one shape. The DPT branch puts the second payment 10 days after
        // PaymentDate. The other branch puts it 28 days after. Every later payment follows 28 days
        // on from the one before.
        if (await CheckDptDateInPastAndNextDdDateInFutureAsync())
        {
            // new logic of DPT
            var currentPaymentDetail = await GetCurrentPaymentDetailsAsync();
            var currentDDDetails = await GetCurrentDirectDebitDetailsAsync();

            // Only the day number is added here. If the sum runs past the month's end, new
            // DateTime throws and the catch rolls the date into the next month.
            var payment2RelativeToPayment1 = currentPaymentDetail.PaymentDate.Value.Day + 10;

            DateTime payment2;
            try
            {
                payment2 = new DateTime(
                    currentPaymentDetail.PaymentDate.Value.Year,
                    currentPaymentDetail.PaymentDate.Value.Month,
                    payment2RelativeToPayment1);
            }
            catch
            {
                // Worked number: PaymentDate 25 Jan 2023 gives day 35, which throws. January has
                // 31 days, so 10 - (31 - 25) = 4, which gives 4 Feb.
                // payment2RelativeToPayment1 keeps the rolled value, so payment3 starts from 4 +
                // 28.
                var nextMonth = currentPaymentDetail.PaymentDate.Value.AddMonths(1);
                payment2RelativeToPayment1 = 10 - (DateTime.DaysInMonth(currentPaymentDetail.PaymentDate.Value.Year, currentPaymentDetail.PaymentDate.Value.Month) -
                                                   currentPaymentDetail.PaymentDate.Value.Day);
                payment2 = new DateTime(nextMonth.Year, nextMonth.Month, payment2RelativeToPayment1);
            }

            var payment3RelativeToPayment2 = payment2RelativeToPayment1 + 28;

            DateTime payment3;
            try
            {
                payment3 = new DateTime(payment2.Year, payment2.Month, payment3RelativeToPayment2);
            }
            catch
            {
                // Worked number: payment2 on 7 Feb 2023 gives day 35 for February, which throws.
                // February has 28 days, so 28 - (28 - 7) = 7, which gives 7 Mar.
                var nextMonth = payment2.AddMonths(1);
                payment3RelativeToPayment2 = 28 - (DateTime.DaysInMonth(payment2.Year, payment2.Month) -
                                                   payment2.Day);
                payment3 = new DateTime(nextMonth.Year, nextMonth.Month, payment3RelativeToPayment2);
            }

            var payment4RelativeToPayment3 = payment3RelativeToPayment2 + 28;

            DateTime payment4;
            try
            {
                payment4 = new DateTime(payment3.Year, payment3.Month, payment4RelativeToPayment3);
            }
            catch
            {
                var nextMonth = payment3.AddMonths(1);
                payment4RelativeToPayment3 = 28 - (DateTime.DaysInMonth(payment3.Year, payment3.Month) -
                                                   payment3.Day);
                payment4 = new DateTime(nextMonth.Year, nextMonth.Month, payment4RelativeToPayment3);
            }

            // The 10 days added on both sides cancel out, so each difference is the payment date
            // minus the current selected date.
            var payment2DateDiff = payment2.Date.AddDays(10) - currentDDDetails.BankAccount.SelectedDate.AddDays(10);
            var payment3DateDiff = payment3.Date.AddDays(10) - currentDDDetails.BankAccount.SelectedDate.AddDays(10);
            var payment4DateDiff = payment4.Date.AddDays(10) - currentDDDetails.BankAccount.SelectedDate.AddDays(10);
            // % and * bind before -, so this is TotalDays - (Days % 7) * 2. Worked number: a
            // 20-day gap gives 20 - 6 * 2 = 8. The same counter is carried through all three loops
            // below, so a shift made for payment2 also raises the later ones.
            var weekDaysDiff = (int)payment2DateDiff.TotalDays - payment2DateDiff.Days % 7 * 2;

            // The check is made on payment2 + 10 days, so the weekend or holiday rule applies to
            // the date 10 days on.
            while (true)
            {
                // move DD payment due weekend and public holiday
                if (payment2.Date.AddDays(10).IsWeekend() || payment2.Date.AddDays(10).IsBankHoliday())
                {
                    payment2 = payment2.AddDays(1);
                    weekDaysDiff += 1;
                    // Once a loop has moved a date, its difference is replaced by the counter, not
                    // added to the earlier gap.
                    payment2DateDiff = new TimeSpan(weekDaysDiff, 0, 0, 0);
                }
                else
                {
                    break;
                }
            }

            while (true)
            {
                // move DD payment due weekend and public holiday
                if (payment3.Date.AddDays(10).IsWeekend() || payment3.Date.AddDays(10).IsBankHoliday())
                {
                    payment3 = payment3.AddDays(1);
                    weekDaysDiff += 1;
                    payment3DateDiff = new TimeSpan(weekDaysDiff, 0, 0, 0);
                }
                else
                {
                    break;
                }
            }

            while (true)
            {
                // move DD payment due weekend and public holiday
                if (payment4.Date.AddDays(10).IsWeekend() || payment4.Date.AddDays(10).IsBankHoliday())
                {
                    payment4 = payment4.AddDays(1);
                    weekDaysDiff += 1;
                    payment4DateDiff = new TimeSpan(weekDaysDiff, 0, 0, 0);
                }
                else
                {
                    break;
                }
            }

            var assignedDates = new DatePickerState
            {
                Payment2Date = payment2.Date.AddDays(payment2DateDiff.Days).AddDays(-10),
                Payment3Date = payment3.Date.AddDays(payment3DateDiff.Days).AddDays(-10),
                Payment4Date = payment4.Date.AddDays(payment4DateDiff.Days).AddDays(-10),
            };

            return assignedDates;
        }
        else
        {
            // bau logic of DPT
            var currentPaymentDetail = await GetCurrentPaymentDetailsAsync();
            var currentDDDetails = await GetCurrentDirectDebitDetailsAsync();

            // The DPT check also lands here when the plan or the bank debit is missing; with no payment
            // date or selected date to start from, no dates are given.
            if (currentPaymentDetail?.PaymentDate == null || currentDDDetails?.BankAccount == null)
                return null;

            // This is the ordinary schedule, with the second payment 28 days after PaymentDate.
            var payment2RelativeToPayment1 = currentPaymentDetail.PaymentDate.Value.Day + 28;

            DateTime payment2;
            try
            {
                payment2 = new DateTime(
                    currentPaymentDetail.PaymentDate.Value.Year,
                    currentPaymentDetail.PaymentDate.Value.Month,
                    payment2RelativeToPayment1);
            }
            catch
            {
                // Worked number: 20 Jan 2023 gives day 48, which throws. January has 31 days, so
                // 28 - (31 - 20) = 17, which gives 17 Feb.
                var nextMonth = currentPaymentDetail.PaymentDate.Value.AddMonths(1);
                payment2RelativeToPayment1 = 28 - (DateTime.DaysInMonth(currentPaymentDetail.PaymentDate.Value.Year, currentPaymentDetail.PaymentDate.Value.Month) -
                                                   currentPaymentDetail.PaymentDate.Value.Day);
                payment2 = new DateTime(nextMonth.Year, nextMonth.Month, payment2RelativeToPayment1);
            }

            var payment3RelativeToPayment2 = payment2RelativeToPayment1 + 28;

            DateTime payment3;
            try
            {
                payment3 = new DateTime(payment2.Year, payment2.Month, payment3RelativeToPayment2);
            }
            catch
            {
                var nextMonth = payment2.AddMonths(1);
                payment3RelativeToPayment2 = 28 - (DateTime.DaysInMonth(payment2.Year, payment2.Month) -
                                                   payment2.Day);
                payment3 = new DateTime(nextMonth.Year, nextMonth.Month, payment3RelativeToPayment2);
            }

            var payment4RelativeToPayment3 = payment3RelativeToPayment2 + 28;

            DateTime payment4;
            try
            {
                payment4 = new DateTime(payment3.Year, payment3.Month, payment4RelativeToPayment3);
            }
            catch
            {
                var nextMonth = payment3.AddMonths(1);
                payment4RelativeToPayment3 = 28 - (DateTime.DaysInMonth(payment3.Year, payment3.Month) -
                                                   payment3.Day);
                payment4 = new DateTime(nextMonth.Year, nextMonth.Month, payment4RelativeToPayment3);
            }

            // These differences are taken with no offset, unlike the DPT branch.
            var payment2DateDiff = payment2.Date - currentDDDetails.BankAccount.SelectedDate;
            var payment3DateDiff = payment3.Date - currentDDDetails.BankAccount.SelectedDate;
            var payment4DateDiff = payment4.Date - currentDDDetails.BankAccount.SelectedDate;
            var weekDaysDiff = (int)payment2DateDiff.TotalDays - payment2DateDiff.Days % 7 * 2;

            while (true)
            {
                // move DD payment due weekend and public holiday
                if (payment2.Date.IsWeekend() || payment2.Date.IsBankHoliday())
                {
                    payment2 = payment2.AddDays(1);
                    weekDaysDiff += 1;
                    payment2DateDiff = new TimeSpan(weekDaysDiff, 0, 0, 0);
                }
                else if (payment2.Date == currentDDDetails.BankAccount.SelectedDate)
                {
                    payment2DateDiff = TimeSpan.Zero;
                    payment3DateDiff += new TimeSpan(28, 0, 0, 0);
                    payment4DateDiff += new TimeSpan(56, 0, 0, 0);
                    break;
                }
                else
                {
                    break;
                }
            }

            while (true)
            {
                // move DD payment due weekend and public holiday
                if (payment3.Date.IsWeekend() || payment3.Date.IsBankHoliday())
                {
                    payment3 = payment3.AddDays(1);
                    weekDaysDiff += 1;
                    payment3DateDiff = new TimeSpan(weekDaysDiff, 0, 0, 0);
                }
                else
                {
                    break;
                }
            }

            while (true)
            {
                // move DD payment due weekend and public holiday
                if (payment4.Date.IsWeekend() || payment4.Date.IsBankHoliday())
                {
                    payment4 = payment4.AddDays(1);
                    weekDaysDiff += 1;
                    payment4DateDiff = new TimeSpan(weekDaysDiff, 0, 0, 0);
                }
                else
                {
                    break;
                }
            }

            // Each payment date already lies its difference from the selected date on (a moved one
            // with its moves), so the difference is not added to it again.
            var assignedDates = new DatePickerState
            {
                Payment2Date = payment2.Date,
                Payment3Date = payment3.Date,
                Payment4Date = payment4.Date,
            };

            return assignedDates;
        }
    }
}
