/*
 * Adds view-model access and binding lifetime on top of the keyboard-offset behaviour. Subclasses
 * register bindings in AttachBindings, which is called after each resume. The list is detached and
 * cleared on pause and destroy, and the view model is released from the locator on dispose.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace App.Claims
{
    public abstract class ViewModelActivity<TViewModel> : KeyboardOffsetActivity where TViewModel : MessengerViewModelBase
    {
        private readonly IList<Binding2> bindings = new List<Binding2>();
        protected void AddBinding<TSource, TTarget>(Binding3<TSource, TTarget> binding)
        {
            bindings.Add(binding);
        }

        protected ViewModelActivity()
        {
        }

        protected ViewModelActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected TViewModel ViewModel
        {
            // Resolved from the locator on every access rather than cached in a field.
            get { return ViewModelLocator.Instance.Resolve<TViewModel>(); }
        }

        protected override void OnDestroy()
        {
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
            // explicit no-op.
        }

        protected override void Dispose(bool disposing)
        {
            ViewModelLocator.Instance.Release<TViewModel>();
            base.Dispose(disposing);
        }

        private void DetachBindings()
        {
            foreach (var binding in bindings)
            {
                binding.Detach();
            }
            // Clearing lets AttachBindings add a fresh set on the next resume without duplicates,
            // and makes the later call from OnDestroy a no-op.
            bindings.Clear();
        }
    }
}
