/*
 * Keeps view-model bindings alive only while the screen is resumed. Subclasses override
 * AttachBindings, which runs after each resume and adds bindings through AddBinding; pause and
 * destroy detach and clear them. The view model comes from ServiceLocator and is released there on
 * dispose.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace App.Claims;

public abstract class ScopedBindableFragment<TViewModel> : KeyboardAwareActivity where TViewModel : MessengerViewModel
{
	private readonly System.Collections.Generic.IList<BindingBridge> bindings = new System.Collections.Generic.List<BindingBridge>();

	/// <summary>
	/// Not cached here; every access goes to ServiceLocator.Current.
	/// </summary>
	protected TViewModel ViewModel => ServiceLocator.Current.Resolve<TViewModel>();

	protected ScopedBindableFragment()
	{
	}

	protected ScopedBindableFragment(nint javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	protected void AddBinding<TSource, TTarget>(Binding<TSource, TTarget> binding)
	{
		bindings.Add(binding);
	}

	protected override void OnDestroy()
	{
		// Covers a destroy that arrives with bindings still registered. Otherwise the list is
		// already empty.
		DetachBindings();
		base.OnDestroy();
	}

	protected override void OnResume()
	{
		base.OnResume();
		AttachBindings();
	}

	protected override void OnPause()
	{
		DetachBindings();
		base.OnPause();
	}

	protected virtual void AttachBindings()
	{
	}

	protected override void Dispose(bool disposing)
	{
		// Hands the view model back to the locator before base disposal.
		ServiceLocator.Current.Release<TViewModel>();
		base.Dispose(disposing);
	}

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
