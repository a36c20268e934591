/*
 * Logs a screen event only when a subclass calls LogPendingEvent, unlike the activity variant,
 * which logs on resume. The tracker is resolved once from the root container, with no child scope
 * and nothing released here.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Autofac;

namespace App.Claims;

public abstract class TrackedView : TextWatcherFragment
{
	private IAnalyticsTracker analyticsTracker;

	private string screenName;

	private List<KeyValuePair<string, string>> eventParameters;

	private IAnalyticsTracker AnalyticsTracker => analyticsTracker ?? (analyticsTracker = ResolutionExtensions.Resolve<IAnalyticsTracker>(ContainerBootstrap.Container));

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

	protected TrackedView()
	{
	}

	protected TrackedView(nint javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	protected void LogPendingEvent()
	{
		// Null or empty ScreenName makes the call a no-op.
		if (!string.IsNullOrEmpty(ScreenName))
		{
			AnalyticsTracker.LogEvent(ScreenName, EventParameters, true, false, null);
		}
	}
}
