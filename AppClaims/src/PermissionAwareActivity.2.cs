/*
 * Adds permission and lifecycle plumbing shared by every activity subclass. Pause sets a static
 * flag and resume clears it, and each transition sends an outbound or inbound ActivityReference
 * through a lazily resolved messenger. On resume, a statically staged result is moved into the
 * instance when its own is empty. Permission results go to MAUI first and are then raised to weak
 * subscribers.
 */
using System;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using WeakEvent;

namespace App.Claims;

public abstract class PermissionAwareActivity : LifecycleForwardingActivity, IPermissionRequester
{
	/// <summary>
	/// Static, so it is shared by every instance: it is true from any subclass's pause until the
	/// next resume.
	/// </summary>
	private static bool isPermissionFlowActive;

	private string pendingResult;

	/// <summary>
	/// Filled by the first activity that resumes with an empty PendingResult, then cleared, so only
	/// one activity receives it.
	/// </summary>
	private static string stagedPendingResult;

	/// <summary>
	/// WeakEventSource keeps handlers weakly, so subscribers can be collected without
	/// unsubscribing.
	/// </summary>
	private readonly WeakEventSource<PermissionsRequestedEventArgs> permissionsRequested = new WeakEventSource<PermissionsRequestedEventArgs>();

	/// <summary>
	/// The container is resolved on the first pause or resume, so ContainerSetup.Container must be
	/// configured by then.
	/// </summary>
	private static readonly Lazy<ISharedMessenger> Messenger = new Lazy<ISharedMessenger>(() => ResolutionExtensions.Resolve<ISharedMessenger>(ContainerSetup.Container));

	protected PermissionAwareActivity()
	{
	}

	protected PermissionAwareActivity(nint javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	public static bool IsPermissionFlowActive
	{
		get
		{
			return isPermissionFlowActive;
		}
		private set
		{
			isPermissionFlowActive = value;
		}
	}

	internal string PendingResult
	{
		get
		{
			return pendingResult;
		}
		set
		{
			pendingResult = value;
		}
	}

	internal static string StagedPendingResult
	{
		get
		{
			return stagedPendingResult;
		}
		set
		{
			stagedPendingResult = value;
		}
	}

	public event EventHandler<PermissionsRequestedEventArgs> PermissionsRequested
	{
		add
		{
			permissionsRequested.Subscribe(value);
		}
		remove
		{
			permissionsRequested.Unsubscribe(value);
		}
	}

	public static void GoBackOnUiThread()
	{
		// Acts on whatever activity MAUI reports as current, which need not be this one. It does
		// nothing when there is none.
		Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
		if (activity != null)
		{
			activity.RunOnUiThread(() => activity.OnBackPressed());
		}
	}

	protected virtual void ReleaseAndroidReferences()
	{
	}

	protected override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		MainApplication.EnsureInitialized();
	}

	protected override void OnDestroy()
	{
		// Subclass cleanup runs before base teardown. The later Dispose() call then runs the
		// Dispose(bool) overrides.
		ReleaseAndroidReferences();
		base.OnDestroy();
		base.Dispose();
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		// Optimized mode lets the runtime skip the collection if it judges it not worthwhile, and
		// false makes it non-blocking.
		GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized, false);
	}

	protected override void OnPause()
	{
		base.OnPause();
		IsPermissionFlowActive = true;
		Messenger.Value.Send(new ActivityReference(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, MessageDirection.Outbound));
	}

	protected override void OnResume()
	{
		// Example: PendingResult "" and staged "x" give PendingResult "x" and staged null. A
		// non-empty PendingResult is kept, and the staged value stays staged.
		if (string.IsNullOrEmpty(PendingResult))
		{
			PendingResult = StagedPendingResult;
			StagedPendingResult = null;
		}
		base.OnResume();
		IsPermissionFlowActive = false;
		Messenger.Value.Send(new ActivityReference(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, MessageDirection.Inbound));
	}

	public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
	{
		// MAUI's permission handling is notified before local subscribers.
		Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		permissionsRequested.Raise(this, new PermissionsRequestedEventArgs(requestCode, permissions, grantResults));
	}

	/// <summary>
	/// Routes to Activity.RequestPermissions. The answer arrives later in
	/// OnRequestPermissionsResult.
	/// </summary>
	void IPermissionRequester.RequestPermissions(string[] permissions, int requestCode)
	{
		RequestPermissions(permissions, requestCode);
	}
}
