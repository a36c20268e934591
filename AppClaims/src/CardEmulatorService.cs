/*
 * Answers NFC readers as an Android host card emulation service, replying to a matching SELECT
 * command with the stored digital card's number, expiry year and membership id. ProcessCommandApdu
 * compares the command's opening bytes with two prebuilt SELECT commands. On a match it returns
 * null at once and starts a background task. That task loads the card from storage, sends the
 * reply with SendResponseApdu and then runs feedback, analytics and app launch in parallel. Each
 * new match cancels the previous tap's token, so an older pending task stops at its next
 * cancellation check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Nfc.CardEmulators;
using Android.OS;
using Android.Runtime;
using Android.Util;
using CommunityToolkit.Mvvm.Messaging;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.Framework.Storage.InsecureStorage;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Xamarin.KotlinX.Coroutines;

namespace App.Claims
{
    /// <summary>
    /// Service to handle NFC communication.
    /// </summary>
    [Service(Exported = true, Enabled = true, Permission = "android.permission.BIND_NFC_SERVICE")]
    [IntentFilter(new[] { "android.nfc.cardemulation.action.HOST_APDU_SERVICE" })]
    [MetaData("android.nfc.cardemulation.host_apdu_service", Resource = "@xml/aid_list")]
    public class CardEmulatorService : HostApduService
    {
        /// <summary>
        /// The digital card done intent filter.
        /// </summary>
        public const string TapDoneAction = "digital.card.tap.done";

        private const string LogTag = "HostCardEmulatorService";
        // Composite format for the reply text: the card-number-and-year text, the literal
        // characters 7201, then the membership id.
        private const string AidRegistered = "{0}7201{1}";
        // ISO 7816-4 SELECT-by-name header (CLA, INS, P1, P2) that BuildSelectAidCommand puts
        // before the length and the AID.
        private const string SelectAidApdu = "00A40400";
        private const string MaestroAid = "A000000750";
        private const string MastercardAid = "A000000860";

        private static readonly byte[] ProtocolResponseB01;
        private static readonly byte[] InvalidApduResponse;

        private static readonly byte[] SelectAidMaestro = BuildSelectAidCommand(MaestroAid);
        private static readonly byte[] SelectAidMastercard = BuildSelectAidCommand(MastercardAid);

        // Container services resolved on first use, so the container must be built before the
        // first tap reaches any of them.
        private static readonly Lazy<IEventPublisher> HomePassStorage = new(() => ContainerBootstrap.Container.Resolve<IEventPublisher>());
        private static readonly Lazy<IUserFeedbackService> DialogService = new(() => ContainerBootstrap.Container.Resolve<IUserFeedbackService>());
        private static readonly Lazy<IMessenger> SharedMessenger = new(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        // Wraps the three lazies above; its first use also forces the container lookups they
        // defer.
        private static readonly Lazy<AndroidDeviceService> HapticFeedback = new(() => new AndroidDeviceService(HomePassStorage, DialogService, null, SharedMessenger));

        private IAnalyticsService? _nfcLogger;
        private CardDetails? _currentUserCard;
        // Replaced on each matched tap; ShowAlertService cancels the old source before creating
        // the new one.
        private CancellationTokenSource? _waitForResetCts;

        static CardEmulatorService()
        {
            // Appended after the card text as the status bytes 90 00 of every successful reply.
            ProtocolResponseB01 = HexBytes.FromHex("9000");

            InvalidApduResponse = HexBytes.FromHex(ResourceStrings.GetString(32219));
        }

        public CardEmulatorService()
        {
        }

        public CardEmulatorService(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // The values AidMatch.Missing and AidMatch.Unrecognised fall to the default branch of the
        // caller's switch, which only vibrates.
        // What a tap answers with: the card number with its expiry year, and the membership id.
        private sealed class CardDetails
        {
            /// <summary>
            /// Holds more than the expiry: GetUserCardAsync stores the card number, a slash and the
            /// two-digit expiry year here.
            /// </summary>
            public string? Expiry { get; set; }

            public string? StringMembershipId { get; set; }
        }

        private enum AidMatch
        {
            FirstAid = 0,
            SecondAid = 1,
            TooShort = 2,
            Missing = 3,
            Unrecognised = 4,
        }

        /// <inheritdoc />
        public override void OnDeactivated([GeneratedEnum] DeactivationReason reason)
        {
            // Only logs; a background reply task started by an earlier tap is not cancelled here.
            Log.Debug(LogTag, $"[Card Lifecycle] NFC card deactivated. Reason: {Enum.GetName(typeof(DeactivationReason), reason)}");
        }

        /// <inheritdoc />
        public override byte[]? ProcessCommandApdu(byte[]? commandApdu, Bundle extras)
        {
            // Any exception is logged and the method falls through to return null, so the reader
            // never sees it as a response.
            try
            {
                // handle command and response
                if (commandApdu is null)
                {
                    LogEvent(false, "Command apud was undefined or null");
                    return InvalidApduResponse;
                }

                // The result picks the outcome: a too-short command gets the error bytes at once,
                // a matching AID starts the deferred reply, and any other case only vibrates.
                var cardType = HandleCommandApdu(commandApdu);

                switch (cardType)
                {
                    case AidMatch.TooShort:
                        return InvalidApduResponse;
                    case AidMatch.FirstAid:
                    case AidMatch.SecondAid:
                        ShowAlertService();
                        break;
                    default:
                        Vibrate(VibrationType.Long);
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Error(LogTag, exception.ToString());
                LogEvent(false, exception.Message);
            }

            // Under the HostApduService contract a null return means the reply comes later through
            // SendResponseApdu, which the background task does on a match.
            return null;
        }

        private static byte[] BuildSelectAidCommand(string aid)
        {
            // Half the AID's hex character count, written as decimal text between the header and
            // the AID before the whole string is parsed as hex.
            var length = aid.Length / 2;
            return HexBytes.FromHex(SelectAidApdu + length.ToString() + aid);
        }

        private AidMatch HandleCommandApdu(byte[] commandApdu)
        {
            if (commandApdu == null)
            {
                return AidMatch.Missing;
            }

            // Only the first bytes of the command are compared, as many as the prebuilt command
            // holds; trailing bytes such as Le are ignored.
            var selectAid = SelectAidMastercard.Length;

            if (commandApdu.Length < selectAid)
            {
                LogEvent(false, "NFC Tap failed, incompatible terminal!");
                return AidMatch.TooShort;
            }

            var receivedSelectAid = commandApdu.Take(selectAid).ToArray();

            if (SelectAidMaestro.SequenceEqual(receivedSelectAid))
            {
                return AidMatch.FirstAid;
            }

            if (SelectAidMastercard.SequenceEqual(receivedSelectAid))
            {
                return AidMatch.SecondAid;
            }

            LogEvent(false, "AID does not match any available payment card!");

            return AidMatch.Unrecognised;
        }

        private void ShowAlertService()
        {
            // Cancelling first makes a tap that is still loading the card drop out before it sends
            // a stale reply.
            _waitForResetCts?.Cancel();
            _waitForResetCts = new CancellationTokenSource();
            var token = _waitForResetCts.Token;

            try
            {
                // The task is not awaited, so ProcessCommandApdu can return null straight away.
                Task.Run(HandleCardTapAsync, token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task HandleCardTapAsync()
        {
            // Reads the field when the task runs, so it receives the token of whichever source is
            // current at that moment.
            await OnAppBackgroundedAsync(_waitForResetCts!.Token);
        }

        private async Task OnAppBackgroundedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Checked before and after the storage read, so a newer tap can stop this one at
                // either point; once the reply is sent, no more checks are made.
                cancellationToken.ThrowIfCancellationRequested();

                var userCard = await GetUserCardAsync();

                cancellationToken.ThrowIfCancellationRequested();

                // A null card covers an empty stored string and JSON that deserializes to null;
                // the failure path plays a long vibration.
                if (userCard is null || string.IsNullOrWhiteSpace(userCard.Expiry))
                {
                    NotifyUnhandled();
                    Vibrate(VibrationType.Long);
                    LogEvent(false, DigitalCardStatusConstants.NoUserOrCardFound);
                    return;
                }

                // Example: card number 123, expiry in 2027 and membership id M9 give Expiry
                // "123/27" and the text "123/277201M9".
                var accountNumber = string.Format(AidRegistered, userCard.Expiry, userCard.StringMembershipId);

                var response = Encoding.UTF8.GetBytes(accountNumber);

                // The UTF-8 bytes of that text come first, followed by the two status bytes.
                SendResponseApdu(HexBytes.Concat(response, ProtocolResponseB01));

                await HapticHandlingAsync();
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task<CardDetails?> GetUserCardAsync()
        {
            // JSON errors are not caught here; OnAppBackgroundedAsync catches only cancellation,
            // so such an error ends the background task.
            var homepass = await HomePassStorage.Value.GetStringAsync(MyBravavelConstants.AndroidDefaultDigitalCardNameKey);

            if (string.IsNullOrEmpty(homepass))
            {
                return null;
            }

            var userCardDetails = JsonConvert.DeserializeObject<DigitalCard3>(homepass);

            if (userCardDetails is null)
            {
                return null;
            }

            // Also kept in a field, overwritten by each successful load.
            _currentUserCard = new CardDetails
            {
                Expiry = userCardDetails.CardNumber + "/" + userCardDetails.ExpiryDate.ToString("yy"),
                StringMembershipId = userCardDetails.StringMembershipId,
            };

            return _currentUserCard;
        }

        private async Task HapticHandlingAsync()
        {
            // The four actions run on the thread pool at once; WhenAll waits for all of them and
            // rethrows if any fails.
            await Task.WhenAll(
                Task.Run(ShowAppNotification),
                Task.Run(HapticSuccess),
                Task.Run(ShowInformationNotification),
                Task.Run(LogSuccess));
        }

        private void HapticSuccess()
        {
            Vibrate(VibrationType.Short);
        }

        private void Vibrate(VibrationType vibrationType)
        {
            // Devices without a vibrator skip all haptics quietly.
            if (!HapticFeedback.Value.HasVibrator)
            {
                return;
            }

            // The cast keeps the numeric value, so each VibrationType member maps to the
            // VibrationPattern member with the same value.
            HapticFeedback.Value.Vibrate((VibrationPattern)vibrationType);
        }

        private void LogSuccess()
        {
            LogEvent(true);
        }

        private void LogEvent(bool isSuccess, string? json = null)
        {
            try
            {
                // Resolved on first use and reused for the life of the service instance.
                if (_nfcLogger == null)
                {
                    _nfcLogger = ContainerBootstrap.Container.Resolve<IAnalyticsService>();
                }

                if (isSuccess)
                {
                    _nfcLogger.LogEvent(AnalyticsEvents.PaymentCardTapSuccess, null, false, false, null);
                }
                else
                {
                    // Failures send one key-value pair whose value is the reason text; with no
                    // reason given, that value is null.
                    _nfcLogger.LogEvent(
                        AnalyticsEvents.PaymentCardTapError,
                        new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>(AnalyticsEvents.PaymentCardTapErrorReasonEntryKey, json),
                        },
                        false,
                        false,
                        null);
                }
            }
            catch (Exception)
            {
            }
        }

        private void ShowInformationNotification()
        {
            HapticFeedback.Value.PlayNotification(NotificationSound.Default);
        }

        private void ShowAppNotification()
        {
            var currentActivity = Platform.CurrentActivity;

            // With no current activity the service starts from a non-activity context, which
            // Android only allows with NewTask.
            if (currentActivity is null)
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ReorderToFront);
                intent.PutExtra("HomePass", true);
                intent.PutExtra("extra_faq_id", "faq_id");

                // Builds a back stack of two activities: the lead-up intent below and the HomePass
                // intent on top, so Back from the top lands on the lead-up screen.
                var stackBuilder = AndroidX.Core.App.TaskStackBuilder.Create(this);
                var leadUpIntent = new Intent(this, typeof(MainActivity));
                leadUpIntent.PutExtra("extra_faq_id", ResourceStrings.GetString(32052));

                stackBuilder.AddNextIntent(leadUpIntent);
                stackBuilder.AddNextIntent(intent);
                stackBuilder.StartActivities();
            }
            else
            {
                var intent = new Intent(currentActivity, typeof(MainActivity));
                // ReorderToFront brings an existing MainActivity instance forward instead of
                // stacking a new one.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.PutExtra("HomePass", true);
                intent.PutExtra("extra_faq_id", "faq_id");
                currentActivity.StartActivity(intent);
            }
        }
    }
}
