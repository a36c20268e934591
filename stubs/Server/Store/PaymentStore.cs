// The server's payment state, in memory: per membership the premium, the paid-to date, the direct debit (bank account
// or saved card, frequency, next debit date), saved cards and single payments; and the rules the payment routes apply
// (premium per frequency, cover cost by the day, arrears, catch-up, direct debit dates, payments moving the paid-to
// date). A change is mirrored into the membership snapshot, so both read the same. Routes call these under lock (store).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed class MemberPayments
    {
        public long MembershipNumber { get; set; }

        public decimal AnnualPremium { get; set; }

        public PaymentOption Option { get; set; }

        public PaymentFrequency Frequency { get; set; }

        // The last day the cover is paid for.
        public DateTime DatePaidTo { get; set; }

        public DirectDebitArrangement DirectDebit { get; set; }

        public List<SavedCard> Cards { get; } = new List<SavedCard>();

        public List<SinglePayment> Payments { get; } = new List<SinglePayment>();
    }

    public sealed class DirectDebitArrangement
    {
        public BankAccountInfo BankAccount { get; set; }

        public int? CardId { get; set; }

        public PaymentFrequency Frequency { get; set; }

        public DateTime NextDebitDate { get; set; }

        // The member's choice that the debit follows a premium increase.
        public bool Escalation { get; set; }

        public DateTime RequestedDate { get; set; }
    }

    public sealed class SavedCard
    {
        public int Id { get; set; }

        public long? PersonId { get; set; }

        public string Token { get; set; }

        public string HolderName { get; set; }

        public CardBrand Brand { get; set; }

        public string LastFour { get; set; }

        public DateTime Expiry { get; set; }
    }

    public sealed class SinglePayment
    {
        public long ReceiptId { get; set; }

        public long TransactionId { get; set; }

        public decimal Amount { get; set; }

        public DateTime RequestedDate { get; set; }

        public DateTime PaymentDate { get; set; }

        public BankAccountInfo BankAccount { get; set; }

        public int? CardId { get; set; }

        // Pending (a bank debit dated later), Approved or Declined.
        public string Status { get; set; }

        public string RejectionReason { get; set; }

        public DateTime? NewDatePaidTo { get; set; }
    }

    public sealed partial class MemoryStore
    {
        // BSB -> bank, the reference data of the bank lookup.
        public Dictionary<string, BankBranch> Banks { get; } = new[]
        {
            new BankBranch { Bsb = "063000", Name = "EXAMPLE BANK", Address = "1 Bank Place, Melbourne VIC" },
            new BankBranch { Bsb = "082001", Name = "SAMPLE NATIONAL BANK", Address = "20 Sample Street, Sydney NSW" },
            new BankBranch { Bsb = "033000", Name = "WESTERN EXAMPLE BANK", Address = "5 River Road, Perth WA" },
        }.ToDictionary(b => b.Bsb);

        public Dictionary<long, MemberPayments> Payments { get; } = new Dictionary<long, MemberPayments>();

        public CardProcessor CardProcessor { get; } = new CardProcessor();

        public bool PaymentSystemAvailable { get; set; } = true;

        private long nextReceipt = 910001;
        private int nextCardId = 5001;

        public static DateTime Today => DateTime.UtcNow.Date;

        // The payments of the signed-in account's own membership, or null.
        public MemberPayments FindPayments(Account account, long membershipNumber)
        {
            if (account == null || account.MembershipNumber != membershipNumber)
            {
                return null;
            }

            if (!Payments.TryGetValue(membershipNumber, out var payments) && Memberships.TryGetValue(membershipNumber, out var membership))
            {
                payments = Payments[membershipNumber] = SeedPayments(membership);
            }

            if (payments != null)
            {
                SettleDuePayments(payments);
            }

            return payments;
        }

        // The amount of one debit at a frequency: the annual premium over the periods of a year, to the cent.
        public static decimal? PremiumFor(MemberPayments payments, PaymentFrequency frequency)
        {
            int? periods = frequency switch
            {
                PaymentFrequency.Weekly => 52,
                PaymentFrequency.Fortnightly => 26,
                PaymentFrequency.Monthly => 12,
                PaymentFrequency.Quarterly => 4,
                PaymentFrequency.Semiannually => 2,
                PaymentFrequency.Annually => 1,
                _ => null,
            };
            return periods.HasValue ? Math.Round(payments.AnnualPremium / periods.Value, 2, MidpointRounding.AwayFromZero) : null;
        }

        // The cost of cover from one day to another, both included; nothing when the second is before the first.
        public static decimal CoverCost(MemberPayments payments, DateTime from, DateTime to)
        {
            var days = (to.Date - from.Date).Days + 1;
            return days <= 0 ? 0m : Math.Round(days * payments.AnnualPremium / 365m, 2, MidpointRounding.AwayFromZero);
        }

        // The whole days of cover an amount pays for.
        public static int DaysCoveredBy(MemberPayments payments, decimal amount) =>
            (int)Math.Floor(amount * 365m / payments.AnnualPremium + 0.001m);

        // What is owed today (the days after the paid-to date up to today) and what covers up to a later day.
        public static ArrearsBalance Arrears(MemberPayments payments, DateTime upTo)
        {
            var outstanding = CoverCost(payments, payments.DatePaidTo.AddDays(1), Today);
            var total = CoverCost(payments, payments.DatePaidTo.AddDays(1), upTo);
            return new ArrearsBalance { OutstandingAmountToday = outstanding, RemainingOutstandingAmount = total - outstanding, TotalAmount = total };
        }

        // The cover from one day to another as the catch-up calculator answers it.
        public static CatchUpAmount CatchUp(MemberPayments payments, DateTime from, DateTime to)
        {
            var amount = CoverCost(payments, from, to);
            var days = Math.Max(0, (to.Date - from.Date).Days + 1);
            var text = amount.ToString("0.00", CultureInfo.InvariantCulture);
            return new CatchUpAmount { Amount = text, AdjustedBalance = text, CatchUpDays = days };
        }

        // The days a first direct debit may fall on: from tomorrow to a month after the later of tomorrow and the
        // paid-to date; the desired day is kept when it lies between.
        public static DebitDates DebitDatesFor(MemberPayments payments, DateTime desired)
        {
            var minimum = Today.AddDays(1);
            var maximum = (payments.DatePaidTo > minimum ? payments.DatePaidTo : minimum).AddMonths(1);
            var selected = desired.Date < minimum ? minimum : desired.Date > maximum ? maximum : desired.Date;
            return new DebitDates { MinimumDate = minimum, MaximumDate = maximum, SelectedDate = selected };
        }

        // The next payment due: for a direct debit its next debit, not before the cover runs out.
        public static DateTime? NextPaymentDue(MemberPayments payments)
        {
            if (payments.Option != PaymentOption.DirectDebit || payments.DirectDebit == null)
            {
                return payments.DatePaidTo.AddDays(1);
            }

            var next = payments.DirectDebit.NextDebitDate;
            return next > payments.DatePaidTo ? next : payments.DatePaidTo.AddDays(1);
        }

        // Why a bank account can't be debited, or null.
        public string CheckBankAccount(BankAccountInfo account)
        {
            if (account == null || string.IsNullOrWhiteSpace(account.AccountName))
            {
                return "The account name is required.";
            }

            if (account.BsbNumber == null || !Banks.ContainsKey(account.BsbNumber))
            {
                return "The BSB is not a known branch.";
            }

            var number = account.AccountNumber ?? string.Empty;
            return number.Length >= 6 && number.Length <= 10 && number.All(char.IsDigit) ? null : "The account number must be 6 to 10 digits.";
        }

        // Sets up or changes the direct debit; the reason it can't, or null.
        public string SetDirectDebit(MemberPayments payments, BankAccountInfo bankAccount, int? cardId, PaymentFrequency frequency, DateTime start, bool escalation)
        {
            if (PremiumFor(payments, frequency) == null || frequency == PaymentFrequency.Weekly)
            {
                return "The frequency is not offered.";
            }

            var card = cardId.HasValue ? payments.Cards.FirstOrDefault(c => c.Id == cardId.Value) : null;
            if (card == null)
            {
                var problem = CheckBankAccount(bankAccount);
                if (problem != null)
                {
                    return cardId.HasValue ? "The card is not one of the member's cards." : problem;
                }
            }
            else if (frequency == PaymentFrequency.Fortnightly)
            {
                return "A card is not debited fortnightly.";
            }

            var dates = DebitDatesFor(payments, start);
            if (start.Date != dates.SelectedDate)
            {
                return "The first debit date is outside the days offered.";
            }

            bankAccount = card == null ? Copy(bankAccount, Banks[bankAccount.BsbNumber].Name) : null;
            if (bankAccount != null)
            {
                bankAccount.Escalation = escalation;
            }

            payments.Option = PaymentOption.DirectDebit;
            payments.Frequency = frequency;
            payments.DirectDebit = new DirectDebitArrangement
            {
                BankAccount = bankAccount,
                CardId = card?.Id,
                Frequency = frequency,
                NextDebitDate = start.Date,
                Escalation = escalation,
                RequestedDate = DateTime.UtcNow,
            };
            Mirror(payments);
            return null;
        }

        // Saves the card a processor token stands for, once: the same token again gives the same card.
        public SavedCard SaveCard(MemberPayments payments, long? personId, string token, string holderName)
        {
            var saved = payments.Cards.FirstOrDefault(c => c.Token == token);
            if (saved != null)
            {
                return saved;
            }

            var card = CardProcessor.Redeem(token);
            if (card == null)
            {
                return null;
            }

            saved = new SavedCard
            {
                Id = nextCardId++, PersonId = personId, Token = token, HolderName = string.IsNullOrWhiteSpace(holderName) ? card.HolderName : holderName,
                Brand = card.Brand, LastFour = card.LastFour, Expiry = card.Expiry,
            };
            payments.Cards.Add(saved);
            return saved;
        }

        // A single payment by bank account or saved card: a card is authorised by the processor and settles now; a
        // bank debit settles on its day (pending until then). Settling moves the paid-to date by the days it covers.
        public SinglePayment Pay(MemberPayments payments, decimal amount, DateTime paymentDate, BankAccountInfo bankAccount, int? cardId, out string problem)
        {
            problem = amount <= 0 ? "The amount must be more than zero." : null;
            var card = cardId.HasValue ? payments.Cards.FirstOrDefault(c => c.Id == cardId.Value) : null;
            if (problem == null && cardId.HasValue && card == null)
            {
                problem = "The card is not one of the member's cards.";
            }

            if (problem == null && card == null)
            {
                problem = CheckBankAccount(bankAccount);
            }

            if (problem != null)
            {
                return null;
            }

            var payment = new SinglePayment
            {
                ReceiptId = nextReceipt, TransactionId = nextReceipt + 500000, Amount = amount, RequestedDate = DateTime.UtcNow,
                PaymentDate = paymentDate.Date < Today ? Today : paymentDate.Date, CardId = card?.Id,
                BankAccount = card == null ? Copy(bankAccount, Banks[bankAccount.BsbNumber].Name) : null, Status = "Pending",
            };
            nextReceipt++;
            if (card != null)
            {
                payment.PaymentDate = Today;
                payment.RejectionReason = CardProcessor.Authorise(card.Token, amount, Today);
                payment.Status = payment.RejectionReason == null ? "Approved" : "Declined";
            }

            payments.Payments.Add(payment);
            if (payment.Status == "Approved")
            {
                Settle(payments, payment);
            }

            SettleDuePayments(payments);
            return payment;
        }

        public static IEnumerable<SinglePayment> Pending(MemberPayments payments) => payments.Payments.Where(p => p.Status == "Pending");

        private void SettleDuePayments(MemberPayments payments)
        {
            foreach (var payment in Pending(payments).Where(p => p.PaymentDate <= Today).ToList())
            {
                payment.Status = "Approved";
                Settle(payments, payment);
            }
        }

        private void Settle(MemberPayments payments, SinglePayment payment)
        {
            payments.DatePaidTo = payments.DatePaidTo.AddDays(DaysCoveredBy(payments, payment.Amount));
            payment.NewDatePaidTo = payments.DatePaidTo;
            Mirror(payments);
        }

        private static BankAccountInfo Copy(BankAccountInfo account, string bankName) => new BankAccountInfo
        {
            AccountName = account.AccountName, AccountNumber = account.AccountNumber, BsbNumber = account.BsbNumber,
            BranchName = account.BranchName, FinancialInstitutionName = bankName, Escalation = account.Escalation,
        };

        private static string PremiumFrequencyName(PaymentFrequency frequency) => frequency switch
        {
            PaymentFrequency.Semiannually => "HalfYearly",
            PaymentFrequency.Annually => "Yearly",
            _ => frequency.ToString(),
        };

        private MemberPayments SeedPayments(MembershipInfo membership)
        {
            var financials = membership.Financials;
            var direct = financials?.DirectDebit;
            var paidTo = membership.Cover?.DatePaidTo.Date ?? Today;
            var payments = new MemberPayments
            {
                MembershipNumber = membership.MembershipId ?? 0,
                AnnualPremium = (decimal)(membership.Cover?.TotalAmount ?? 0),
                Option = direct != null ? PaymentOption.DirectDebit : PaymentOption.AgentBranch,
                Frequency = Enum.TryParse(financials?.Frequency, out PaymentFrequency frequency) ? frequency : PaymentFrequency.Monthly,
                DatePaidTo = paidTo,
            };
            if (direct != null)
            {
                payments.DirectDebit = new DirectDebitArrangement
                {
                    BankAccount = new BankAccountInfo
                    {
                        AccountName = direct.AccountName, AccountNumber = "12345678", BsbNumber = direct.Bsb, FinancialInstitutionName = direct.Institute?.Name,
                    },
                    Frequency = payments.Frequency,
                    NextDebitDate = direct.ScheduleProcessDate == default ? paidTo : direct.ScheduleProcessDate.Date,
                    RequestedDate = membership.Cover?.MembershipStartDate.Date ?? Today,
                };
            }

            return payments;
        }

        // The membership snapshot reads what the payments hold.
        private void Mirror(MemberPayments payments)
        {
            if (!Memberships.TryGetValue(payments.MembershipNumber, out var membership))
            {
                return;
            }

            var premium = PremiumFor(payments, payments.Frequency);
            if (membership.Cover != null)
            {
                membership.Cover.DatePaidTo = payments.DatePaidTo;
                membership.Cover.PaymentFrequency = PremiumFrequencyName(payments.Frequency);
            }

            if (membership.Financials != null)
            {
                membership.Financials.DatePaidTo = membership.Financials.PremiumDateTo = payments.DatePaidTo;
                membership.Financials.Frequency = payments.Frequency.ToString();
                membership.Financials.PremiumAmount = premium ?? membership.Financials.PremiumAmount;
                membership.Financials.PaymentSchedule = payments.DirectDebit?.NextDebitDate ?? membership.Financials.PaymentSchedule;
                var bank = payments.DirectDebit?.BankAccount;
                if (bank != null && membership.Financials.DirectDebit != null)
                {
                    var last = bank.AccountNumber.Length > 4 ? bank.AccountNumber.Substring(bank.AccountNumber.Length - 4) : bank.AccountNumber;
                    membership.Financials.DirectDebit.Bsb = bank.BsbNumber;
                    membership.Financials.DirectDebit.AccountName = bank.AccountName;
                    membership.Financials.DirectDebit.AccountNumber = "****" + last;
                    membership.Financials.DirectDebit.ScheduleProcessDate = payments.DirectDebit.NextDebitDate;
                }
            }

            if (membership.MembershipPaymentDetails != null)
            {
                membership.MembershipPaymentDetails.CoveredUntilDate = payments.DatePaidTo;
                membership.MembershipPaymentDetails.PaymentFrequency = PremiumFrequencyName(payments.Frequency);
                membership.MembershipPaymentDetails.Premium = premium ?? membership.MembershipPaymentDetails.Premium;
            }
        }
    }
}
