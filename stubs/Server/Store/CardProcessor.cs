// Stand-in for the card gateway behind the app's card page and card payments. It tokenises a card that passes its
// checks (13 to 19 digits passing the Luhn check, a holder name, an expiry month not yet past) and authorises a charge
// against a token by its own rule: at most DailyLimit a card a day, and not after the card's expiry. It only records
// what it authorised; it never charges anything. Its card page answers the card form with a page whose script hands
// the card details, or the refusal, to the app's card web view (AnswerPage).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Stubs.Server.Models;

namespace Stubs.Server
{
    // The card details the card page hands the app (the app's CardDetails), by their JSON names.
    public sealed class CardEntryResult
    {
        [JsonProperty("secureTransactionToken")]
        public string Token { get; set; }

        [JsonProperty("cardHolderName")]
        public string CardholderName { get; set; }

        [JsonProperty("lastFourDigits")]
        public string LastFourDigits { get; set; }

        [JsonProperty("expiryDate")]
        public string ExpiryDate { get; set; }

        [JsonProperty("creditCardBrand")]
        public string Brand { get; set; }
    }

    public sealed class CardProcessor
    {
        public const decimal DailyLimit = 10000m;

        private readonly Dictionary<string, SavedCard> tokens = new Dictionary<string, SavedCard>();
        private readonly Dictionary<(string Token, DateTime Day), decimal> authorised = new Dictionary<(string, DateTime), decimal>();

        // A token for a card that passes the checks; otherwise null and the reason.
        public CardEntryResult Tokenise(string number, string holderName, int expiryMonth, int expiryYear, out string problem)
        {
            var digits = new string((number ?? string.Empty).Where(c => c != ' ' && c != '-').ToArray());
            problem = digits.Length < 13 || digits.Length > 19 || !digits.All(char.IsDigit) || !PassesLuhn(digits) ? "The card number is not valid."
                : string.IsNullOrWhiteSpace(holderName) ? "The card holder's name is required."
                : expiryMonth < 1 || expiryMonth > 12 || new DateTime(expiryYear, expiryMonth, 1).AddMonths(1) <= MemoryStore.Today ? "The card has expired."
                : null;
            if (problem != null)
            {
                return null;
            }

            var card = new SavedCard
            {
                Token = "tok_" + Guid.NewGuid().ToString("N"), HolderName = holderName.Trim(), Brand = BrandOf(digits), LastFour = digits.Substring(digits.Length - 4),
                Expiry = new DateTime(expiryYear, expiryMonth, 1).AddMonths(1).AddDays(-1),
            };
            tokens[card.Token] = card;
            return new CardEntryResult
            {
                Token = card.Token, CardholderName = card.HolderName, LastFourDigits = card.LastFour, ExpiryDate = card.Expiry.ToString("MM/yy"),
                Brand = card.Brand switch { CardBrand.VisaCard => "visa", CardBrand.MasterCard => "mastercard", CardBrand.Amex => "amex", _ => card.Brand.ToString().ToLowerInvariant() },
            };
        }

        // The page the card form is answered with, as the hosted card page's: its script calls the app's JavaScript
        // interface ("android") with the card details (submitToAndroid) or the refusal (errorReceived, as the app's
        // ErrorResponse: {"data":{"error":{"message":...}}}).
        public static string AnswerPage(CardEntryResult card, string problem)
        {
            var call = card != null ? "submitToAndroid(" + Literal(JsonConvert.SerializeObject(card))
                : "errorReceived(" + Literal(JsonConvert.SerializeObject(new { data = new { error = new { message = problem } } }));
            return "<html><body><script>android." + call + ");</script></body></html>";
        }

        // A JavaScript string literal, safe inside a script element.
        private static string Literal(string text) => System.Text.Json.JsonSerializer.Serialize(text);

        // The card a token stands for, or null for a token it didn't issue.
        public SavedCard Redeem(string token) => token != null && tokens.TryGetValue(token, out var card) ? card : null;

        // Null when the charge is authorised; otherwise the reason it is declined.
        public string Authorise(string token, decimal amount, DateTime day)
        {
            var card = Redeem(token);
            if (card == null)
            {
                return "Unknown card token.";
            }

            if (day.Date > card.Expiry)
            {
                return "The card has expired.";
            }

            authorised.TryGetValue((token, day.Date), out var total);
            if (total + amount > DailyLimit)
            {
                return "Declined: over the card's daily limit.";
            }

            authorised[(token, day.Date)] = total + amount;
            return null;
        }

        private static bool PassesLuhn(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    d = d * 2 > 9 ? d * 2 - 9 : d * 2;
                }

                sum += d;
            }

            return sum % 10 == 0;
        }

        private static CardBrand BrandOf(string digits) =>
            digits[0] == '4' ? CardBrand.VisaCard
            : digits.StartsWith("34") || digits.StartsWith("37") ? CardBrand.Amex
            : digits[0] == '5' && digits[1] >= '1' && digits[1] <= '5' ? CardBrand.MasterCard
            : digits.StartsWith("36") || digits.StartsWith("38") ? CardBrand.DinersClub
            : CardBrand.BankCard;
    }
}
