/*
 * Runs a six-digit PIN pad and a biometric prompt for an app lock screen. Digit commands add to a
 * private entered-PIN string on the main thread. At six digits, SubmitPinAsync checks the PIN
 * through the app lock service and updates a failure count stored under LockKey. It then either
 * unlocks or shows warnings, and at five failures it forces logout. Biometric availability
 * combines four flags, and together with a biometric-visible flag it decides when listening
 * starts. Some biometric errors disable biometrics for a 30-second timer countdown, and shared
 * messages either reload the biometric state or reset the failure count until deactivation
 * unregisters them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Represents a pin pad view model.
    /// </summary>
    public sealed class PinLoginViewModel : DeactivatableBase
    {
        /// <summary>
        /// Key under which the failed attempt count is stored.
        /// </summary>
        public const string LockKey = "lock";

        /// <summary>
        /// Created with a count of one and used only by BeginBiometricListening, which acquires and
        /// releases it back to back.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);

        /// <summary>
        /// Every dependency is held as a Lazy, so each service is resolved on its first .Value
        /// access rather than when the view model is built.
        /// </summary>
        private readonly Lazy<IAppLockService> appLockService;
        private readonly Lazy<IDeviceCapabilities> biometricIdService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IExtendedDialogService> viewAlertService;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<ILogoutService> logoutService;
        private readonly Lazy<IAnalyticsTracker> logger;
        private readonly Lazy<IMainThreadDispatcher> mainThreadService;
        private readonly Lazy<ISharedMessenger> sharedMessenger;

        /// <summary>
        /// Command fields start null and are built by the matching public properties on first read;
        /// after that the same instance is returned.
        /// </summary>
        private RelayCommand oneCommand;
        private RelayCommand twoCommand;
        private RelayCommand threeCommand;
        private RelayCommand fourCommand;
        private RelayCommand fiveCommand;
        private RelayCommand sixCommand;
        private RelayCommand sevenCommand;
        private RelayCommand eightCommand;
        private RelayCommand nineCommand;
        private RelayCommand zeroCommand;
        private RelayCommand backspaceCommand;
        private RelayCommand forgotPinCommand;

        /// <summary>
        /// Backing fields for the bindable properties; isBiometricAvailableAndEnabled is derived
        /// from isBiometricEnabled, hasBiometricIdHardware, isEnrolled and useBiometricId and is
        /// written only through its setter.
        /// </summary>
        private bool isEnrolled;
        private bool isBiometricEnabled;
        private bool isBiometricAvailableAndEnabled;
        private bool hasBiometricIdHardware;
        private bool useBiometricId;
        private int secondsRemaining;
        private string firstName;
        /// <summary>
        /// Holds the digits typed so far, at most six, and is read and written only through Pin1.
        /// </summary>
        private string enteredPins;
        /// <summary>
        /// Each pinNIsVisible flag is true once at least N digits are entered; DisplayLocation
        /// recomputes all six together.
        /// </summary>
        private bool pin1IsVisible;
        private bool pin2IsVisible;
        private bool pin3IsVisible;
        private bool pin4IsVisible;
        private bool pin5IsVisible;
        private bool pin6IsVisible;
        /// <summary>
        /// True between BeginBiometricListening and StopBiometricListening; the availability setter
        /// and the end of a countdown restart listening only while it is set.
        /// </summary>
        private bool biometricVisible;
        /// <summary>
        /// Non-null only while a biometric lockout countdown runs; the last tick or
        /// ResetBiometricTimeout disposes and clears it.
        /// </summary>
        private CountdownTimer countdownTimer;
        /// <summary>
        /// Count of consecutive failed PIN checks, loaded at construction and saved after each
        /// validated attempt; success, ForceLogout and an authority change set it back to zero.
        /// </summary>
        private int failedAttempts;

        /// <summary>
        /// Initializes a new instance of the <see cref="PinLoginViewModel" /> class.
        /// </summary>
        /// <param name="appLockService">App lock service.</param>
        /// <param name="secureKeyStore">Secure Key Store.</param>
        /// <param name="biometricIdService">Device capabilities.</param>
        /// <param name="viewAlertService">Dialog service.</param>
        /// <param name="membershipService">Membership service.</param>
        /// <param name="logoutService">Logout service.</param>
        /// <param name="logger">Analytics tracker.</param>
        /// <param name="mainThreadService">Main thread dispatcher.</param>
        /// <param name="sharedMessenger">Shared messenger.</param>
        public PinLoginViewModel(
            Lazy<IAppLockService> appLockService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IDeviceCapabilities> biometricIdService,
            Lazy<IExtendedDialogService> viewAlertService,
            Lazy<MembershipService> membershipService,
            Lazy<ILogoutService> logoutService,
            Lazy<IAnalyticsTracker> logger,
            Lazy<IMainThreadDispatcher> mainThreadService,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            this.appLockService = appLockService;
            this.secureKeyStore = secureKeyStore;
            this.biometricIdService = biometricIdService;
            this.viewAlertService = viewAlertService;
            this.membershipService = membershipService;
            this.logoutService = logoutService;
            this.logger = logger;
            this.mainThreadService = mainThreadService;
            this.sharedMessenger = sharedMessenger;

            // Cleared before IsBiometricEnabled is set, so the recomputation in that setter cannot
            // start listening while the view model is still being built.
            this.biometricVisible = false;
            this.IsBiometricEnabled = true;
            // Starting from an empty string rather than null lets EnterDigitAsync,
            // OnBackspacePressed and DisplayLocation read Length without a null check.
            this.Pin1 = string.Empty;
            // The failure count saved by VerifyPinAsync carries over a restart of the app.
            this.failedAttempts = Task.Run(async () => await ((IDataStore)this.secureKeyStore.Value).GetIntAsync(LockKey)).GetAwaiter().GetResult() ?? 0;

            // Reads the stored biometric preference synchronously and queues the device and name
            // values onto the main thread.
            this.RefreshBiometricState();

            // Both subscriptions use this instance as the recipient, which is the key
            // OnDeactivated passes to Unregister.
            this.sharedMessenger.Value.Register<RefreshRequestedMessage>(this, this.OnRefreshRequested);
            this.sharedMessenger.Value.Register<AuthorityChangedMessage>(this, this.OnAuthorityChanged);
        }

        /// <summary>
        /// Event invoked when a PIN or biometric authentication attempt has a result.
        /// </summary>
        public event EventHandler<LoginResultEventArgs> AuthenticationStatusChanged;

        /// <summary>
        /// Event invoked when the failed attempt count has been reset.
        /// </summary>
        public event EventHandler<LogoutEventArgs> FailedAttemptsReset;

        /// <summary>
        /// Gets the command that enters the digit one.
        /// </summary>
        public RelayCommand OneCommand => this.oneCommand ??= new RelayCommand(this.EnterOne);

        /// <summary>
        /// Gets the command that enters the digit two.
        /// </summary>
        public RelayCommand TwoCommand => this.twoCommand ??= new RelayCommand(this.EnterTwo);

        /// <summary>
        /// Gets the command that enters the digit three.
        /// </summary>
        public RelayCommand ThreeCommand => this.threeCommand ??= new RelayCommand(this.EnterThree);

        /// <summary>
        /// Gets the command that enters the digit four.
        /// </summary>
        public RelayCommand FourCommand => this.fourCommand ??= new RelayCommand(this.EnterFour);

        /// <summary>
        /// Gets the command that enters the digit five.
        /// </summary>
        public RelayCommand FiveCommand => this.fiveCommand ??= new RelayCommand(this.EnterFive);

        /// <summary>
        /// Gets the command that enters the digit six.
        /// </summary>
        public RelayCommand SixCommand => this.sixCommand ??= new RelayCommand(this.EnterSix);

        /// <summary>
        /// Gets the command that enters the digit seven.
        /// </summary>
        public RelayCommand SevenCommand => this.sevenCommand ??= new RelayCommand(this.EnterSeven);

        /// <summary>
        /// Gets the command that enters the digit eight.
        /// </summary>
        public RelayCommand EightCommand => this.eightCommand ??= new RelayCommand(this.EnterEight);

        /// <summary>
        /// Gets the command that enters the digit nine.
        /// </summary>
        public RelayCommand NineCommand => this.nineCommand ??= new RelayCommand(this.EnterNine);

        /// <summary>
        /// Gets the command that enters the digit zero.
        /// </summary>
        public RelayCommand ZeroCommand => this.zeroCommand ??= new RelayCommand(this.EnterZero);

        /// <summary>
        /// Gets backspace command will erase last entered characrer.
        /// </summary>
        public RelayCommand BackspaceCommand => this.backspaceCommand ??= new RelayCommand(this.OnBackspacePressed);

        /// <summary>
        /// Gets forgot pin command will display ForgotPin.
        /// </summary>
        public RelayCommand ForgotPinCommand => this.forgotPinCommand ??= new RelayCommand(this.OnForgotPinPressed);

        /// <summary>
        /// Gets is the biometric Id enrolled.
        /// </summary>
        public bool IsBiometricIdEnrolled
        {
            get => this.isEnrolled;

            private set
            {
                this.SetProperty(ref this.isEnrolled, value);
                // Recomputes the combined flag after every write. The HasBiometricIdHardware and
                // UseBiometricId setters do not recompute it, so their new values count only when
                // this setter or IsBiometricEnabled's runs next.
                this.IsBiometricAvailableAndEnabled = this.IsBiometricEnabled &&
                                                      this.HasBiometricIdHardware &&
                                                      this.IsBiometricIdEnrolled &&
                                                      this.UseBiometricId;
            }
        }

        /// <summary>
        /// Gets a value indicating whether biometrics is enabled.
        /// </summary>
        public bool IsBiometricEnabled
        {
            get => this.isBiometricEnabled;

            private set
            {
                this.SetProperty(ref this.isBiometricEnabled, value);
                // Same four-way conjunction as in IsBiometricIdEnrolled; for example, ending a
                // countdown sets this to true, and the combined flag becomes true only if
                // hardware, enrollment and the user preference are also true.
                this.IsBiometricAvailableAndEnabled = this.IsBiometricEnabled &&
                                                      this.HasBiometricIdHardware &&
                                                      this.IsBiometricIdEnrolled &&
                                                      this.UseBiometricId;
            }
        }

        /// <summary>
        /// Gets is there a biometric available and enabled on the device.
        /// </summary>
        public bool IsBiometricAvailableAndEnabled
        {
            get => this.isBiometricAvailableAndEnabled;
            private set
            {
                // SetProperty returns true only when the value actually changes, so listening is
                // re-requested once per transition and not on repeated writes of the same value.
                if (this.SetProperty(ref this.isBiometricAvailableAndEnabled, value))
                {
                    // Runs for both directions of the change; on a change to false,
                    // BeginBiometricListening finds the combined flag off and starts nothing.
                    if (this.biometricVisible)
                    {
                        this.BeginBiometricListening();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether device supports biometric identification.
        /// </summary>
        public bool HasBiometricIdHardware
        {
            get => this.hasBiometricIdHardware;
            private set => this.SetProperty(ref this.hasBiometricIdHardware, value);
        }

        /// <summary>
        /// Gets a value indicating whether device supports FaceId.
        /// </summary>
        public bool HasFaceSensor => this.biometricIdService.Value.HasFaceIdentification;

        /// <summary>
        /// Gets a value indicating whether user wants to use biometrics.
        /// </summary>
        public bool UseBiometricId
        {
            get => this.useBiometricId;
            private set => this.SetProperty(ref this.useBiometricId, value);
        }

        /// <summary>
        /// Gets the seconds remaining until biometrics is reenabled.
        /// </summary>
        public int BiometricIdTimeoutSeconds
        {
            get => this.secondsRemaining;
            private set => this.SetProperty(ref this.secondsRemaining, value);
        }

        /// <summary>
        /// Gets the name used to greet the member.
        /// </summary>
        public string FirstName
        {
            get => this.firstName;
            private set => this.SetProperty(ref this.firstName, value);
        }

        /// <summary>
        /// Gets PIN visibility value based on position.
        /// </summary>
        public bool IsPin1Set
        {
            get => this.pin1IsVisible;
            private set => this.SetProperty(ref this.pin1IsVisible, value);
        }

        /// <summary>
        /// Gets PIN visibility value based on position.
        /// </summary>
        public bool IsPin2Set
        {
            get => this.pin2IsVisible;
            private set => this.SetProperty(ref this.pin2IsVisible, value);
        }

        /// <summary>
        /// Gets PIN visibility value based on position.
        /// </summary>
        public bool IsPin3Set
        {
            get => this.pin3IsVisible;
            private set => this.SetProperty(ref this.pin3IsVisible, value);
        }

        /// <summary>
        /// Gets PIN visibility value based on position.
        /// </summary>
        public bool IsPin4Set
        {
            get => this.pin4IsVisible;
            private set => this.SetProperty(ref this.pin4IsVisible, value);
        }

        /// <summary>
        /// Gets PIN visibility value based on position.
        /// </summary>
        public bool IsPin5Set
        {
            get => this.pin5IsVisible;
            private set => this.SetProperty(ref this.pin5IsVisible, value);
        }

        /// <summary>
        /// Gets PIN visibility value based on position.
        /// </summary>
        public bool IsPin6Set
        {
            get => this.pin6IsVisible;
            private set => this.SetProperty(ref this.pin6IsVisible, value);
        }

        /// <summary>
        /// Private holder of the entered digits. Every write also raises change notifications for
        /// six names taken from the resource table, so listeners to those names are told of each
        /// change.
        /// </summary>
        private string Pin1
        {
            get => this.enteredPins;
            set
            {
                // SetProperty notifies for Pin1 itself only when the text changes, while the six
                // calls below run on every write.
                this.SetProperty(ref this.enteredPins, value);
                this.OnPropertyChanged(ResourceStrings.GetString(15771));
                this.OnPropertyChanged(ResourceStrings.GetString(15876));
                this.OnPropertyChanged(ResourceStrings.GetString(15725));
                this.OnPropertyChanged(ResourceStrings.GetString(15650));
                this.OnPropertyChanged(ResourceStrings.GetString(15739));
                this.OnPropertyChanged(ResourceStrings.GetString(15688));
            }
        }

        /// <summary>
        /// Logs the outcome of a biometric login.
        /// </summary>
        /// <param name="isSuccessful">Whether the biometric login succeeded.</param>
        public void LogBiometricOutcome(bool isSuccessful)
        {
            // Chooses one of two StringTable event names by the flag and attaches no parameters.
            this.logger.Value.LogEvent(isSuccessful ? StringTable.Text002 : StringTable.Text001, null, true, false, null);
        }

        /// <summary>
        /// Starts listening for biometric authentication.
        /// </summary>
        public void BeginBiometricListening()
        {
            // Acquires and immediately releases the semaphore, so the call waits while any other
            // holder has it and leaves the count at one afterwards.
            this.semaphoreSlim.Wait();
            this.semaphoreSlim.Release();

            // Set before the availability check, so a later change of
            // IsBiometricAvailableAndEnabled or the end of a countdown can start listening even
            // when biometrics is off right now.
            this.biometricVisible = true;

            if (this.IsBiometricAvailableAndEnabled)
            {
                // The service reports back through OnBiometricSuccess or OnBiometricError.
                this.biometricIdService.Value.StartListeningForBiometrics(this.OnBiometricSuccess, this.OnBiometricError);
            }
        }

        /// <summary>
        /// Stop listening for biometric data from the user.
        /// </summary>
        public void StopBiometricListening()
        {
            // Cleared first, so neither the availability setter nor the countdown's last tick
            // restarts listening after this.
            this.biometricVisible = false;
            this.biometricIdService.Value.StopListeningForBiometrics();
        }

        /// <summary>
        /// Clears the entered PIN.
        /// </summary>
        public void ClearPin()
        {
            // Assigning through Pin1 raises its notifications; DisplayLocation then turns all six
            // dots off.
            this.Pin1 = string.Empty;

            this.DisplayLocation();
        }

        /// <summary>
        /// Reloads the biometric settings and the greeting name.
        /// </summary>
        public void RefreshBiometricState()
        {
            // Blocks until the store returns. A missing value comes back as null and is treated as
            // true below, so biometrics is used unless false was stored.
            bool? biometricFlag = Task.Run(async () => await ((IDataStore)this.secureKeyStore.Value).GetBoolAsync(ResourceStrings.GetString(16325))).GetAwaiter().GetResult();

            // The dispatch is not awaited, so these properties may change after this method has
            // returned.
            this.mainThreadService.Value.InvokeOnMainThreadAsync(
                () =>
                {
                    this.UseBiometricId = biometricFlag.GetValueOrDefault(true);
                    this.HasBiometricIdHardware = this.biometricIdService.Value.HasBiometricsSensor;
                    // Set last of the three flags because, among them, only this setter recomputes
                    // IsBiometricAvailableAndEnabled, and at that point it sees the hardware and
                    // preference values just written.
                    this.IsBiometricIdEnrolled = this.biometricIdService.Value.IsBiometricsEnrolled;
                    this.FirstName = this.membershipService.Value.GreetingName;
                });
        }

        /// <summary>
        /// Disables biometrics for the given number of seconds.
        /// </summary>
        /// <param name="timeoutSeconds">Seconds until biometrics is reenabled.</param>
        public void StartBiometricCountdown(int timeoutSeconds)
        {
            // Returns while a countdown already runs, so a second error neither restarts it nor
            // adds a second timer.
            if (!this.IsBiometricEnabled)
            {
                return;
            }

            // Not awaited; the timer below is created right away, and its first tick comes one
            // second later.
            this.mainThreadService.Value.InvokeOnMainThreadAsync(
                () =>
                {
                    this.IsBiometricEnabled = false;
                    this.BiometricIdTimeoutSeconds = timeoutSeconds;
                });

            // Calls OnCountdownTick after one second and then every second, with null state.
            this.countdownTimer = new CountdownTimer(this.OnCountdownTick, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Removes the two message registrations made in the constructor for this recipient
            // before the base deactivation runs.
            this.sharedMessenger.Value.Unregister<RefreshRequestedMessage>(this);
            this.sharedMessenger.Value.Unregister<AuthorityChangedMessage>(this);
            base.OnDeactivated();
        }

        private void OnCountdownTick(object state)
        {
            // The decrement is queued to the main thread and not awaited, so the check below reads
            // the property as it stands at that moment.
            this.mainThreadService.Value.InvokeOnMainThreadAsync(() => this.BiometricIdTimeoutSeconds--);

            // While the value read is still positive the timer keeps running; a 30-second
            // countdown takes about thirty ticks.
            if (this.BiometricIdTimeoutSeconds > 0)
            {
                return;
            }

            // Disposing stops further ticks, and clearing the field lets ResetBiometricTimeout see
            // that no countdown is left to stop.
            this.countdownTimer.Dispose();
            this.countdownTimer = null;

            this.mainThreadService.Value.InvokeOnMainThreadAsync(
                () =>
                {
                    // Re-enabling recomputes the combined flag; listening resumes only while the
                    // biometric prompt is marked visible.
                    this.IsBiometricEnabled = true;

                    if (this.biometricVisible)
                    {
                        this.BeginBiometricListening();
                    }
                });
        }

        /// <summary>
        /// Waits 600 ms before clearing, so the six filled dots stay shown for that time after a
        /// submission.
        /// </summary>
        private async Task ClearPinAfterDelayAsync()
        {
            await Task.Delay(600);
            this.ClearPin();
        }

        /// <summary>
        /// Each digit command wraps EnterDigitAsync in an async void method, so the command returns
        /// at the first await and does not wait for a submission to finish.
        /// </summary>
        private async void EnterOne() => await this.EnterDigitAsync(1);

        private async void EnterTwo() => await this.EnterDigitAsync(2);

        private async void EnterThree() => await this.EnterDigitAsync(3);

        private async void EnterFour() => await this.EnterDigitAsync(4);

        private async void EnterFive() => await this.EnterDigitAsync(5);

        private async void EnterSix() => await this.EnterDigitAsync(6);

        private async void EnterSeven() => await this.EnterDigitAsync(7);

        private async void EnterEight() => await this.EnterDigitAsync(8);

        private async void EnterNine() => await this.EnterDigitAsync(9);

        private async void EnterZero() => await this.EnterDigitAsync(0);

        private async Task EnterDigitAsync(int digit)
        {
            // A length above five means six digits are already entered, so extra presses are
            // ignored and the PIN never exceeds six characters.
            if (this.Pin1.Length > 5)
            {
                return;
            }

            // Appending and refreshing the dots happen together on the main thread, and the method
            // waits for both before checking the length.
            await this.mainThreadService.Value.InvokeOnMainThreadAsync(
                () =>
                {
                    this.Pin1 += digit.ToString();
                    this.DisplayLocation();
                });

            // Only the press that brings the length to exactly six submits; for example, entering
            // 6 after 12345 gives 123456 and calls SubmitPinAsync.
            if (this.Pin1.Length == 6)
            {
                await this.SubmitPinAsync();
            }
        }

        private void OnBackspacePressed()
        {
            // Does nothing on an empty PIN; otherwise it drops the last digit on the main thread,
            // so 1234 becomes 123 and the fourth dot turns off.
            if (this.Pin1.Length > 0)
            {
                this.mainThreadService.Value.InvokeOnMainThreadAsync(
                    () =>
                {
                    this.Pin1 = this.Pin1.Substring(0, this.Pin1.Length - 1);
                    this.DisplayLocation();
                });
            }
        }

        private async void OnForgotPinPressed()
        {
            // The result is passed to LogForgotPinResponse, which decides whether anything happens
            // after the dialog.
            await this.viewAlertService.Value.ShowMessage(
                AppResources.LoginScreenForgotPasswordConfirm,
                string.Empty,
                AppResources.Yes,
                AppResources.No,
                this.LogForgotPinResponse);
        }

        private async Task SubmitPinAsync()
        {
            // VerifyPinAsync has already updated and saved failedAttempts by the time it returns.
            var successful = await this.VerifyPinAsync(this.Pin1);

            if (!successful)
            {
                this.biometricIdService.Value.Vibrate(VibrationType.Short);
            }

            // Raised for both outcomes, before unlocking or failure handling begins.
            this.AuthenticationStatusChanged?.Invoke(this, new LoginResultEventArgs(AuthMode.Pin, successful));

            if (successful)
            {
                // A success is logged with the PIN method before the unlock sequence starts.
                this.logger.Value.LogEvent(
                    AnalyticsEvents.LockScreenLoginSucceeded,
                    new List<System.Collections.Generic.KeyValuePair<string, string>>
                    {
                        new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.LoginMethodKey, AnalyticsEvents.PinLoginMethod)
                    },
                    false,
                    false,
                    null);

                await this.UnlockAsync();
            }
            else
            {
                // Passes the count VerifyPinAsync has just updated; the warning or logout dialog
                // and the delayed clear run concurrently.
                await Task.WhenAll(this.HandleFailedAttemptAsync(this.failedAttempts), this.ClearPinAfterDelayAsync());
            }
        }

        private async Task CheckMembershipAsync()
        {
            // Nothing is sent unless the membership service is ready, the status is other than
            // Covered, and both MembershipId and Suffix have values.
            if (!await this.membershipService.Value.IsReadyAsync())
            {
                return;
            }

            if (this.membershipService.Value.Membership.MembershipStatus == MembershipStatus.Covered)
            {
                return;
            }

            if (this.membershipService.Value.MembershipId.HasValue && this.membershipService.Value.Suffix.HasValue)
            {
                // Sends the current identifiers, with true as the third argument, to any listener
                // for MembershipChangedMessage.
                this.sharedMessenger.Value.Send(
                    new MembershipChangedMessage(
                        this.membershipService.Value.MembershipId.Value,
                        this.membershipService.Value.Suffix.Value,
                        true));
            }
        }

        private async Task UnlockAsync()
        {
            // Runs in this order: membership check, stop biometric listening, mark the app
            // unlocked, clear the PIN after 600 ms, then cancel any biometric lockout.
            await this.CheckMembershipAsync();
            this.StopBiometricListening();
            await this.appLockService.Value.SetUnlockedAsync();
            await this.ClearPinAfterDelayAsync();
            this.ResetBiometricTimeout();
        }

        private void ResetBiometricTimeout()
        {
            // Handles both states; with no countdown running, only the flags below are reset.
            if (this.countdownTimer != null)
            {
                this.countdownTimer.Dispose();
                this.countdownTimer = null;
            }

            // Re-enabling recomputes the combined flag, and zero seconds ends any countdown
            // display.
            this.IsBiometricEnabled = true;
            this.BiometricIdTimeoutSeconds = 0;
        }

        private void DisplayLocation()
        {
            // Each flag is true once the length passes its position; with three digits, IsPin1Set
            // through IsPin3Set are true and the rest false.
            this.IsPin1Set = this.Pin1.Length > 0;
            this.IsPin2Set = this.Pin1.Length > 1;
            this.IsPin3Set = this.Pin1.Length > 2;
            this.IsPin4Set = this.Pin1.Length > 3;
            this.IsPin5Set = this.Pin1.Length > 4;
            this.IsPin6Set = this.Pin1.Length > 5;
        }

        private async Task<bool> VerifyPinAsync(string pin)
        {
            // Rejects empty, short or non-numeric input before calling the lock service. This path
            // returns before the attempt tracking below, so the failure count stays as it was.
            if (string.IsNullOrEmpty(pin) ||
                pin.Length < 6 ||
                !StringExtensions2.IsInteger(pin))
            {
                var logValue = string.Empty;

                // Picks one reason in this order: a seven-character non-numeric string reports
                // "Length not 6", and 12a456 reports "Not numeric".
                if (string.IsNullOrEmpty(pin))
                {
                    logValue = "Empty";
                }
                else if (pin.Length != 6)
                {
                    logValue = "Length not 6";
                }
                else if (!StringExtensions2.IsInteger(pin))
                {
                    logValue = "Not numeric";
                }

                this.logger.Value.LogEvent(
                    AnalyticsEvents.LockScreenLoginFailed,
                    new List<System.Collections.Generic.KeyValuePair<string, string>>
                {
                        new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.LoginMethodKey, AnalyticsEvents.PinLoginMethod),
                        new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.ReasonKey, logValue)
                },
                    false,
                    false,
                    null);

                return false;
            }

            // Only input that passed the format checks reaches the lock service.
            bool isSuccessful = await this.appLockService.Value.ValidatePinAsync(pin);

            if (!isSuccessful)
            {
                this.logger.Value.LogEvent(
                    AnalyticsEvents.LockScreenLoginFailed,
                    new List<System.Collections.Generic.KeyValuePair<string, string>>
                {
                        new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.LoginMethodKey, AnalyticsEvents.PinLoginMethod),
                        new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.ReasonKey, "Attempt Unsuccessful")
                },
                    false,
                    false,
                    null);
            }

            // Attempt Tracking
            this.failedAttempts = isSuccessful ? 0 : this.failedAttempts + 1;
            // Written on every validated attempt, success included, where it stores 0.
            await ((IDataStore)this.secureKeyStore.Value).SaveIntAsync(LockKey, this.failedAttempts);

            return isSuccessful;
        }

        private async Task HandleFailedAttemptAsync(int attempts)
        {
            // With a limit of five, counts 1 to 3 return silently and 4 shows one remaining
            // attempt (5 - 4). At 5 or more, the logged-out message is shown and logout is forced.
            if (attempts >= 5)
            {
                await this.viewAlertService.Value.ShowMessage(AppResources.LockScreenLoggedOut, string.Empty);
                // Logout starts only after the logged-out message has been shown and awaited.
                this.ForceLogout(false);
                return;
            }

            if (attempts <= 3)
            {
                return;
            }

            // Only a count of 4 reaches this line, giving 1.
            var remainingAttempts = 5 - attempts;

            await this.viewAlertService.Value.ShowMessage(
                string.Format(AppResources.IncorrectPinDescription, remainingAttempts),
                AppResources.IncorrectPinTitle,
                AppResources.OkButton,
                null);
        }

        private void ForceLogout(bool isUserLogout = false)
        {
            // Zeroes the in-memory count before logging out.
            this.failedAttempts = 0;
            // Every caller here passes false, so the reason used is ForcedLogout.
            var reason = isUserLogout ? ServiceCategory.UserLogout : ServiceCategory.ForcedLogout;
            // The logout call is queued to the main thread and not awaited.
            this.mainThreadService.Value.InvokeOnMainThreadAsync(() => this.logoutService.Value.ForceLogoutAsync(reason));
        }

        private void OnRefreshRequested(object sender, RefreshRequestedMessage message)
        {
            // Only messages with ShouldRefresh set reload the biometric state.
            if (message.ShouldRefresh)
            {
                this.RefreshBiometricState();
            }
        }

        private void OnAuthorityChanged(object sender, AuthorityChangedMessage message)
        {
            // Clears the in-memory count and notifies FailedAttemptsReset listeners with true.
            this.failedAttempts = 0;
            this.FailedAttemptsReset?.Invoke(this, new LogoutEventArgs(true));
        }

        /// <summary>
        /// Called by the biometric service on success; it logs, raises the success event, then runs
        /// the same unlock sequence as a correct PIN.
        /// </summary>
        private async void OnBiometricSuccess()
        {
            this.logger.Value.LogEvent(
                AnalyticsEvents.LockScreenLoginSucceeded,
                new List<System.Collections.Generic.KeyValuePair<string, string>>
                {
                    new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.LoginMethodKey, AnalyticsEvents.BiometricLoginMethod)
                },
                false,
                false,
                null);

            this.AuthenticationStatusChanged?.Invoke(this, new LoginResultEventArgs(AuthMode.Biometric, true));

            await this.UnlockAsync();
        }

        private void OnBiometricError(string error)
        {
            // Empty errors and errors equal to one of four resource strings skip the vibration and
            // lockout. Any other error vibrates and disables biometrics for 30 seconds, unless a
            // countdown is already running.
            if (!string.IsNullOrEmpty(error) &&
                error != ResourceStrings.GetString(16123) &&
                error != ResourceStrings.GetString(16129) &&
                error != ResourceStrings.GetString(16146) &&
                error != ResourceStrings.GetString(16291))
            {
                this.biometricIdService.Value.Vibrate(VibrationType.Short);
                this.StartBiometricCountdown(30);
            }

            // The failure event and the log entry are produced for every error, including the
            // excluded ones, with the raw error text as the reason.
            this.AuthenticationStatusChanged?.Invoke(this, new LoginResultEventArgs(AuthMode.Biometric, false, error));

            this.logger.Value.LogEvent(
                AnalyticsEvents.LockScreenLoginFailed,
                new List<System.Collections.Generic.KeyValuePair<string, string>>
                {
                    new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.LoginMethodKey, AnalyticsEvents.BiometricLoginMethod),
                    new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.ReasonKey, error)
                },
                false,
                false,
                null);
        }

        private void LogForgotPinResponse(bool isResponse)
        {
            // Only a true response logs the forgot-PIN event and forces logout; false leaves the
            // lock screen as it is.
            if (!isResponse)
            {
                return;
            }

            this.logger.Value.LogEvent(AnalyticsEvents.LockScreenForgotPin, null, false, false, null);
            this.ForceLogout(false);
        }
    }
}
