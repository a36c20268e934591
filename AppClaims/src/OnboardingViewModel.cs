/*
 * View model for the onboarding screens. It exposes three commands that take the current page
 * index, and logs analytics events tagged with a label for that page. Getting started can first
 * ask the user to confirm, when a configuration flag is on. It then marks onboarding complete and
 * starts login. Logins run one at a time and drive IsAuthLoading, which incoming ToggleMessage
 * messages can also set, from registration in the constructor until OnDeactivated unregisters it.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace App.Claims
{
	public sealed class OnboardingViewModel : MessengerViewModelBase
	{
		public const string OnboardingVersion = "onboarding.V2";

		private readonly Lazy<IOnboardingService> onboardingService;
		private readonly IMessenger messenger;

		private readonly Lazy<IAnalyticsService> logger;
		private readonly Lazy<IBackstackNavigationService> navigationService;
		private readonly Lazy<ISessionService> securityService;
		private readonly Lazy<IUserFeedbackService> dialogService;
		private readonly Lazy<IConfigurationService> featureRandomisationService;
		/// <summary>
		/// With an initial count of 1, LoginAsync calls are serialised: a second call waits until
		/// the first releases.
		/// </summary>
		private readonly SemaphoreSlim semaphore = new SemaphoreSlim(initialCount: 1);
		private RelayCommand<int> getStartedCommand;
		private RelayCommand<int> pageChangedCommand;
		private RelayCommand<int> setupIdentityCommand;
		private bool isAuthLoading;
		
		public OnboardingViewModel(
			Lazy<IOnboardingService> onboardingService,
			Lazy<IAnalyticsService> logger,
			Lazy<ISessionService> securityService,
			Lazy<IBackstackNavigationService> navigationService,
			Lazy<IUserFeedbackService> dialogService,
			Lazy<IConfigurationService> featureRandomisationService,
			Lazy<IMessenger> messenger)
		{
			this.onboardingService = onboardingService;
			this.logger = logger;
			this.navigationService = navigationService;
			this.securityService = securityService;
			this.dialogService = dialogService;
			this.featureRandomisationService = featureRandomisationService;
			// The messenger is resolved at once because the registration below needs it during
			// construction.
			this.messenger = messenger.Value;

			this.messenger.Register<ToggleMessage>(
				this,
				(_, m) => this.IsAuthLoading = m.IsEnabled);
		}

		public bool IsAuthLoading
		{
			get => this.isAuthLoading;
			private set => this.SetProperty(ref this.isAuthLoading, value);
		}

		/// <summary>
		/// Each command is created on first access and cached in its field, so bindings always get
		/// the same instance.
		/// </summary>
		public RelayCommand<int> GetStartedCommand => this.getStartedCommand ??= new RelayCommand<int>(this.HandleGetStartedClicked);

		public RelayCommand<int> PageChangedCommand => this.pageChangedCommand ??= new RelayCommand<int>(this.HandlePageRefresh);

		public RelayCommand<int> SetupIdentityCommand => this.setupIdentityCommand ??= new RelayCommand<int>(this.HandleMakeItYoursClicked);

		public void ShowSignInPrompt(BenefitType? signInStatus)
		{
			// Runs on the thread pool without being awaited, so the caller returns before the
			// dialog or login happens.
			_ = Task.Run(async () =>
			{
				// Only Pharmacy, Travel and Optical show a prompt; null or any other value returns
				// silently. Pharmacy uses the account-deleted text, the other two the sign-in
				// text.
				if (signInStatus != BenefitType.Pharmacy && signInStatus != BenefitType.Travel && signInStatus != BenefitType.Optical)
				{
					return;
				}

				var title = signInStatus == BenefitType.Pharmacy ? AppResources.AccountDeletedTitle : AppResources.SignInToContinueTitle;
				var message = signInStatus == BenefitType.Pharmacy ? AppResources.AccountDeletedMessage : AppResources.SignInToContinueMessage;

				// The completion source is set by the OK callback, so login starts only after the
				// user dismisses the message, not when ShowMessage returns.
				var completionSource = new TaskCompletionSource<bool>();
				await this.dialogService.Value.ShowMessage(
					message,
					title,
					AppResources.OkButton,
					() => completionSource.TrySetResult(true));
				await completionSource.Task;

				await this.LoginAsync();
			});
		}

		public void HandleStartResult(bool isNewUser)
		{
			if (isNewUser)
			{
				// Because isAutomactic is true, the event name is the automatic one even though
				// isClickEvent is true; the page label is that of page 0.
				this.CommonOnboardingAnalyticsEvent(0, true, true);
			}
			else
			{
				this.logger.Value.LogEvent(StringTable2.Text004, null, true, false, null);
			}
		}

		protected override void OnDeactivated()
		{
			this.messenger.Unregister<ToggleMessage>(this);

			base.OnDeactivated();
		}

		private void HandlePageRefresh(int page)
		{
			this.CommonOnboardingAnalyticsEvent(page, true);
		}

		private async Task HandleIdentityLoginAsync(int onboardingPage)
		{
			this.CommonOnboardingAnalyticsEvent(onboardingPage, false, false);

			// When the flag is on and the user declines, the choice is logged and the method
			// returns without marking onboarding complete or logging in.
			if (await this.featureRandomisationService.Value.IsFeatureOnAsync(CardFlags.Corporate, true))
			{
				var isUserAccepted = await this.dialogService.Value.ShowConfirmDialogAsync(
					AppResources.SignInPopupModelMessage,
					AppResources.SignInPopupModelTitle,
					AppResources.Yes,
					AppResources.No);

				this.CommonLoginAnalyticsClickedAccessEvent(isUserAccepted, onboardingPage);

				if (!isUserAccepted)
				{
					return;
				}
			}

			// Onboarding is marked complete before login, so it stays complete even if the login
			// is cancelled.
			await this.onboardingService.Value.SetInitialOnboardCompleteAsync();
			await this.LoginAsync();
		}

		private void CommonOnboardingAnalyticsEvent(int onboardingPage, bool isAutomactic, bool isClickEvent = false)
		{
			var eventName = string.Empty;

			// isAutomactic decides first; isClickEvent only picks between the two manual event
			// names. isAutomactic is also passed on to LogEvent.
			if (isAutomactic)
			{
				eventName = StringTable2.Text006;
			}
			else
			{
				eventName = isClickEvent ? StringTable.Text042 : StringTable.Text043;
			}

			this.logger.Value.LogEvent(
				eventName,
				new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text044, this.ScreenAccessedData(onboardingPage)) },
				isAutomactic,
				false,
				null);
		}

		private void CommonLoginAnalyticsClickedAccessEvent(bool isLoggedIn, int screenAccessed)
		{
			var customAttributes = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text019, isLoggedIn.ToString()), new KeyValuePair<string, string>(StringTable.Text024, this.ScreenAccessedData(screenAccessed)) };

			this.logger.Value.LogEvent(StringTable.Text045, customAttributes, false, false, null);
		}

		private string ScreenAccessedData(int eventPage)
		{
			// Pages 0 to 5 map to labels; any other index, such as 6 or -1, yields an empty
			// string.
			return eventPage switch
			{
				0 => StringTable2.Text007,
				1 => StringTable2.Text009,
				2 => StringTable2.Text012,
				3 => StringTable2.Text011,
				4 => StringTable2.Text013,
				5 => StringTable2.Text014,
				_ => string.Empty,
			};
		}
		/// <summary>
		/// Async void, because RelayCommand takes a synchronous action with the page argument.
		/// </summary>
		private async void HandleGetStartedClicked(int onboardingPage)
		{
			await this.HandleIdentityLoginAsync(onboardingPage);
		}

		private void HandleMakeItYoursClicked(int onboardingPage)
		{
			this.CommonOnboardingAnalyticsEvent(onboardingPage, false, true);

			this.navigationService.Value.NavigateTo(NavigationLabels.MakeItYours);
		}
		
		private async Task LoginAsync()
		{
			await this.semaphore.WaitAsync();
			try
			{
				// The flag stays true for the whole login. The finally block resets it and
				// releases the semaphore on success, cancellation or any other exception.
				// Cancellation is swallowed; other exceptions propagate after this cleanup.
				this.IsAuthLoading = true;
				await this.securityService.Value.LoginAsync();
			}
			catch (OperationCanceledException)
			{
			}
			finally
			{
				this.IsAuthLoading = false;
				this.semaphore.Release();
			}
		}
	}
}
