/*
 * Rebuilds view-model bindings every time the activity becomes visible and drops them when it
 * stops being visible. OnResume calls the subclass's SetBindings, which registers each binding
 * through AddBinding; OnPause and ReleaseAndroidReferences detach and forget everything
 * registered.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace App.Claims;

public abstract class BindableActivity<TViewModel> : ViewModelHost<TViewModel> where TViewModel : MessengerViewModel
{
	private readonly System.Collections.Generic.IList<BindingBridge> bindings = new System.Collections.Generic.List<BindingBridge>();

	/// <summary>
	/// Runs on every resume, after base.OnResume. The list is emptied on each pause, so
	/// implementations must add all their bindings again each time.
	/// </summary>
	protected abstract void SetBindings();

	protected BindableActivity()
	{
	}

	protected BindableActivity(TViewModel viewModel)
		: base(viewModel)
	{
	}

	protected BindableActivity(nint javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	public override void OnResume()
	{
		base.OnResume();
		SetBindings();
	}

	public override void OnPause()
	{
		DetachBindings();
		base.OnPause();
	}

	protected void AddBinding<TSource, TTarget>(Binding<TSource, TTarget> binding)
	{
		bindings.Add(binding);
	}

	protected override void ReleaseAndroidReferences()
	{
		DetachBindings();
		base.ReleaseAndroidReferences();
	}

	/// <summary>
	/// Clearing after detaching stops a later resume from adding fresh bindings beside stale ones.
	/// A second call finds an empty list and does nothing.
	/// </summary>
	private void DetachBindings()
	{
		using System.Collections.Generic.IEnumerator<BindingBridge> enumerator = bindings.GetEnumerator();
		while (enumerator.MoveNext())
		{
			enumerator.Current.Detach();
		}
		bindings.Clear();
	}
}
