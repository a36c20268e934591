using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// Payment Details Service
    /// </summary>
    internal sealed partial class CentreRepository : IPaymentService, IDisposable
    {
        private readonly Lazy<IPaymentApi> paymentApi;
        private readonly Lazy<IMembershipSession> configurationProvider;
        private readonly Lazy<IConfigurationService> featureToggles;
        private readonly Lazy<ISiblingTokenIssuer> dateCalculator;
        private readonly Lazy<ICacheService2> transactionStore;
        private readonly Lazy<IUserFeedbackService> paymentRepository;
        private readonly Lazy<IAnalyticsService> analyticsTracker;
        private readonly Lazy<IMessenger> messenger;
        private PaymentDetails3 currentAccount;
        private PaymentDetails2 currentOption;
        private ScheduledPaymentAmount[] paymentFrequencies;
        /// <summary>
        /// The count of 1 makes the gate a mutual-exclusion lock. Unlike lock, a SemaphoreSlim is
        /// not tied to a thread, so it may be released on a different thread after an await.
        /// </summary>
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1); // Only way to lock in async calls
        private CancellationTokenSource bankCancelSource = new CancellationTokenSource();
        private CancellationTokenSource arrearsCancelSource = new CancellationTokenSource();
        private CancellationTokenSource cancelPendingTransactions = new CancellationTokenSource();
        private CancellationTokenSource cancelPaymentFeatureCheck = new CancellationTokenSource();
        private CancellationTokenSource cancelPaymentFrequencies = new CancellationTokenSource();
        private CancellationTokenSource cancelCatchupCalculation = new CancellationTokenSource();
        private CancellationTokenSource cancelDirectDebitProcessing = new CancellationTokenSource();
        private CancellationTokenSource cancelOneOffPayment = new CancellationTokenSource();
        private CancellationTokenSource cancelCreditCardAddition = new CancellationTokenSource();
        private CancellationTokenSource cancelDirectDebitChecks = new CancellationTokenSource();

        /// <summary>
        /// Initializes a new instance of the <see cref="CentreRepository"></see> class.
        /// </summary>
        /// <param name="paymentApi">Payment API</param>
        /// <param name="configurationProvider">Membership session</param>
        /// <param name="transactionStore">Cache service</param>
        /// <param name="featureToggles">Configuration service</param>
        /// <param name="dateCalculator">Sibling token issuer</param>
        /// <param name="paymentRepository">User feedback service</param>
        /// <param name="analyticsTracker">Analytics service</param>
        /// <param name="messenger">The message broker.</param>
        public CentreRepository(
            Lazy<IPaymentApi> paymentApi,
            Lazy<IMembershipSession> configurationProvider,
            Lazy<ICacheService2> transactionStore,
            Lazy<IConfigurationService> featureToggles,
            Lazy<ISiblingTokenIssuer> dateCalculator,
            Lazy<IUserFeedbackService> paymentRepository,
            Lazy<IAnalyticsService> analyticsTracker,
            Lazy<IMessenger> messenger)
        {
            this.paymentApi = paymentApi;
            this.configurationProvider = configurationProvider;
            this.featureToggles = featureToggles;
            this.dateCalculator = dateCalculator;
            this.transactionStore = transactionStore;
            this.paymentRepository = paymentRepository;
            this.analyticsTracker = analyticsTracker;
            this.messenger = messenger;

            // The messenger keeps this instance as the recipient, so the handlers fire for every
            // MembershipState and PlainWrapper message while it stays registered.
            this.messenger.Value.Register<MembershipState>(this, this.OnPaymentChanged);
            this.messenger.Value.Register<PlainWrapper>(this, this.OnPaymentUpdated);

            // This takes the gate's only slot before the background load starts. Every later
            // gate.Wait therefore blocks until that slot is released.
            this.gate.Wait();
            // Fire-and-forget: the constructor returns without waiting for this task. An exception
            // inside it is not seen by the caller.
            Task.Run(this.LoadAccountAndReleaseAsync);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="CentreRepository"></see> class.
        /// </summary>
        ~CentreRepository()
        {
            // The finalizer runs only if Dispose was never called. Dispose suppresses it below.
            this.ReleaseResources();
        }

        /// <summary>
        /// Releases the resources of this instance.
        /// </summary>
        public void Dispose()
        {
            this.ReleaseResources();
            // This stops the finalizer from running ReleaseResources a second time after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the maximum selectable months.
        /// </summary>
        public int MaximumSelectableMonths => 14;

        /// <summary>
        /// Gets the current direct debit details asynchronous.
        /// </summary>
        public async Task<PaymentDetails2> GetCurrentDirectDebitDetailsAsync()
        {
            var user = await this.EnsureTokenValidationOrRefreshAsync();
            if (user == null)
            {
                return null;
            }

            this.gate.Wait(); // Lock before checking if object is available
            this.currentOption = user;
            this.gate.Release();

            return user;
        }

        /// <summary>
        /// Gets the has direct debit active.
        /// </summary>
        public bool HasDirectDebitSetup()
        {
            // A null account also lands here, because null is never equal to
            // PaymentOption.DirectDebit.
            if (this.currentAccount?.PaymentOption != PaymentOption.DirectDebit)
            {
                return false;
            }

            // Any one of bank account, credit card or PayPal is enough. The details from
            // GetCurrentDirectDebitDetails*, not the account, decide this.
            if (this.currentOption?.BankAccount != null ||
                this.currentOption?.CreditCard != null ||
                this.currentOption?.PayPal != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the payment method direct debit details.
        /// </summary>
        /// <param name="cancellationToken">
        /// Cancellation Token
        /// </param>
        /// <returns>
        /// Returns PaymentDetails2 if sucessfull otherwise null
        /// </returns>
        public async Task<PaymentDetails2> GetCurrentDirectDebitDetailsWithTokenAsync(CancellationToken cancellationToken)
        {
            var user = await this.UpdateCogAndPaymentMethodAsync(cancellationToken);

            this.gate.Wait(cancellationToken); // Lock before checking if object is available
            // The cached direct debit details are overwritten even with null, which makes
            // HasDirectDebitSetup return false afterwards.
            this.currentOption = user;
            this.gate.Release();

            return user;
        }

        /// <summary>
        /// Check if feature onard is on for none digital onboarding customer
        /// OR
        /// for migrated customer with a Payment Type is either Solus or Legacy
        /// </summary>
        public async Task<bool> IsPaymentFeatureOnAsync()
        {
            var user = await this.EnsureTokenValidationOrRefreshAsync();
            return this.ShouldHideUpdateButton(user);
        }

        /// <summary>
        /// The get catchup payment calculator.
        /// </summary>
        /// <param name="effectiveMonth">
        /// Effective month
        /// </param>
        /// <param name="dueDate">
        /// Payment due date
        /// </param>
        /// <returns>Response CatchUpBalance</returns>
        public async Task<CatchUpBalance> GetCatchupPaymentCalculatorAsync(DateTime effectiveMonth, DateTime dueDate)
        {
            var detail = await this.EnsureTokenValidationOrRefreshAsync();
            if (detail == null)
            {
                return null;
            }

            // The three price components come from the refreshed details. Only the month and due
            // date come from the caller.
            var paymentTransactionRequestDto = new PaymentTransactionRequest()
            {
                IndividualId = detail.IndividualId,
                EffectiveMonth = effectiveMonth,
                PaymentAmountBasic = detail.PriceBasic,
                PaymentAmountExtras = detail.PriceExtras,
                PaymentAmountHospital = detail.PriceHospital,
                PaymentDueDate = dueDate,
            };

            return await this.paymentApi.Value.PostCatchUpPaymentCalculatorAsync(paymentTransactionRequestDto);
        }

        /// <summary>
        /// The process direct debit details.
        /// </summary>
        /// <param name="cogId">
        /// The cog id.
        /// </param>
        /// <param name="bankAccount">
        /// The Bank account DTO to process.
        /// </param>
        /// <param name="paymentFrequencyType">
        /// Payment frequency type.
        /// </param>
        /// <param name="dateTime">
        /// The date Time.
        /// </param>
        /// <param name="year">
        /// The year.
        /// </param>
        /// <param name="month">
        /// The month.
        /// </param>
        /// <returns>
        /// Response PaymentResponse.
        /// </returns>
        public async Task<PaymentResponse> ProcessDirectDebitDetailsAsync(
            long cogId,
            BankAccountDetails bankAccount,
            PaymentFrequencyType paymentFrequencyType,
            DateTime dateTime,
            int? year,
            int? month)
        {
            // The allowed navigation window depends on the current UTC date. When it yields null,
            // one month is used.
            var detail = await this.EnsureTokenValidationOrRefreshAsync(PaymentBusinessLogic.GetAllowableNavigationMonths(this.dateCalculator.Value.UtcNow) ?? 1, year, month);
            if (detail == null)
            {
                return null;
            }

            // The minimum days offset comes from a feature flag, so the earliest debit date can
            // change without a new build.
            int minDays = await this.featureToggles.Value.GetValueForFlagAsync(FeatureFlags.PS_DD_DateConfig);
            var updatePaymentMethod = new PaymentTransactionDirectDebitRequest()
            {
                Cogid = cogId,
                IndividualId = detail.IndividualId,
                PaymentAmountBasic = detail.PriceBasic,
                PaymentAmountExtras = detail.PriceExtras,
                PaymentAmountHospital = detail.PriceHospital,
                PaymentOption = PaymentOption.DirectDebit,
                PaymentFrequency = paymentFrequencyType,
                DesiredDebitDate = PaymentBusinessLogic.FigureOutPaymentDate(dateTime, minDays, this.dateCalculator.Value.UtcNow, paymentFrequencyType),
                DirectDebitEscalationOption = bankAccount.Escalation,
                PaymentDetails = new PaymentDetails()
                {
                    BankAccount = bankAccount,
                },

                // normal annual payment visit i.e. no catch up payment has been requested
                EffectiveMonth = PaymentExtensions.GetEffectiveMonthFromDesiredPaymentDebitDate(
                    PaymentBusinessLogic.FigureOutPaymentDate(dateTime, minDays, this.dateCalculator.Value.UtcNow, paymentFrequencyType),
                    this.dateCalculator.Value.UtcNow,
                    detail.PaymentFrequency,
                    false),
            };

            return await this.paymentApi.Value.PostPaymentTransactionDirectDebitAsync(updatePaymentMethod);
        }

        /// <summary>
        /// The process one off payment.
        /// </summary>
        /// <param name="cogId">
        /// The cog id.
        /// </param>
        /// <param name="amount">
        /// The amount.
        /// </param>
        /// <param name="startDate">
        /// The start date.
        /// </param>
        /// <param name="bankAccount">
        /// The bank account to process.
        /// </param>
        /// <param name="month">
        /// The month.
        /// </param>
        /// <param name="year">
        /// The year.
        /// </param>
        /// <returns>
        /// Response PaymentStatusResponse.
        /// </returns>
        public async Task<PaymentStatusResponse> ProcessOneOffPaymentAsync(
            long cogId,
            decimal amount,
            DateTime startDate,
            BankAccountDetails bankAccount,
            int? month,
            int? year)
        {
            var user = await this.EnsureTokenValidationOrRefreshAsync(PaymentBusinessLogic.GetAllowableNavigationMonths(this.dateCalculator.Value.UtcNow) ?? 1, year, month);
            if (user == null)
            {
                return null;
            }

            // This is the same flag-driven minimum offset as for direct debit changes.
            int minDays = await this.featureToggles.Value.GetValueForFlagAsync(FeatureFlags.PS_DD_DateConfig);

            // minimum date incorporated into preset of desired payment debit date
            // return payload because the return from the Post also needs the same calculation done to it as well.
            var getPaymentTransactionOneOffRequest = new PaymentTransactionOneOffRequest()
            {
                Cogid = cogId,
                IndividualId = user.IndividualId,
                PaymentAmountBasic = amount,
                PaymentAmountExtras = user.PriceExtras,
                PaymentAmountHospital = user.PriceHospital,
                PaymentFrequencyType = PaymentFrequencyType.Monthly,
                EffectiveMonth = PaymentExtensions.GetEffectiveMonthFromDesiredPaymentDebitDate(
                    PaymentBusinessLogic.FigureOutPaymentDate(startDate, minDays, this.dateCalculator.Value.UtcNow, PaymentFrequencyType.Individual),
                    this.dateCalculator.Value.UtcNow,
                    user.PaymentFrequency,
                    true),
                DesiredPaymentDebitDate = PaymentBusinessLogic.FigureOutPaymentDate(startDate, minDays, this.dateCalculator.Value.UtcNow, PaymentFrequencyType.Individual),
                PaymentDetails = new PaymentDetails()
                {
                    BankAccount = bankAccount,
                },
            };

            return await this.paymentApi.Value.PostPaymentTransactionAsync(getPaymentTransactionOneOffRequest);
        }

        /// <summary>
        /// Adds a new credit card.
        /// </summary>
        /// <param name="cogId">
        /// The cog id.
        /// </param>
        /// <param name="creditCardNumber">
        /// The Credit Card Number.
        /// </param>
        /// <param name="expiryMonth">
        /// The Expiry Month.
        /// </param>
        /// <param name="expiryYear">
        /// The Expiry Year.
        /// </param>
        /// <returns>
        /// Response CreditCard.
        /// </returns>
        public async Task<CreditCard> AddNewCreditCardAsync(long cogId, long? creditCardNumber, string expiryMonth, string expiryYear)
        {
            var user = await this.EnsureTokenValidationOrRefreshAsync();
            if (user == null)
            {
                return null;
            }

            // The refresh only gates the call. Nothing from the refreshed details goes into the
            // card request.
            return await this.paymentApi.Value.CreateUserPaymentMethodCreditCardAsync(cogId, creditCardNumber, expiryMonth, expiryYear);
        }

        /// <summary>
        /// Checks the user direct debits details.
        /// </summary>
        public async Task<bool> CheckUserDirectDebitDetailsAsync()
        {
            // The refresh result is not checked here, so everything depends on currentAccount
            // being set.
            await this.EnsureTokenValidationOrRefreshAsync();
            // This requires a cached account: with a null currentAccount the first member access
            // throws NullReferenceException. It is true only for a bank account with no card and
            // no PayPal attached.
            return this.currentAccount.PaymentOption == PaymentOption.DirectDebit &&
                this.currentAccount.DirectDebitDetails != null &&
                this.currentAccount.DirectDebitDetails.BankAccount != null &&
                this.currentAccount.DirectDebitDetails.CreditCard == null &&
                this.currentAccount.DirectDebitDetails.PayPal == null;
        }

        /// <summary>
        /// The Check Direct Debit Date for today
        /// </summary>
        public async Task<bool> CheckUserDirectDebitDateInBetweenToday()
        {
            await this.EnsureTokenValidationOrRefreshAsync();
            // The whole date is compared, so a debit date on the same day number in another month
            // or year does not match.
            return this.currentAccount.DirectDebitDate.Date == this.dateCalculator.Value.UtcNow.Date;
        }

        /// <summary>
        /// The Check Direct Debit Date is in Future
        /// </summary>
        public async Task<bool> CheckUserDirectDebitDateIsInFutureAsync(bool useDirectDebitDetails = false)
        {
            await this.EnsureTokenValidationOrRefreshAsync();
            if (useDirectDebitDetails)
            {
                // The flag chooses which cache is read. With true, currentOption must be loaded,
                // or this throws.
                return this.currentOption.DirectDebitDate.Date >= this.dateCalculator.Value.UtcNow.Date;
            }

            // Whole dates are compared, so month and year are taken into account.
            return this.currentAccount.DirectDebitDate.Date >= this.dateCalculator.Value.UtcNow.Date;
        }

        /// <summary>
        /// The CheckDptDateInPastAndNextDdDateInFutureAsync
        /// </summary>
        public async Task<bool> CheckDptDateInPastAndNextDdDateInFutureAsync()
        {
            await this.EnsureTokenValidationOrRefreshAsync();
            // The day is compared on its own, and the month is compared together with the year,
            // so a date in January of the next year counts as a later month than December.
            return this.currentAccount.DirectDebitDate.Day >= this.dateCalculator.Value.UtcNow.Day &&
                (this.currentAccount.DirectDebitDate.Year * 12 + this.currentAccount.DirectDebitDate.Month) >
                (this.dateCalculator.Value.UtcNow.Year * 12 + this.dateCalculator.Value.UtcNow.Month);
        }

        /// <summary>
        /// The AssignDirectDebitDatesAsync
        /// </summary>
        public async Task<DatePickerState> AssignDirectDebitDatesAsync()
        {
            var user = await this.EnsureTokenValidationOrRefreshAsync();
            if (user == null)
            {
                return null;
            }

            var request = new PaymentWithDigitalOnboardingRequest()
            {
                IndividualId = user.IndividualId,
                IncludeChildren = true,
                DesiredPaymentDebitDate = await this.CheckUserDirectDebitDateInBetweenToday()
                    ? this.dateCalculator.Value.UtcNow
                    : this.currentAccount.DirectDebitDate,
            };

            return await this.paymentApi.Value.PostPaymentInformationWithDigitalOnboardingAsync(request);
        }
    }
}
