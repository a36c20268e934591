/*
 * Base activity that reports its lifecycle to the FloatViewManager singleton: it registers its
 * window after creation, attaches on resume, detaches on pause, removes its window on destroy, and
 * passes state bundles to the manager on save and restore.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System;

namespace App.Claims
{
	public abstract class LifecycleActivity : PopupHostActivity
	{
		protected LifecycleActivity()
		{
		}

		protected LifecycleActivity(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override void OnPostCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);

			// Registered in OnPostCreate, after the base creation steps have run, and removed
			// again in OnDestroy.
			FloatViewManager.Instance.AddWindow(
				this,
				false);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			FloatViewManager.Instance.RemoveWindow(this);
		}

		/// <inheritdoc />
		protected override void OnPause()
		{
			// Detaches before the base pause runs, mirroring OnResume, which attaches before the
			// base resume.
			FloatViewManager.Instance.Detach(this);
			base.OnPause();
		}

		/// <inheritdoc />
		protected override void OnResume()
		{
			FloatViewManager.Instance.Attach(this);
			base.OnResume();
		}

		/// <inheritdoc />
		protected override void OnSaveInstanceState(Android.OS.Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			FloatViewManager.Instance.OnActivityCreated(
				this,
				outState);
		}

		/// <inheritdoc />
		protected override void OnRestoreInstanceState(Android.OS.Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(
				savedInstanceState);
			FloatViewManager.Instance.OnActivitySaveInstanceState(this, savedInstanceState);
		}
	}
}
