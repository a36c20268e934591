/*
 * Base for view-model screens that keeps a list of bindings, which subclasses register through
 * SetBindings each time the screen resumes. The list is detached and emptied on pause and again
 * when Android references are released, so each resume starts from an empty list.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Google.Android.Material.Snackbar;

namespace App.Claims
{
    public abstract class BindableActivity<TViewModel> : ReattachableViewModelFragment<TViewModel>
        where TViewModel : MessengerViewModelBase
    {
        /// <summary>
        /// Called after every base resume. Implementations should register bindings through
        /// AddBinding, since the previous set was cleared on pause.
        /// </summary>
        protected abstract void SetBindings();

        protected BindableActivity()
        {
        }

        protected BindableActivity(TViewModel viewModel)
            :base(viewModel)
        {
        }

        protected BindableActivity(IntPtr javaReference, JniHandleOwnership transfer)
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

        private readonly IList<Binding2> bindings = new List<Binding2>();
        protected void AddBinding<TSource, TTarget>(Binding3<TSource, TTarget> binding)
        {
            bindings.Add(binding);
        }

        protected override void ReleaseAndroidReferences()
        {
            DetachBindings();
            base.ReleaseAndroidReferences();
        }

        private void DetachBindings()
        {
            foreach (var binding in bindings)
            {
                binding.Detach();
            }
            // Clearing after detaching means a second call, such as from ReleaseAndroidReferences
            // after OnPause, finds nothing left to detach.
            bindings.Clear();
        }
    }
}
