/*
 * Runs a six-digit PIN lock screen with optional biometric unlock. Number-pad commands append
 * digits to a hidden entry, and the sixth digit sends the PIN to the app lock service for
 * checking. Failed PIN checks are counted and saved through the storage service: after four
 * failures a snackbar reports the attempts left, and five failures force a logout. Biometric
 * listening depends on a derived flag built from the enabled state, sensor presence, enrollment
 * and the stored user setting. Some biometric errors start a 30-second lockout counted down by a
 * one-second timer, and most UI-bound property changes are sent to the main thread through the
 * dispatcher service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// ViewModel for managing the lock screen.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1025:CodeMustNotContainMultipleWhitespaceInARow", Justification = "Override.")]
    public sealed class LockScreenViewModel : ViewModelBase
    {
        /// <summary>
        /// Tag identifying the lock screen.
        /// </summary>
        public const string LockTag = "lock";

        /// <summary>
        /// Single-slot semaphore. In this class it is only taken and released straight away by
        /// BeginBiometricListening, so that call waits until any current holder releases it.
        /// </summary>
        private readonly SemaphoreSlim loginPinUpdatingSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Each dependency is wrapped in Lazy and is resolved on the first read of its Value.
        /// </summary>
        private readonly Lazy<IAppLockService> appLockService;
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<IStorageService> localStorageService;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IMembershipSession> membershipService;
        private readonly Lazy<ISessionService> sessionManagementService;
        private readonly Lazy<IAnalyticsService> analyticsService;

        private readonly Lazy<IMainThreadDispatcher> mainThreadService;
        private readonly Lazy<IMessenger> messengerService;
        /// <summary>
        /// Command fields stay null until their public property is first read, which creates the
        /// RelayCommand through ??= and reuses it afterwards.
        /// </summary>
        private RelayCommand? backspaceCommand;

        private RelayCommand? eightCommand;

        /// <summary>
        /// False while a biometric lockout is running. The constructor sets it to true, and the end
        /// of a lockout or ClearBiometricTimeout restores true.
        /// </summary>
        private bool isBiometricEnabled;

        private bool isBiometricAvailableAndEnabled;

        /// <summary>
        /// Backing field for BiometricIdTimeoutSeconds, the seconds left in a lockout. It is zero
        /// when no lockout is active.
        /// </summary>
        private int lockoutSecondsTimeout;

        /// <summary>
        /// Not set at construction; RefreshBiometricState fills it from the membership greeting
        /// name on the main thread.
        /// </summary>
        private string firstName;

        private RelayCommand? fiveCommand;

        private RelayCommand? forgotPinCommand;

        private RelayCommand? fourCommand;

        private bool isBiometricIdEnrolled;

        private bool useBiometricId;

        private bool hasBiometricIdHardware;

        private RelayCommand? nineCommand;

        private RelayCommand? oneCommand;

        /// <summary>
        /// The six mask flags are recomputed together by UpdatePinMask from the length of the
        /// entry, so flag N is true once N digits are typed.
        /// </summary>
        private bool isPin1Set;

        private bool isPin2Set;

        private bool isPin3Set;

        private bool isPin4Set;

        private bool isPin5Set;

        private bool isPin6Set;

        /// <summary>
        /// Digits typed so far. AppendDigitAsync keeps it between zero and six characters.
        /// </summary>
        private string entered = string.Empty;

        private RelayCommand? sevenCommand;

        private RelayCommand? sixCommand;

        private RelayCommand? threeCommand;

        /// <summary>
        /// Non-null only while a lockout countdown runs. It is disposed and cleared when the
        /// countdown reaches zero or when ClearBiometricTimeout runs.
        /// </summary>
        private TimeoutCancellationSource? biometricTimeoutTimer;

        private RelayCommand? twoCommand;

        /// <summary>
        /// Records that a caller asked for biometric listening, so listening can restart when
        /// availability returns or a lockout ends.
        /// </summary>
        private bool shouldListenForBiometrics;

        private RelayCommand? zeroCommand;

        /// <summary>
        /// Consecutive failed PIN checks. Success, Logout and the unlock message reset it to zero.
        /// </summary>
        private int unsuccessfulAttempts;

        /// <summary>
        /// Initializes a new instance of the <see cref="LockScreenViewModel"/> class.
        /// </summary>
        /// <param name="appLockService">Instance of an app lock service.</param>
        /// <param name="localStorageService">Instance of a device storage service.</param>
        /// <param name="deviceService">Instance of a device service.</param>
        /// <param name="userFeedbackService">Instance of a user feedback service.</param>
        /// <param name="membershipService">Instance of a membership service.</param>
        /// <param name="sessionManagementService">Instance of a session management service.</param>
        /// <param name="analyticsService">Instance of a analytics service.</param>
        /// <param name="mainThreadService">Instance of a main thread service.</param>
        /// <param name="messengerService">Instance of a messenger service.</param>
        [SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1025:Code should not contain multiple whitespace in a row", Justification = "Override.")]
        public LockScreenViewModel(Lazy<IAppLockService> appLockService, Lazy<IStorageService> localStorageService, Lazy<IDeviceService> deviceService, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IMembershipSession> membershipService, Lazy<ISessionService> sessionManagementService, Lazy<IAnalyticsService> analyticsService, Lazy<IMainThreadDispatcher> mainThreadService, Lazy<IMessenger> messengerService)
        {
            this.appLockService = appLockService;
            this.localStorageService = localStorageService;
            this.deviceService = deviceService;
            this.userFeedbackService = userFeedbackService;
            this.membershipService = membershipService;
            this.sessionManagementService = sessionManagementService;
            this.analyticsService = analyticsService;
            this.mainThreadService = mainThreadService;
            this.messengerService = messengerService;
            // Listening stays off until a caller invokes BeginBiometricListening.
            this.shouldListenForBiometrics = false;
            // Assigned through the property so the derived availability flag is recomputed.
            this.IsBiometricEnabled = true;
            // Assigned through the property so the mask-flag change notifications are raised at
            // construction.
            this.Entered = string.Empty;
            // The failure count saved by ValidatePinAsync carries over a restart of the app.
            this.unsuccessfulAttempts = Task.Run(() => this.localStorageService.Value.GetIntAsync(StringTable3.Get(45178))).GetAwaiter().GetResult() ?? 0;
            // Loads the stored biometric setting and the device capabilities. The property updates
            // are queued to the main thread.
            this.RefreshBiometricState();
            // Both registrations must be undone by OnDeactivated. Membership changes can refresh
            // the biometric state, and the unlock message resets the counter and raises Unlocked.
            this.messengerService.Value.Register<MembershipState>(this, this.OnMembershipStateChanged);
            this.messengerService.Value.Register<PlainWrapper>(this, this.OnUnlockMessage);
        }

        /// <summary>
        /// Raised when authentication completes.
        /// </summary>
        public event EventHandler<ModeResultEventArgs>? PinValidated;

        /// <summary>
        /// Raised when an unlock message is received.
        /// </summary>
        public event EventHandler<LoggedOutEventArgs>? Unlocked;

        /// <summary>
        /// Gets the 1 command.
        /// </summary>
        public RelayCommand OneCommand => this.oneCommand ??= new RelayCommand(this.PressOne);

        /// <summary>
        /// Gets the 2 command.
        /// </summary>
        public RelayCommand TwoCommand => this.twoCommand ??= new RelayCommand(this.PressTwo);

        /// <summary>
        /// Gets the 3 command.
        /// </summary>
        public RelayCommand ThreeCommand => this.threeCommand ??= new RelayCommand(this.PressThree);

        /// <summary>
        /// Gets the 4 command.
        /// </summary>
        public RelayCommand FourCommand => this.fourCommand ??= new RelayCommand(this.PressFour);

        /// <summary>
        /// Gets the 5 command.
        /// </summary>
        public RelayCommand FiveCommand => this.fiveCommand ??= new RelayCommand(this.PressFive);

        /// <summary>
        /// Gets the 6 command.
        /// </summary>
        public RelayCommand SixCommand => this.sixCommand ??= new RelayCommand(this.PressSix);

        /// <summary>
        /// Gets the 7 command.
        /// </summary>
        public RelayCommand SevenCommand => this.sevenCommand ??= new RelayCommand(this.PressSeven);

        /// <summary>
        /// Gets the 8 command.
        /// </summary>
        public RelayCommand EightCommand => this.eightCommand ??= new RelayCommand(this.PressEight);

        /// <summary>
        /// Gets the 9 command.
        /// </summary>
        public RelayCommand NineCommand => this.nineCommand ??= new RelayCommand(this.PressNine);

        /// <summary>
        /// Gets the 0 command.
        /// </summary>
        public RelayCommand ZeroCommand => this.zeroCommand ??= new RelayCommand(this.PressZero);

        /// <summary>
        /// Gets the command to handling backspace press.
        /// </summary>
        public RelayCommand BackspaceCommand => this.backspaceCommand ??= new RelayCommand(this.RemoveLastDigit);

        /// <summary>
        /// Gets the command to handling "Forgot login"/"Forgot PIN?" press.
        /// </summary>
        public RelayCommand ForgotPinCommand => this.forgotPinCommand ??= new RelayCommand(this.ForgotPin);

        /// <summary>
        /// Gets a value indicating whether a biometric id is enrolled on the device.
        /// </summary>
        public bool IsBiometricIdEnrolled
        {
            get
            {
                return this.isBiometricIdEnrolled;
            }

            private set
            {
                this.SetProperty(ref this.isBiometricIdEnrolled, value);
                // Only this setter and the IsBiometricEnabled setter recompute the derived flag.
                // Changes to the hardware or user setting take effect at the next enrollment or
                // enabled assignment. For example, hardware, enrollment, setting and enabled all
                // true gives true, and any one of them false gives false.
                this.IsBiometricAvailableAndEnabled = this.IsBiometricEnabled && this.HasBiometricIdHardware && this.IsBiometricIdEnrolled && this.UseBiometricId;
            }
        }

        /// <summary>
        /// Gets a value indicating whether biometric login is enabled.
        /// </summary>
        public bool IsBiometricEnabled
        {
            get
            {
                return this.isBiometricEnabled;
            }

            private set
            {
                this.SetProperty(ref this.isBiometricEnabled, value);
                this.IsBiometricAvailableAndEnabled = this.IsBiometricEnabled && this.HasBiometricIdHardware && this.IsBiometricIdEnrolled && this.UseBiometricId;
            }
        }

        /// <summary>
        /// Gets a value indicating whether biometric login is available and enabled.
        /// </summary>
        public bool IsBiometricAvailableAndEnabled
        {
            get
            {
                return this.isBiometricAvailableAndEnabled;
            }

            private set
            {
                // SetProperty returns true only when the value actually changed, so listening is
                // re-requested only on a real change and only if a caller asked to listen. When
                // the new value is false, BeginBiometricListening returns early.
                if (this.SetProperty(ref this.isBiometricAvailableAndEnabled, value) && this.shouldListenForBiometrics)
                {
                    this.BeginBiometricListening();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether device has biometric hardware.
        /// </summary>
        public bool HasBiometricIdHardware
        {
            get
            {
                return this.hasBiometricIdHardware;
            }

            private set
            {
                this.SetProperty(ref this.hasBiometricIdHardware, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether device has face sensor.
        /// </summary>
        public bool HasFaceSensor
        {
            get
            {
                // Read live from the device service on each access, with no change notification.
                return this.deviceService.Value.HasFaceIdentification;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user setting for using biometrics is on.
        /// </summary>
        public bool UseBiometricId
        {
            get
            {
                return this.useBiometricId;
            }

            private set
            {
                this.SetProperty(ref this.useBiometricId, value);
            }
        }

        /// <summary>
        /// Gets the remaining seconds of the biometric lockout.
        /// </summary>
        public int BiometricIdTimeoutSeconds
        {
            get
            {
                // Counted down once per second by OnBiometricTimeoutTick during a lockout.
                return this.lockoutSecondsTimeout;
            }

            private set
            {
                this.SetProperty(ref this.lockoutSecondsTimeout, value);
            }
        }

        /// <summary>
        /// Gets the customer's first name, to be displayed.
        /// </summary>
        public string FirstName
        {
            get
            {
                return this.firstName;
            }

            private set
            {
                this.SetProperty(ref this.firstName, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PIN1 has been set for mask display.
        /// </summary>
        public bool IsPin1Set
        {
            get
            {
                return this.isPin1Set;
            }

            private set
            {
                this.SetProperty(ref this.isPin1Set, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PIN2 has been set for mask display.
        /// </summary>
        public bool IsPin2Set
        {
            get
            {
                return this.isPin2Set;
            }

            private set
            {
                this.SetProperty(ref this.isPin2Set, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PIN3 has been set for mask display.
        /// </summary>
        public bool IsPin3Set
        {
            get
            {
                return this.isPin3Set;
            }

            private set
            {
                this.SetProperty(ref this.isPin3Set, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PIN4 has been set for mask display.
        /// </summary>
        public bool IsPin4Set
        {
            get
            {
                return this.isPin4Set;
            }

            private set
            {
                this.SetProperty(ref this.isPin4Set, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PIN5 has been set for mask display.
        /// </summary>
        public bool IsPin5Set
        {
            get
            {
                return this.isPin5Set;
            }

            private set
            {
                this.SetProperty(ref this.isPin5Set, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PIN6 has been set for mask display.
        /// </summary>
        public bool IsPin6Set
        {
            get
            {
                return this.isPin6Set;
            }

            private set
            {
                this.SetProperty(ref this.isPin6Set, value);
            }
        }

        private string Entered
        {
            get
            {
                return this.entered;
            }

            set
            {
                // Change notifications for all six mask flags are raised on every assignment, but
                // the flag values only change when UpdatePinMask runs. Each caller therefore
                // assigns Entered and then calls UpdatePinMask.
                this.SetProperty(ref this.entered, value);
                this.OnPropertyChanged(nameof(this.IsPin1Set));
                this.OnPropertyChanged(nameof(this.IsPin2Set));
                this.OnPropertyChanged(nameof(this.IsPin3Set));
                this.OnPropertyChanged(nameof(this.IsPin4Set));
                this.OnPropertyChanged(nameof(this.IsPin5Set));
                this.OnPropertyChanged(nameof(this.IsPin6Set));
            }
        }

        /// <summary>
        /// Logs an analytics event for the given state.
        /// </summary>
        /// <param name="succeeded">State to log.</param>
        public void LogBiometricOutcome(bool succeeded)
        {
            // The event name depends only on the outcome flag; the remaining arguments are fixed.
            this.analyticsService.Value.LogEvent(succeeded ? StringTable2.Text002 : StringTable2.Text001, null, true, false, null);
        }

        /// <summary>
        /// Starts listening for biometrics when available.
        /// </summary>
        public void BeginBiometricListening()
        {
            // Blocks while the semaphore is held elsewhere, then releases it at once so it never
            // stays held here.
            this.loginPinUpdatingSemaphore.Wait();
            this.loginPinUpdatingSemaphore.Release();
            // The request is recorded before the availability check, so a later change of the
            // derived flag or the end of a lockout can still start listening.
            this.shouldListenForBiometrics = true;
            if (!this.IsBiometricAvailableAndEnabled)
            {
                return;
            }

            // The device service reports the outcome through OnBiometricSuccess or
            // OnBiometricError.
            this.deviceService.Value.StartListeningForBiometrics(this.OnBiometricSuccess, this.OnBiometricError);
        }

        /// <summary>
        /// Stops listening for biometrics.
        /// </summary>
        public void StopBiometricListening()
        {
            // Clears the request first, so neither the end of a lockout nor an availability change
            // restarts listening.
            this.shouldListenForBiometrics = false;
            this.deviceService.Value.StopListeningForBiometrics();
        }

        /// <summary>
        /// Clears the user's input.
        /// </summary>
        public void ResetPin()
        {
            // Empties the entry and recomputes the mask, so all six flags become false.
            this.Entered = string.Empty;
            this.UpdatePinMask();
        }

        /// <summary>
        /// Refreshes the biometric settings and the greeting name.
        /// </summary>
        public void RefreshBiometricState()
        {
            // Reads the stored setting on a thread-pool task and blocks until it completes. A
            // missing value (null) is treated as true below.
            bool? storedUseBiometricId = Task.Run(() => ((IPreferenceStore)this.localStorageService.Value).GetBoolAsync(StringTable3.Get(45563))).GetAwaiter().GetResult();
            // The dispatch is not awaited, so these assignments may take effect after this method
            // returns.
            this.mainThreadService.Value.InvokeOnMainThreadAsync(() =>
            {
                this.UseBiometricId = storedUseBiometricId ?? true;
                // Hardware is set before enrollment because only the enrollment setter recomputes
                // the derived flag, and it must see the fresh hardware and setting values.
                this.HasBiometricIdHardware = this.deviceService.Value.HasBiometricsSensor;
                this.IsBiometricIdEnrolled = this.deviceService.Value.IsBiometricsEnrolled;
                this.FirstName = this.membershipService.Value.GreetingName;
            });
        }

        /// <summary>
        /// Disables biometrics for the given number of seconds.
        /// </summary>
        /// <param name="seconds">Length of the lockout in seconds.</param>
        public void StartBiometricTimeout(int seconds)
        {
            // A call during a running lockout, while IsBiometricEnabled is false, does nothing.
            if (!this.IsBiometricEnabled)
            {
                return;
            }

            // Disabling biometrics recomputes the derived flag to false, and the countdown starts
            // at the requested seconds.
            this.mainThreadService.Value.InvokeOnMainThreadAsync(() =>
            {
                this.IsBiometricEnabled = false;
                this.BiometricIdTimeoutSeconds = seconds;
            });
            // The timer first fires after one second and then once per second, driving
            // OnBiometricTimeoutTick. With 30 seconds the countdown reaches zero after about
            // thirty ticks.
            this.biometricTimeoutTimer = new TimeoutCancellationSource(this.OnBiometricTimeoutTick, null, TimeSpan.FromSeconds(1d), TimeSpan.FromSeconds(1d));
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Undoes both constructor registrations so the messenger stops delivering to this
            // instance.
            this.messengerService.Value.Unregister<MembershipState>(this);
            this.messengerService.Value.Unregister<PlainWrapper>(this);
            base.OnDeactivated();
        }

        private void OnBiometricTimeoutTick(object? state)
        {
            // The decrement is queued to the main thread without being awaited. The check below
            // reads the property as it stands at that moment.
            this.mainThreadService.Value.InvokeOnMainThreadAsync<int>(() => this.BiometricIdTimeoutSeconds--);
            if (this.BiometricIdTimeoutSeconds > 0)
            {
                return;
            }

            // Stops the countdown once it is at zero or below, so no further ticks run.
            this.biometricTimeoutTimer?.Dispose();
            this.biometricTimeoutTimer = null;
            this.mainThreadService.Value.InvokeOnMainThreadAsync(() =>
            {
                // Re-enabling recomputes the derived flag, and listening resumes only if a caller
                // had asked for it before or during the lockout.
                this.IsBiometricEnabled = true;
                if (this.shouldListenForBiometrics)
                {
                    this.BeginBiometricListening();
                }
            });
        }

        private async Task ResetPinAfterDelayAsync()
        {
            // The 600 ms pause leaves the filled mask visible before ResetPin clears it.
            await Task.Delay(600);
            this.ResetPin();
        }

        /// <summary>
        /// Appends the user's input.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1117:Parameters should be on same line or separate lines", Justification = "Override.")]
        private async Task AppendDigitAsync(int digit)
        {
            // Six digits are already entered, so further presses are ignored until the entry is
            // cleared.
            if (this.Entered.Length > 5)
            {
                return;
            }

            // Awaited so the length check below sees the appended digit. For example, "12345" plus
            // a press of 6 becomes "123456", length 6, which submits.
            await this.mainThreadService.Value.InvokeOnMainThreadAsync(() =>
            {
                this.Entered = this.Entered + digit.ToString();
                this.UpdatePinMask();
            });
            if (this.Entered.Length == 6)
            {
                await this.SubmitPinAsync();
            }
        }

        /// <summary>
        /// Removes the last PIN number.
        /// </summary>
        private void RemoveLastDigit()
        {
            // Does nothing on an empty entry. RemoveLastDigitOnMainThread relies on this check to
            // have at least one character to remove.
            if (this.Entered.Length > 0)
            {
                this.mainThreadService.Value.InvokeOnMainThreadAsync(this.RemoveLastDigitOnMainThread);
            }
        }

        /// <summary>
        /// Asks the user to confirm logging out after a "Forgot PIN?" press.
        /// </summary>
        private async void ForgotPin()
        {
            // The dialog's yes/no answer is passed to OnForgotPinConfirmed.
            await this.userFeedbackService.Value.ShowMessage(AppResources.LoginScreenForgotPasswordConfirm, string.Empty, AppResources.Yes, AppResources.No, this.OnForgotPinConfirmed);
        }

        private async Task SubmitPinAsync()
        {
            // ValidatePinAsync has already updated and saved the failure counter by the time it
            // returns.
            bool isValid = await this.ValidatePinAsync(this.Entered);
            if (!isValid)
            {
                this.deviceService.Value.Vibrate(VibrationPattern.Short);
            }

            // Toggle.Second marks a PIN result; the biometric handlers raise the same event with
            // Toggle.First.
            this.PinValidated?.Invoke(this, new ModeResultEventArgs(Toggle.Second, isValid));
            if (isValid)
            {
                // The pair carries the PIN-method value; the biometric success path logs the same
                // event name with a different value.
                this.analyticsService.Value.LogEvent(StringTable.Text037, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text015, StringTable.Text017),
                }, false, false, null);
                await this.CompleteUnlockAsync();
            }
            else
            {
                // Runs the attempts message and the delayed reset together. For example, a fourth
                // failure makes the counter 4, so the snackbar reports one attempt left; a fifth
                // makes it 5 and forces a logout.
                await Task.WhenAll(this.ShowAttemptsRemainingAsync(this.unsuccessfulAttempts), this.ResetPinAfterDelayAsync());
            }
        }

        /// <summary>
        /// Sends the identity message only when the membership session is ready, the status is not
        /// Covered, and both the id and the suffix have values.
        /// </summary>
        private async Task SendMembershipMessageAsync()
        {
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
                this.messengerService.Value.Send(new MembershipIdentity2(this.membershipService.Value.MembershipId.Value, this.membershipService.Value.Suffix.Value, true));
            }
        }

        /// <summary>
        /// Order of steps: the membership message, then listening stops, then the app is marked
        /// unlocked, then the entry is cleared after the delay, then any lockout is cleared.
        /// </summary>
        private async Task CompleteUnlockAsync()
        {
            await this.SendMembershipMessageAsync();
            this.StopBiometricListening();
            await this.appLockService.Value.SetUnlockedAsync();
            await this.ResetPinAfterDelayAsync();
            this.ClearBiometricTimeout();
        }

        /// <summary>
        /// Runs on the calling thread, unlike StartBiometricTimeout. It disposes any countdown and
        /// restores the enabled state with zero seconds left.
        /// </summary>
        private void ClearBiometricTimeout()
        {
            if (this.biometricTimeoutTimer != null)
            {
                this.biometricTimeoutTimer.Dispose();
                this.biometricTimeoutTimer = null;
            }

            this.IsBiometricEnabled = true;
            this.BiometricIdTimeoutSeconds = 0;
        }

        /// <summary>
        /// For example, an entry of "123" sets flags 1 to 3 true and flags 4 to 6 false.
        /// </summary>
        private void UpdatePinMask()
        {
            this.IsPin1Set = this.Entered.Length > 0;
            this.IsPin2Set = this.Entered.Length > 1;
            this.IsPin3Set = this.Entered.Length > 2;
            this.IsPin4Set = this.Entered.Length > 3;
            this.IsPin5Set = this.Entered.Length > 4;
            this.IsPin6Set = this.Entered.Length > 5;
        }

        private async Task<bool> ValidatePinAsync(string pin)
        {
            // Rejects empty, short or non-numeric input before the service is called. Such
            // rejections are logged but leave the failure counter unchanged.
            if (string.IsNullOrEmpty(pin) || pin.Length < 6 || !StringExtensions.IsNumeric(pin))
            {
                // The first matching check picks the reason key. Empty input is reported as empty,
                // not as short.
                string reason = string.Empty;
                if (string.IsNullOrEmpty(pin))
                {
                    reason = StringTable3.Get(45468);
                }
                else if (pin.Length != 6)
                {
                    reason = StringTable3.Get(45304);
                }
                else if (!StringExtensions.IsNumeric(pin))
                {
                    reason = StringTable3.Get(45272);
                }

                this.analyticsService.Value.LogEvent(StringTable.Text038, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text015, StringTable.Text017),
                    new KeyValuePair<string, string>(StringTable.Text014, reason),
                }, false, false, null);
                return false;
            }

            // Only a well-formed PIN reaches the app lock service check.
            bool isValid = await this.appLockService.Value.ValidatePinAsync(pin);
            if (!isValid)
            {
                this.analyticsService.Value.LogEvent(StringTable.Text038, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text015, StringTable.Text017),
                    new KeyValuePair<string, string>(StringTable.Text014, StringTable3.Get(45200)),
                }, false, false, null);
            }

            // Success resets the counter; failure adds one. For example, two earlier failures plus
            // a wrong PIN give 3, which is saved under the key the constructor reads.
            this.unsuccessfulAttempts = isValid ? 0 : this.unsuccessfulAttempts + 1;
            await this.localStorageService.Value.SaveIntAsync(StringTable3.Get(45178), this.unsuccessfulAttempts);
            return isValid;
        }

        /// <summary>
        /// Shows the remaining attempts, or logs out once no attempts are left.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1117:Parameters should be on same line or separate lines", Justification = "Override.")]
        private async Task ShowAttemptsRemainingAsync(int attempts)
        {
            // Five or more failures show the logged-out message first, and Logout runs after it is
            // dismissed.
            if (attempts >= 5)
            {
                await this.userFeedbackService.Value.ShowMessage(AppResources.LockScreenLoggedOut, string.Empty);
                this.Logout(false);
                return;
            }

            // Reached only for exactly four failures, so remaining is 5 - 4 = 1 and the singular
            // format is chosen.
            if (attempts > 3)
            {
                int remaining = 5 - attempts;
                string format = remaining > 1 ? AppResources.LockScreenPinAttemptsRemainingPlural : AppResources.LockScreenPinAttemptsRemainingSingular;
                this.userFeedbackService.Value.ShowSnackBar(string.Format(format, remaining), SnackBarStyle.Default, null, null, false);
            }
        }

        /// <summary>
        /// Resets the counter before the logout. The reason reflects the userInitiated flag, and
        /// the forced logout is queued to the main thread without being awaited.
        /// </summary>
        private void Logout(bool userInitiated = false)
        {
            this.unsuccessfulAttempts = 0;
            BenefitType reason = userInitiated ? BenefitType.UserInitiated : BenefitType.LockScreen;
            this.mainThreadService.Value.InvokeOnMainThreadAsync(() => this.sessionManagementService.Value.ForceLogoutAsync(reason));
        }

        private void OnMembershipStateChanged(object recipient, MembershipState message)
        {
            // Refreshes only when the message reports a complete suffix; other membership changes
            // are ignored.
            if (message.HasCompleteSuffix)
            {
                this.RefreshBiometricState();
            }
        }

        /// <summary>
        /// Resets the attempts and raises the unlock event.
        /// </summary>
        private void OnUnlockMessage(object recipient, PlainWrapper message)
        {
            // Clears the failure count, then passes true to subscribers of Unlocked.
            this.unsuccessfulAttempts = 0;
            this.Unlocked?.Invoke(this, new LoggedOutEventArgs(true));
        }

        /// <summary>
        /// Each digit handler forwards its digit to AppendDigitAsync. The async void signature fits
        /// the parameterless action that RelayCommand takes.
        /// </summary>
        private async void PressOne()
        {
            await this.AppendDigitAsync(1);
        }

        private async void PressTwo()
        {
            await this.AppendDigitAsync(2);
        }

        private async void PressThree()
        {
            await this.AppendDigitAsync(3);
        }

        private async void PressFour()
        {
            await this.AppendDigitAsync(4);
        }

        private async void PressFive()
        {
            await this.AppendDigitAsync(5);
        }

        private async void PressSix()
        {
            await this.AppendDigitAsync(6);
        }

        private async void PressSeven()
        {
            await this.AppendDigitAsync(7);
        }

        private async void PressEight()
        {
            await this.AppendDigitAsync(8);
        }

        private async void PressNine()
        {
            await this.AppendDigitAsync(9);
        }

        private async void PressZero()
        {
            await this.AppendDigitAsync(0);
        }

        /// <summary>
        /// Logs the biometric-method value, raises PinValidated with Toggle.First, then follows the
        /// same unlock sequence as a valid PIN.
        /// </summary>
        private async void OnBiometricSuccess()
        {
            this.analyticsService.Value.LogEvent(StringTable.Text037, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text015, StringTable.Text016),
            }, false, false, null);
            this.PinValidated?.Invoke(this, new ModeResultEventArgs(Toggle.First, true));
            await this.CompleteUnlockAsync();
        }

        private void OnBiometricError(string errorCode)
        {
            // Empty codes and the four listed codes skip the vibration and the lockout. Any other
            // code vibrates and starts a 30-second lockout unless one is already running.
            if (!string.IsNullOrEmpty(errorCode)
                && errorCode != StringTable3.Get(44589)
                && errorCode != StringTable3.Get(44603)
                && errorCode != StringTable3.Get(44592)
                && errorCode != StringTable3.Get(44547))
            {
                this.deviceService.Value.Vibrate(VibrationPattern.Short);
                this.StartBiometricTimeout(30);
            }

            // The event and the failure analytics are raised for every error, including empty and
            // listed codes.
            this.PinValidated?.Invoke(this, new ModeResultEventArgs(Toggle.First, false, errorCode));
            this.analyticsService.Value.LogEvent(StringTable.Text038, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text015, StringTable.Text016),
                new KeyValuePair<string, string>(StringTable.Text014, errorCode),
            }, false, false, null);
        }

        private void RemoveLastDigitOnMainThread()
        {
            // Requires a non-empty entry, which RemoveLastDigit checks before dispatching. For
            // example, "1234" becomes "123", and the mask then clears flag 4.
            this.Entered = this.Entered.Substring(0, this.Entered.Length - 1);
            this.UpdatePinMask();
        }

        /// <summary>
        /// Logs out once the user confirmed.
        /// </summary>
        /// <param name="confirmed">True to logout else false.</param>
        private void OnForgotPinConfirmed(bool confirmed)
        {
            // A declined confirmation leaves the session untouched; a confirmed one logs the event
            // and then logs out.
            if (!confirmed)
            {
                return;
            }

            this.analyticsService.Value.LogEvent(StringTable.Text033, null, false, false, null);
            this.Logout(false);
        }
    }
}
