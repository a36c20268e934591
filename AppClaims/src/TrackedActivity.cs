/*
 * Logs a screen event on every resume when ScreenName is set, passing EventParameters. The tracker
 * is resolved on first use from a child lifetime scope that this activity creates and owns.
 * Dispose drops the tracker and disposes that scope.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Autofac;

namespace App.Claims;

public abstract class TrackedActivity : PermissionAwareActivity
{
	private IAnalyticsTracker analyticsTracker;

	private ILifetimeScope lifetimeScope;

	private string screenName;

	private List<KeyValuePair<string, string>> eventParameters;

	protected TrackedActivity()
	{
	}

	protected TrackedActivity(nint javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	/// <summary>
	/// The child scope is created on first tracker access, so a screen that never logs never opens
	/// one.
	/// </summary>
	private ILifetimeScope LifetimeScope => lifetimeScope ?? (lifetimeScope = ContainerBootstrap.Container.BeginLifetimeScope());

	private IAnalyticsTracker AnalyticsTracker => analyticsTracker ?? (analyticsTracker = ResolutionExtensions.Resolve<IAnalyticsTracker>(LifetimeScope));

	protected string ScreenName
	{
		get
		{
			return screenName;
		}
		set
		{
			screenName = value;
		}
	}

	protected List<KeyValuePair<string, string>> EventParameters
	{
		get
		{
			return eventParameters;
		}
		set
		{
			eventParameters = value;
		}
	}

	private void LogScreenEvent()
	{
		// A null or empty ScreenName skips logging, so subclasses must set it before OnResume.
		// EventParameters is passed as is, even when null.
		if (!string.IsNullOrEmpty(ScreenName))
		{
			AnalyticsTracker.LogEvent(ScreenName, EventParameters, true, false, null);
		}
	}

	protected override void OnResume()
	{
		base.OnResume();
		LogScreenEvent();
	}

	protected override void Dispose(bool disposing)
	{
		// Nulling both fields means a later access would open a new scope rather than reuse the
		// disposed one.
		analyticsTracker = null;
		if (lifetimeScope != null)
		{
			lifetimeScope.Dispose();
			lifetimeScope = null;
		}
		base.Dispose(disposing);
	}
}
