/*
 * Watches for an EmptyMessage on the shared message bus and for security-status reports, and
 * answers both by forcing a logout. Start subscribes this monitor and makes it the static shared
 * instance. The static NotifySecurityStatus sends subclass reports to that instance and does
 * nothing before Start has run. Dispose or the finalizer unsubscribes it. Each service is wrapped
 * in Lazy and created on first use.
 */
using System;
using System.Security;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
	internal abstract class SessionMonitor : IServiceStarter, IDisposable
	{
		public enum SecurityStatus
		{
			Secure = 0,
			NotSecure = 1,
		}

		/// <summary>
		/// Minimum gap between two insecure-connection dialogs, measured from the last one shown.
		/// </summary>
		private static readonly TimeSpan TwoConnectionsTimeInterval = TimeSpan.FromSeconds(30);

		private static SessionMonitor instance;

		private readonly System.Lazy<ILogoutService> logoutService;
		private readonly System.Lazy<IExtendedDialogService> dialogService;
		private readonly System.Lazy<ILoggingService> loggingService;
		private readonly System.Lazy<ISharedMessenger> messenger;
		private DateTime lastConnectionCheck;

		protected SessionMonitor(System.Lazy<ILogoutService> logoutService, System.Lazy<IExtendedDialogService> dialogService, System.Lazy<ILoggingService> loggingService, System.Lazy<ISharedMessenger> messenger)
		{
			this.logoutService = logoutService;
			this.dialogService = dialogService;
			this.loggingService = loggingService;
			this.messenger = messenger;
		}

		~SessionMonitor()
		{
			this.Unregister();
		}

		public void Start()
		{
			// The most recently started monitor wins, so NotifySecurityStatus always reaches the
			// latest one.
			SessionMonitor.instance = this;
			this.messenger.Value.Register<EmptyMessage>(this, this.OnMessageReceived);
		}

		public void Dispose()
		{
			this.Unregister();
			System.GC.SuppressFinalize(this);
		}

		protected static void NotifySecurityStatus(SecurityStatus status)
		{
			SessionMonitor sessionMonitor = SessionMonitor.instance;
			if (sessionMonitor == null)
			{
				return;
			}
			sessionMonitor.RunSecurityCheck(status);
		}

		private void RunSecurityCheck(SecurityStatus status)
		{
			// Runs in the background so callers don't wait. The log entry is written before the
			// logout with reason Option10.
			System.Threading.Tasks.Task.Run(async delegate
			{
				await this.LogSecurityErrorAsync(status);
				await this.ForceLogoutAsync(ServiceCategory.Option10);
			});
		}

		private void OnMessageReceived(object sender, EmptyMessage message)
		{
			// Neither the logout nor the connection check is awaited, so the handler returns at
			// once.
			this.StartLogout();
			this.CheckConnectionAsync();
		}

		private void Unregister()
		{
			this.messenger.Value.Unregister<EmptyMessage>(this);
			// Clears the shared instance only if no newer monitor replaced it.
			System.Threading.Interlocked.CompareExchange(ref SessionMonitor.instance, null, this);
		}

		private async System.Threading.Tasks.Task ForceLogoutAsync(ServiceCategory reason)
		{
			await this.logoutService.Value.ForceLogoutAsync(reason);
		}

		private void StartLogout()
		{
			System.Threading.Tasks.Task.Run(this.LogoutAsync).ConfigureAwait(false);
		}

		private async System.Threading.Tasks.Task CheckConnectionAsync()
		{
			// lastConnectionCheck starts at DateTime's default, so the first message always shows
			// the dialog. After a dialog at t=0, a message at t=20s is skipped and one at t=31s
			// shows it again.
			if (System.DateTime.UtcNow - this.lastConnectionCheck <= SessionMonitor.TwoConnectionsTimeInterval)
			{
				return;
			}
			// Stamped before the dialog is awaited, so messages arriving while it is open are
			// suppressed.
			this.lastConnectionCheck = System.DateTime.UtcNow;
			await this.ShowInsecureConnectionAsync().ConfigureAwait(false);
		}

		private async System.Threading.Tasks.Task ShowInsecureConnectionAsync()
		{
			await this.dialogService.Value.ShowMessage(AppResources.ConnectionNotSecureDescription, AppResources.ConnectionNotSecureTitle, AppResources.OkButton, null);
		}

		private async System.Threading.Tasks.Task LogSecurityErrorAsync(SecurityStatus status)
		{
			await this.loggingService.Value.LogHandledExceptionAsync(new SecurityException(this.GetSecurityErrorMessage(status)));
		}

		private string GetSecurityErrorMessage(SecurityStatus status)
		{
			// Secure maps to the rooted-device text and NotSecure to the connection-denied text.
			if (status != SecurityStatus.NotSecure)
			{
				return AppResources.ConnectionDeniedRootedError;
			}
			return AppResources.ConnectionDeniedMessageError;
		}

		private async System.Threading.Tasks.Task LogoutAsync()
		{
			// Failures are logged rather than rethrown, because StartLogout never observes this
			// task.
			try
			{
				await this.logoutService.Value.ForceLogoutAsync(ServiceCategory.Option7);
			}
			catch (System.Exception ex)
			{
				await this.loggingService.Value.LogHandledExceptionAsync(ex);
			}
		}
	}
}
