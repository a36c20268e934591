/*
 * Handles the login-side session flows: waiting for setup to finish, reacting to a login page
 * launch request by navigating and then resetting or logging out, loading linked policies with a
 * verification fallback, and getting a session token from account data. The logoutAttemptCount
 * guard, isLoggingOut and isRegistering are shared state that these methods set and clear.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Constants;
using Bravavel.Mobile.MyBravavel.Core.Contracts;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Domain.Providers;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Providers;
using Bravavel.Mobile.MyBravavel.Core.Networking;
using Bravavel.Mobile.MyBravavel.Core.Networking.Handlers;
using Refit;

namespace App.Claims
{
	internal sealed partial class SessionManager : ISessionService, IPolicyLinking
	{
		public async Task WaitForInitializationAsync()
		{
			await this.initializationTask;
		}

		public async Task LoginPageLaunchRequest(BenefitType mode)
		{
			await this.RefreshTokenAsync();

			// Atomically moves the counter from 0 to 1, so a second request that arrives while one
			// is running returns at once; the finally block puts it back to 0.
			if (Interlocked.CompareExchange(ref logoutAttemptCount, 1, 0) != 0)
			{
				return;
			}

			// Read once before any await, so all later branches use the same running state.
			var isAppRunning = this.lazyRetryPolicy.Value.IsAppRunning;

			try
			{
				await this.lazySyncService.Value.DismissWaitAsync();

				if (await this.lazyConfigurationProvider.Value.InvokeOnMainThreadAsync<string>(this.GetCurrentPageKey) != MyBravavelConstants.LaunchViaIntent && isAppRunning)
				{
					this.isLoggingOut = true;
					this.lazyPolicyService.Value.NavigateTo(MyBravavelConstants.LaunchViaIntent, mode);
				}

				if (isAppRunning == false)
				{
					await this.lazyEventPublisher.Value.SaveIntAsync(FeatureFlagConstants.JwtSigninMethodViewed, (int)mode);
				}

				// Ambulance and Wellness only reset the session; every other mode does a full
				// logout.
				if (mode == BenefitType.Ambulance || mode == BenefitType.Wellness)
				{
					await this.ResetAsync();
				}
				else
				{
					await this.LogoutAsync();
				}
			}
			catch (Exception ex)
			{
				await this.lazyDeviceRegistry.Value.LogHandledExceptionAsync(ex);
			}
			finally
			{
				this.isLoggingOut = false;
				Interlocked.Exchange(ref logoutAttemptCount, 0);
			}
		}

		public async Task<PolicySet> GetAllLinkedPolicies(CancellationToken cancellationToken)
		{
			this.isRegistering = false;

			try
			{
				var memberships = await this.lazyDataMigrator.Value.GetAllLinkedPoliciesAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				if (memberships != null)
				{
					return new PolicySet(memberships);
				}

				// Marks the registration path, taken only when no memberships came back.
				this.isRegistering = true;
				var result = await this.lazyDataMigrator.Value.PerformAccessVerificationAsync(cancellationToken);

				return result;
			}
			catch (ApiException ex)
			{
				await this.lazyDeviceRegistry.Value.LogHandledExceptionAsync(ex);
				this.lazyPolicyService.Value.NavigateTo(PageNames.NetworkError, ErrorViewModel.ErrorReason.GetMembershipsApi);
				// ApiException is logged, the user is sent to the network error page, and a
				// HandledException is thrown instead; other exceptions pass through unchanged.
				throw new HandledException(ErrorApiErrorCodes.InvalidUpiEnLoginRemember);
			}
		}

		public async Task<LookupResult> GetSessionTokenAsync(bool forceRefresh)
		{
			await this.lazyAccountService.Value.IsReadyAsync();

			// This null check is what makes the casts on the next call safe.
			if (this.lazyAccountService.Value.MembershipId == null || this.lazyAccountService.Value.Suffix == null)
			{
				return null;
			}

			return await this.GetSessionAsync((long)this.lazyAccountService.Value.MembershipId, (int)this.lazyAccountService.Value.Suffix, forceRefresh);
		}
	}
}
