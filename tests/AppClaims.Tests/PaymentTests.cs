/*
 * Exercises the member's payment features: the payments menu, card entry through the card web
 * view, one-off and top-up payments, direct debit changes and refusals, card verification expiry,
 * bank tab validation, the review screen, the tab pager, and the direct debit date calculations.
 * Server steps go through an IPaymentApi client from ServerApi.For. Results are read back through
 * that client or straight from the fixture's in-memory Store. App steps resolve view models from
 * the container or from a TabScope child scope. Card tests first run EnterCardAsync, whose JSON
 * answer is fed to the shared card input view model before the card tab refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Android.App;
using Android.OS;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // The payment jobs. The app's payment service waits after sign-in (README, hidden strings 54907/54847), so each
    // job runs the app's own view models as far as they go without it, and the server's part through the app's
    // payment contract (IPaymentApi) and model types: CentreRepository's requests, and for a card the given bodies
    // (DirectDebitPayment, PaymentIdentity), the only ones that carry the card.
    [Collection("app")]
    public class PaymentTests
    {
        /// <summary>
        /// All three fields are set in the constructor after the fixture reset, so each test sees
        /// the seeded payments.
        /// </summary>
        private readonly AppFixture app;
        private readonly Account member;
        private readonly IPaymentApi api;

        public PaymentTests(AppFixture app)
        {
            (this.app = app).Reset();
            // The test member is looked up in the reset store by the store's test credentials. Its
            // membership number and person id key every request below.
            member = app.Server.Store.FindAccount(MemoryStore.TestUsername, MemoryStore.TestPassword);
            api = ServerApi.For<IPaymentApi>(app);
        }

        [Fact]
        public async Task PaymentsMenuShowsThePremiumDuePaidToDateAndFrequencyOptionsFromTheServer()
        {
            // The frequencies requested are fortnightly, monthly and annually, and the options
            // come back in that order.
            var details = await api.GetCurrentPaymentDetailsAsync(member.MembershipNumber, CancellationToken.None);
            var options = await api.GetPaymentFrequencyDetailsAsync(
                new PaymentFrequencyOptions { MembershipId = member.MembershipNumber, PaymentFrequencies = new[] { PaymentFrequencyType.Fortnightly, PaymentFrequencyType.Monthly, PaymentFrequencyType.Annually } },
                CancellationToken.None);

            Assert.Equal(PaymentOption.DirectDebit, details.PaymentOption);
            Assert.Equal(app.Server.Store.Payments[member.MembershipNumber].DatePaidTo, details.DatePaidTo);
            Assert.True(details.NextPaymentDueDate > details.DatePaidTo);
            // The premium shown equals the option amount for the member's current frequency.
            Assert.Equal(options.Single(o => o.PaymentFrequency == details.PaymentFrequency).Amount, details.PremiumAmount);
            // The annual amount is twelve monthly payments: 12 × 451.05 = 5412.60. The fortnightly
            // amount is that divided by 26: 208.177, rounded to 208.18.
            Assert.Equal(new decimal?[] { 208.18m, 451.05m, 5412.60m }, options.Select(o => o.Amount));
        }

        [Fact]
        public async Task OneOffPaymentByCardIsValidatedThenPaidAndMovesThePaidToDate()
        {
            // The card page hands its answer to the card web view's bridge; the app's card tab then holds it.
            var (card, _) = await EnterCardAsync("4111 1111 1111 1111");
            // Processing the web view's JSON must succeed before the tab refreshes. Only then does
            // the tab hold the masked number, the card type and the validated token.
            using var scope = TabScope();
            var cardTab = scope.Resolve<CreditCardViewModel2>();
            Assert.True(CardInput.Value.ProcessCreditCardInput(card));
            await cardTab.RefreshCardAsync();
            Assert.EndsWith("1111", cardTab.CardNumberMasked);
            Assert.Equal(CardType.VisaCard, cardTab.CreditCardType);

            // The card is saved with the card token, then charged the amount the calculator gives for two weeks more.
            var paidTo = (await api.GetCurrentPaymentDetailsAsync(member.MembershipNumber, CancellationToken.None)).DatePaidTo.Value;
            // The card is saved with the token the card tab validated.
            var saved = await api.CreateUserPaymentMethodCreditCardAsync(member.MembershipNumber, member.PersonId, cardTab.ValidatedCardToken, cardTab.CardHolderName);
            // The amount covers from the day after paid-to through 14 days later. For example,
            // paid to 1 March gives cover from 2 March to 15 March.
            var amount = await CoverAmountAsync(paidTo.AddDays(1), paidTo.AddDays(14));
            var result = await api.ProcessOneOffPaymentAsync(
                new DirectDebitPayment { MembershipId = member.MembershipNumber, Amount = amount, PaymentDate = DateTime.Now, PaymentCardId = saved.PaymentCardId }, CancellationToken.None);

            Assert.Equal(ServiceResponseStatus.Success, result.Status);
            Assert.Null(result.Entity.PaymentStatus.RejectionReason);
            // Payment moves the paid-to date to exactly the end of the covered range.
            Assert.Equal(paidTo.AddDays(14), (await api.GetCurrentPaymentDetailsAsync(member.MembershipNumber, CancellationToken.None)).DatePaidTo);
        }

        [Fact]
        public async Task DirectDebitIsChangedToAnotherBankAccountAndFrequencyAndReadsBack()
        {
            // The next debit date typed on the direct debit screen stays as typed (read in the device's time zone).
            var typed = DateTime.Today.AddDays(10).ToString("dd MMM yyyy");
            // The date field must keep the typed text unchanged, for example "25 Jun 2031" stays
            // "25 Jun 2031", rather than being shifted or reformatted.
            Assert.Contains("next_direct_date_edittext TextInputEditText \"" + typed + "\"",
                app.Run("start route=direct-debit", "wait", "type next_direct_date_edittext " + typed, "wait", "screen"));

            // The seeded debit is saved now so it can be written back at the end of the test.
            var seeded = await api.GetCurrentDirectDebitDetailsAsync(member.MembershipNumber, member.PersonId, CancellationToken.None);
            // The onboarding endpoint proposes the debit date that the change request then uses,
            // so the date read back can be compared with it.
            var dates = await api.PostPaymentInformationWithDigitalOnboardingAsync(new PaymentWithDigitalOnboardingRequest { IndividualId = member.PersonId, IncludeChildren = true, DesiredPaymentDebitDate = DateTime.UtcNow.AddDays(10) });
            var bank = new BankAccountDetails { AccountName = "A Sample", AccountNumber = "987654321", BsbNumber = "082001" };
            var response = await api.PostPaymentTransactionDirectDebitAsync(new PaymentTransactionDirectDebitRequest
            {
                Cogid = member.MembershipNumber, IndividualId = member.PersonId, PaymentOption = PaymentOption.DirectDebit, PaymentFrequency = PaymentFrequencyType.Fortnightly,
                DesiredDebitDate = dates.SelectedDate, DirectDebitEscalationOption = true, PaymentDetails = new PaymentDetails { BankAccount = bank },
            });

            var debit = await api.GetCurrentDirectDebitDetailsAsync(member.MembershipNumber, member.PersonId, CancellationToken.None);
            Assert.Equal(ServiceResponseStatus.Success, response.Status);
            // The account number comes back masked to its last four digits ("987654321" becomes
            // "****4321"), and the escalation choice is kept.
            Assert.Equal(("082001", "****4321", true), (debit.BankAccount.BsbNumber, debit.BankAccount.AccountNumber, debit.BankAccount.Escalation));
            Assert.Equal(PaymentFrequencyType.Fortnightly, debit.PaymentFrequency);
            Assert.Equal(dates.SelectedDate, debit.DirectDebitDate);
            // The bank name is looked up from the BSB alone.
            Assert.Equal("SAMPLE NATIONAL BANK", (await api.GetPaymentBankDetailsAsync("082001", CancellationToken.None)).Name);

            // Back to the seeded direct debit, whose premium the other screens' tests read.
            await api.PostPaymentTransactionDirectDebitAsync(new PaymentTransactionDirectDebitRequest
            {
                Cogid = member.MembershipNumber, PaymentFrequency = seeded.PaymentFrequency.Value, DesiredDebitDate = seeded.DirectDebitDate,
                PaymentDetails = new PaymentDetails { BankAccount = new BankAccountDetails { AccountName = seeded.BankAccount.AccountName, AccountNumber = "12345678", BsbNumber = seeded.BankAccount.BsbNumber } },
            });
        }

        [Fact]
        public async Task UpliftedTopUpPaysTheAmountForTheChosenDateByBankAndCoversUntilThatDate()
        {
            // Top-up to 30 days past paid-to. The catch-up calculator prices that span, and bank
            // payment of that amount must set the new paid-to date to exactly the chosen day.
            var details = await api.GetCurrentPaymentDetailsAsync(member.MembershipNumber, CancellationToken.None);
            var chosen = details.DatePaidTo.Value.AddDays(30);
            var amount = await CoverAmountAsync(details.DatePaidTo.Value.AddDays(1), chosen);
            var result = await api.PostPaymentTransactionAsync(new PaymentTransactionOneOffRequest
            {
                Cogid = member.MembershipNumber, IndividualId = member.PersonId, PaymentAmountBasic = amount, PaymentFrequencyType = PaymentFrequencyType.Monthly,
                DesiredPaymentDebitDate = DateTime.UtcNow.Date,
                PaymentDetails = new PaymentDetails { BankAccount = new BankAccountDetails { AccountName = "A Sample", AccountNumber = "12345678", BsbNumber = "063000" } },
            });

            Assert.Equal(ServiceResponseStatus.Success, result.Status);
            Assert.Equal(chosen, result.Entity.NewDatePaidTo);
            Assert.Equal(chosen, (await api.GetCurrentPaymentDetailsAsync(member.MembershipNumber, CancellationToken.None)).DatePaidTo);
        }

        [Fact]
        public async Task ACardWhoseVerificationTimeHasRunOutIsNoLongerHeldForPayment()
        {
            // The card tab's 15-minute verification window, started 16 minutes ago.
            var (card, _) = await EnterCardAsync("4111 1111 1111 1111");
            var store = ContainerBootstrap.Container.Resolve<IStorageService>();
            // The stored countdown value is kept so the finally block can restore it for later
            // tests.
            var started = await store.GetDateTimeAsync(DatePrefKeyConstants.CreditCardcountdownExpires);
            // Sets the stored countdown expiry 16 minutes in the past, so the window has already
            // closed when the tab refreshes.
            await store.SaveDateTimeAsync(DatePrefKeyConstants.CreditCardcountdownExpires, DateTime.UtcNow.AddMinutes(-16));
            try
            {
                using var scope = TabScope();
                var cardTab = scope.Resolve<CreditCardViewModel2>();
                Assert.True(CardInput.Value.ProcessCreditCardInput(card));
                await cardTab.RefreshCardAsync();

                // After the refresh, the tab holds neither card details nor a token.
                Assert.Equal((false, null), (cardTab.HasCreditCardDetails, cardTab.ValidatedCardToken));
            }
            finally
            {
                // Restored even if an assertion fails, because the value lives in app storage
                // shared with other tests.
                await store.SaveDateTimeAsync(DatePrefKeyConstants.CreditCardcountdownExpires, started);
            }
        }

        [Fact]
        public async Task CardDetailsMissingAFieldAreRefused()
        {
            var card = JObject.Parse((await EnterCardAsync("5555 5555 5555 4444")).Card);
            // Blanking only the transaction token leaves every other field intact. The refusal
            // therefore comes from that one missing field.
            card["secureTransactionToken"] = string.Empty;

            Assert.False(CardInput.Value.ProcessCreditCardInput(card.ToString()));
        }

        [Fact]
        public async Task TheCardPageRefusesAnInvalidOrEmptyCardNumberAndTheGatewayDeclinesOverItsLimit()
        {
            // This number differs from the accepted one only in its last digit. The page answers
            // through its error event, and no card JSON is produced.
            var refused = await EnterCardAsync("4111 1111 1111 1112");
            Assert.Null(refused.Card);
            Assert.Contains("The card number is not valid.", refused.Error);
            Assert.Null((await EnterCardAsync(string.Empty)).Card);

            var token = JsonConvert.DeserializeObject<CardDetails>((await EnterCardAsync("4111 1111 1111 1111")).Card).Token;
            // Registering the card with the token gives a payment card id, which the charge needs.
            var card = await api.AddNewCreditCardAsync(new PaymentIdentity { MembershipId = member.MembershipNumber, PersonId = member.PersonId, SttToken = token }, CancellationToken.None);
            var paidTo = app.Server.Store.Payments[member.MembershipNumber].DatePaidTo;
            // Charges one more than the gateway's daily limit.
            var result = await api.ProcessOneOffPaymentAsync(
                new DirectDebitPayment { MembershipId = member.MembershipNumber, Amount = CardProcessor.DailyLimit + 1, PaymentDate = DateTime.Now, PaymentCardId = card.PaymentCardId }, CancellationToken.None);

            Assert.NotNull(result.Entity.PaymentStatus.RejectionReason);
            // A declined charge leaves the stored paid-to date where it was.
            Assert.Equal(paidTo, app.Server.Store.Payments[member.MembershipNumber].DatePaidTo);
        }

        [Fact]
        public void ReviewShowsACatchUpOnlyWithItsAmountDaysAndBothDates()
        {
            // The first model has a catch-up price, a day gap and a start date but no end date, so
            // no catch-up is shown.
            var review = ContainerBootstrap.Container.Resolve<PaymentReviewViewModel>();
            var model = new PaymentDetails7
            {
                PaymentMethod = ConfigSource.Local, NextDirectDebitPaymentDate = DateTime.Today.AddDays(7), PaymentFrequency = PaymentFrequencyType.Monthly,
                PaymentFrequencyPrice = 451.05m, CatchupPaymentPrice = 103.80m, CatchupPaymentDayGap = 7, CatchupPaymentGapStartDate = DateTime.Today, DatePaidTo = DateTime.Today,
            };

            review.LoadReviewModel(model);
            Assert.False(review.HasCatchupPayment);
            var plain = review.PaymentButtonText;

            // Once the end date is set, the catch-up appears and the pay button text changes. The
            // plain text is kept only for this comparison.
            model.CatchupPaymentGapEndDate = DateTime.Today.AddDays(7);
            review.LoadReviewModel(model);
            Assert.True(review.HasCatchupPayment);
            Assert.NotEqual(plain, review.PaymentButtonText);
        }

        [Fact]
        public void BankTabNeedsTheNameNumberAndASixDigitBsbThatNamesABank()
        {
            using var scope = TabScope();
            var bank = scope.Resolve<DirectDebitViewModel>();
            bank.AccountName = "A Sample";
            bank.AccountNumber = "12345678";
            // A five-digit BSB fails validation even with an account name, an account number and a
            // bank name set.
            bank.BsbNumber = "06300";
            bank.BankName = "EXAMPLE BANK";
            Assert.False(bank.Validate());

            // A six-digit BSB starts the bank lookup; the bank it names is set as the lookup sets it.
            bank.BsbNumber = "063000";
            // The bank name is set after the BSB change so the lookup's result doesn't overwrite
            // it between setting and validating.
            bank.BankName = "EXAMPLE BANK";
            Assert.True(bank.Validate());

            // Clearing the account number alone makes validation fail again.
            bank.AccountNumber = string.Empty;
            Assert.False(bank.Validate());
        }

        // ViewPager2 asks again for a page whose fragment it removed (the stand-in on each tab switch): a new one is due.
        [Fact]
        public void ThePaymentTabsGiveANewPageEachTimeOneIsAskedForAgain()
        {
            // Asking twice for the same position must give two distinct fragments, for both tabs,
            // positions 0 and 1.
            var pager = new CardPagerAdapter(new AndroidX.Fragment.App.Fragment(), null, null);
            Assert.NotSame(pager.CreateFragment(0), pager.CreateFragment(0));
            Assert.NotSame(pager.CreateFragment(1), pager.CreateFragment(1));
        }

        [Fact]
        public async Task DirectDebitToAnUnknownBranchOrAShortAccountNumberIsRefusedAndKeepsTheCurrentOne()
        {
            // Two refused changes are tried: BSB "999999" with a valid account number, and account
            // number "123" with a known BSB. Each must return Error with at least one message, and
            // the stored debit's BSB and date must stay unchanged.
            var before = await api.GetCurrentDirectDebitDetailsAsync(member.MembershipNumber, member.PersonId, CancellationToken.None);
            var start = DateTime.UtcNow.Date.AddDays(3);
            foreach (var bank in new[] { new BankAccountDetails { AccountName = "A Sample", AccountNumber = "12345678", BsbNumber = "999999" }, new BankAccountDetails { AccountName = "A Sample", AccountNumber = "123", BsbNumber = "063000" } })
            {
                var response = await api.ProcessDirectDebitDetailsAsync(
                    new DirectDebitSchedule { MembershipId = member.MembershipNumber, BankAccount = bank, PaymentFrequency = PaymentFrequencyType.Monthly, ScheduledStartDate = start }, CancellationToken.None);
                Assert.Equal(ServiceResponseStatus.Error, response.Status);
                Assert.NotEmpty(response.Result);
            }

            var after = await api.GetCurrentDirectDebitDetailsAsync(member.MembershipNumber, member.PersonId, CancellationToken.None);
            Assert.Equal((before.BankAccount.BsbNumber, before.DirectDebitDate), (after.BankAccount.BsbNumber, after.DirectDebitDate));
        }

        [Fact]
        public async Task DirectDebitDatesAreNoneWhenThePlanOrTheDirectDebitIsMissing()
        {
            // A missing plan or a missing bank debit makes the service return null instead of
            // partial dates.
            Assert.Null(await DirectDebitDatesAsync(null, new DateTime(2023, 3, 1)));
            Assert.Null(await DirectDebitDatesAsync(new DateTime(2023, 2, 1), null));
        }

        [Fact]
        public async Task SecondPaymentOfAPlanPaidOnTheFirstOfFebruaryFallsOnTheFirstOfMarch()
        {
            // A plan paid on 1 Feb with 1 Mar selected puts the second payment on 1 Mar.
            var dates = await DirectDebitDatesAsync(new DateTime(2023, 2, 1), new DateTime(2023, 3, 1));

            Assert.Equal(new DateTime(2023, 3, 1), dates.Payment2Date);
        }

        [Fact]
        public async Task ScheduledPaymentsAre28DaysApartWhenTheSelectedDateIsAnotherDay()
        {
            // The second payment is 28 days after the paid date (4 Mar + 28 = 1 Apr), not on the
            // selected 25 Mar. The third payment is 28 days after that, on 29 Apr.
            var dates = await DirectDebitDatesAsync(new DateTime(2025, 3, 4), new DateTime(2025, 3, 25));

            Assert.Equal((new DateTime(2025, 4, 1), new DateTime(2025, 4, 29)), (dates.Payment2Date, dates.Payment3Date));
        }

        [Fact]
        public async Task LaterPaymentsFollow28DaysOnWhenTheyRunPastTheMonthsEnd()
        {
            // From a plan paid on 10 Jan, the selected 7 Feb is already 28 days on. Each later
            // payment adds 28 more: 7 Mar, then 4 Apr.
            var dates = await DirectDebitDatesAsync(new DateTime(2023, 1, 10), new DateTime(2023, 2, 7));

            Assert.Equal((new DateTime(2023, 3, 7), new DateTime(2023, 4, 4)), (dates.Payment3Date, dates.Payment4Date));
        }

        [Fact]
        public async Task DptSecondPaymentTenDaysAfterThe21stOfA30DayMonthFallsOnTheFirstOfTheNext()
        {
            // A third transaction in the past and the bank debit still ahead take the DPT branch.
            var dates = await DirectDebitDatesAsync(new DateTime(2100, 9, 21), new DateTime(2100, 9, 21), new DateTime(2020, 1, 1));

            // September has 30 days, so 21 Sep plus 10 days lands on 1 Oct.
            Assert.Equal(new DateTime(2100, 10, 1), dates.Payment2Date);
        }

        // The card screen's view model (it gets no member token for its page here, README: hidden strings), made once:
        // each shows the technical-issues dialog.
        private static readonly Lazy<CreditCardInputViewModel> CardInput = new Lazy<CreditCardInputViewModel>(() => ContainerBootstrap.Container.Resolve<CreditCardInputViewModel>());

        // The payment screens' bank and card tabs, made with the container's services as PaymentTabsViewModel makes
        // them, without the screens' own loading.
        private static ILifetimeScope TabScope() => ContainerBootstrap.Container.BeginLifetimeScope(b =>
        {
            // Registers the two tab view models in a throwaway scope, so they resolve with the
            // container's services. Callers dispose the scope.
            b.RegisterType<DirectDebitViewModel>();
            b.RegisterType<CreditCardViewModel2>();
        });

        // The card page in the app's card web view, at the address the card screen builds, its form sent as the member
        // sends it: the card details or the refusal that the page hands the web view's bridge.
        private async Task<(string Card, string Error)> EnterCardAsync(string number)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
            // main looper thread that raises the web view's events.
            var answer = new TaskCompletionSource<(string, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            CreditCardWebView web = null;
            Looper.MainLooper.Invoke(() =>
            {
                // Both events complete the same source, so whichever of the token and the refusal
                // comes first is the answer.
                web = new CreditCardWebView(Application.Context);
                web.TokenReceived += (s, card) => answer.TrySetResult((card, null));
                web.ErrorOccurred += (s, error) => answer.TrySetResult((null, error));
                // The page address is the app's card input URL format filled with the server's
                // base address and a member token.
                web.Url = new Uri(string.Format(AppResources.PaymentsCreditCardInputUrl, new Uri(app.Server.BaseUrl), "member-token"));
            });
            // The form can only be posted after the page has loaded, so the test waits up to 30
            // seconds for HTML.
            Assert.True(SpinWait.SpinUntil(() => web.Html != null, TimeSpan.FromSeconds(30)));
            // Form fields are URL-encoded as the page's form would send them. The expiry year is
            // set two years ahead so the expiry date itself never causes a refusal.
            var form = await new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["cardNumber"] = number, ["cardHolderName"] = "Alex Sample", ["expiryMonth"] = "12", ["expiryYear"] = (DateTime.UtcNow.Year + 2).ToString(),
            }).ReadAsByteArrayAsync();
            Looper.MainLooper.Invoke(() => web.PostUrl(web.Url.AbsoluteUri, form));
            // Throws TimeoutException if the page raises neither event within 30 seconds.
            return await answer.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        // PaymentArrearsService (the other version's payment service, which the running app doesn't make) working out
        // the direct debit dates from a plan paid on the given day and a bank debit on the selected day; the third
        // transaction date, when given, takes it down the DPT branch.
        private static Task<DatePickerState> DirectDebitDatesAsync(DateTime? paid, DateTime? selected, DateTime? thirdTransaction = null)
        {
            // DispatchProxy.Create returns an IPaymentApi whose calls all go to PlanApi.Invoke.
            // The cast reaches the proxy's fields so the plan and debit can be set, and a null
            // argument leaves the matching answer null.
            var api = DispatchProxy.Create<IPaymentApi, PlanApi>();
            ((PlanApi)(object)api).Plan = paid == null ? null : new PaymentDetails3 { PaymentDate = paid, DirectDebitThirdTransactionDate = thirdTransaction };
            ((PlanApi)(object)api).Debit = selected == null ? null : new PaymentDetails2 { BankAccount = new BankAccountDetails { SelectedDate = selected.Value } };
            // Besides the proxy, only the membership session is real, resolved from the container.
            // Every other dependency is a Fake.Of instance.
            var service = new PaymentArrearsService(new(api), new(() => (MembershipService)ContainerBootstrap.Container.Resolve<IMembershipSession>()),
                new(Fake.Of<ICacheService>()), new(Fake.Of<IRemoteConfiguration>()), new(Fake.Of<ISiblingTokenIssuer>()), new(Fake.Of<IExtendedDialogService>()),
                new(Fake.Of<IAnalyticsTracker>()), new(Fake.Of<ISharedMessenger>()));
            // The service fetches the plan and the debit through the proxy, then computes the
            // dates.
            return service.AssignDirectDebitDatesAsync();
        }

        // The payment API answering with a plan and a direct debit, and nothing else.
        public class PlanApi : DispatchProxy
        {
            /// <summary>
            /// The answers returned by the two payment detail calls. Either may be null.
            /// </summary>
            internal PaymentDetails3 Plan;
            internal PaymentDetails2 Debit;

            /// <summary>
            /// Dispatches on the method name alone. Only the two detail calls return a completed
            /// task; any other call returns null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == nameof(IPaymentApi.GetCurrentPaymentDetailsAsync) ? Task.FromResult(Plan)
                : method.Name == nameof(IPaymentApi.GetCurrentDirectDebitDetailsAsync) ? Task.FromResult(Debit) : null;
        }

        // The amount the catch-up calculator gives for cover between two days, as the one-off screen asks it.
        private async Task<decimal> CoverAmountAsync(DateTime from, DateTime to)
        {
            // The one-off screen's calculator request: cover from the effective date through the
            // due date.
            var balance = await api.PostCatchUpPaymentCalculatorAsync(new PaymentTransactionRequest { IndividualId = member.PersonId, EffectiveMonth = from, PaymentDueDate = to });
            // The amount arrives as text. Invariant culture reads '.' as the decimal separator
            // whatever the device culture, and text that isn't a number throws.
            return decimal.Parse(balance.Amount, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
