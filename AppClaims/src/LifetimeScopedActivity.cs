using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Autofac;

namespace App.Claims
{
	/// <summary>
	/// This implements a base class for activities that allow tracking with the
	/// builtin platform tracking service.
	/// </summary>
	public abstract class LifetimeScopedActivity : PermissionAwareActivity
	{
		private IAnalyticsService analyticsService;

		private ILifetimeScope lifetimeScope;

		protected LifetimeScopedActivity()
		{
		}

		protected LifetimeScopedActivity(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Created on first use from the application container, so each activity gets its own scope
		/// that Dispose ends; the analytics service is resolved from that scope.
		/// </summary>
		private ILifetimeScope LifetimeScope
		{ get { return lifetimeScope ?? (lifetimeScope = ContainerBootstrap.Container.BeginLifetimeScope()); } }

		private IAnalyticsService AnalyticsService { get { return analyticsService ?? (analyticsService = LifetimeScope.Resolve<IAnalyticsService>()); } }

		private string screenName;
		/// <summary>
		/// The URL or event name being tracked.
		/// </summary>
		protected string ScreenName
		{
			get { return screenName; }
			set { screenName = value; }
		}

		private List<KeyValuePair<string, string>> screenParameters;
		protected List<KeyValuePair<string, string>> ScreenParameters
		{
			get { return screenParameters; }
			set { screenParameters = value; }
		}

		/// <summary>
		/// Runs on every resume, so returning to the activity logs the screen again; subclasses set
		/// ScreenName before OnResume to be tracked.
		/// </summary>
		private void LogScreenEvent()
		{
			// Don't log the event if either the name or URL are not set.
			// This should be unnecessary but is a sanity check
			if (!string.IsNullOrEmpty(ScreenName))
				AnalyticsService.LogEvent(ScreenName, ScreenParameters, true, false, null);
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Logged after base.OnResume so the permission and messenger work in the base classes
			// happens first.
			LogScreenEvent();
		}

		protected override void Dispose(bool disposing)
		{
			// The service came from the scope, so the cached reference is dropped before the scope
			// that owns it is disposed.
			analyticsService = null;
			if (lifetimeScope != null)
			{
				lifetimeScope.Dispose();
				lifetimeScope = null;
			}

			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Base class for fragments that allow tracking with the built-in
	/// platform tracking service.
	/// The inheriting class should set the ScreenName property
	/// and call TrackScreen to track the event.
	/// </summary>
	public abstract class TrackedBase : KeyboardAwareFragment
	{
		private IAnalyticsService analyticsService;
		/// <summary>
		/// Resolved from the root container rather than a child scope, so nothing here needs
		/// disposing.
		/// </summary>
		private IAnalyticsService AnalyticsService { get { return analyticsService ?? (analyticsService = ContainerBootstrap.Container.Resolve<IAnalyticsService>()); } }

		private string screenName;
		protected string ScreenName
		{
			get { return screenName; }
			set { screenName = value; }
		}

		private List<KeyValuePair<string, string>> screenParameters;
		protected List<KeyValuePair<string, string>> ScreenParameters
		{
			get { return screenParameters; }
			set { screenParameters = value; }
		}

		protected TrackedBase()
		{
		}

		protected TrackedBase(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Nothing is logged automatically; a subclass calls this when it wants the screen
		/// recorded, after setting ScreenName.
		/// </summary>
		protected void TrackScreen()
		{
			// Don't log the event if either the name or URL are not set.
			// This should be unnecessary but is a sanity check
			if (!string.IsNullOrEmpty(ScreenName))
				AnalyticsService.LogEvent(ScreenName, ScreenParameters, true, false, null);
		}
	}
}
