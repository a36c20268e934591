/*
 * Base fragment that keeps its view model across recreation through a static GUID-keyed dictionary
 * and falls back to ViewModelForReattach when none is found. The view model is stored in
 * BoundViewModel on the holder base, and replacing it disposes the old one if it is disposable.
 * The fragment also logs a page-load analytics event on resume and hides the soft keyboard when it
 * stops being the visible fragment.
 */
using Android.OS;
using Autofac;
using System;
using System.Collections.Generic;

namespace App.Claims
{
    public abstract class ReattachableViewModelFragment<TViewModel> : ViewModelHolderFragment
        where TViewModel : MessengerViewModelBase
    {
        private const string ViewModelGuidKey = "vmguid";
        private static readonly IDictionary<Guid, TViewModel> RetainedViewModels =
            new Dictionary<Guid, TViewModel>();
        /// <summary>
        /// Supplies the view model when OnActivityCreated ends with none.
        /// </summary>
        protected abstract TViewModel ViewModelForReattach();
        /// <summary>
        /// Resolved from the container on every access, not cached.
        /// </summary>
        private static IAnalyticsService AnalyticsService => ContainerBootstrap.Container
                                                                .Resolve<IAnalyticsService>();
        protected ReattachableViewModelFragment()
        {
        }
        protected ReattachableViewModelFragment(TViewModel viewModel)
        {
            ViewModel = viewModel;
        }
        protected ReattachableViewModelFragment(IntPtr javaReference,
                              Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
        protected TViewModel ViewModel
        {
            get => BoundViewModel as TViewModel;

            // The outgoing view model is disposed if it implements IDisposable before the new
            // value is stored; assigning null only clears it.
            private set
            {
                if (BoundViewModel is IDisposable disposable)
                {
                    disposable.Dispose();
                }
                BoundViewModel = value;
            }
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (ViewModel is null)
            {
                return;
            }
            // A fresh GUID for each save; the entry is removed when an instance finds it in
            // OnActivityCreated.
            var guid = Guid.NewGuid();
            RetainedViewModels.Add(guid, ViewModel);
            outState.PutString(StringTable3.Get(8977), guid.ToString());
        }
        public override void OnResume()
        {
            base.OnResume();
            LogPageLoadAnalytics();
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // A retained view model found through the bundle's GUID comes first and replaces any
            // one passed to the constructor. If none is found, the existing view model is kept,
            // and only when there is none does ViewModelForReattach supply one.
            if (savedInstanceState is not null)
            {
                if (Guid.TryParse(savedInstanceState
                                          .GetString(StringTable3.Get(8933)), out var guid))
                {
                    if (RetainedViewModels.ContainsKey(guid))
                    {
                        ViewModel = RetainedViewModels[guid];
                        RetainedViewModels.Remove(guid);
                    }
                }
            }
            if (ViewModel is null)
            {
                ViewModel = ViewModelForReattach();
            }
            base.OnActivityCreated(savedInstanceState);
        }
        protected virtual void LogPageLoadAnalytics()
        {
            // Null or empty ScreenName skips logging.
            if (string.IsNullOrEmpty(ScreenName) == false)
            {
                AnalyticsService.LogEvent(ScreenName, null, true, false, null);
            }
        }
        protected override void OnFragmentDisappeared()
        {
            base.OnFragmentDisappeared();
            // Needs Activity to be non-null. The keyboard is hidden only when some view has focus,
            // because its window token is required, and only when the service is available.
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)
                Activity.GetSystemService(StringTable3.Get(8958));
            var currentFocus = Activity.CurrentFocus;
            if (currentFocus is null)
            {
                return;
            }

            if (inputMethodManager is not null)
            {
                inputMethodManager.HideSoftInputFromWindow(currentFocus.WindowToken,
                                                          Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RetainedViewModels?.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
