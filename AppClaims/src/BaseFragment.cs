using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;

namespace App.Claims
{
    /// <summary>
    /// Base fragment for all dialog fragments to be added to FragmentManager (non-window attached)
    /// </summary>
    /// <typeparam name="TViewModel">view model class</typeparam>
    /// <seealso cref="AndroidX.Fragment.App.DialogFragment" />
    public abstract class BaseDialogFragment<TViewModel> : DialogFragment where TViewModel : MessengerViewModelBase
    {
        /// <summary>
        /// The view model
        /// </summary>
        private TViewModel fragmentViewModel;

        /// <summary>
        /// The page name to be used when logging page load analytics event
        /// </summary>
        private string pageName;

        /// <summary>
        /// Gets the <see cref="IAnalyticsService"/> for logging events.
        /// </summary>
        private static IAnalyticsService AnalyticsService => ContainerBootstrap.Container.Resolve<IAnalyticsService>();

        /// <summary>
        /// Keep track of all ViewModel's BindingDescriptions
        /// Note: this is only required to ensure correct removal of android event handlers
        /// when the view is destroyed
        /// </summary>
        private readonly IList<Binding2> bindingDescriptions = new List<Binding2>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDialogFragment{TViewModel}" /> class.
        /// </summary>
        protected BaseDialogFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDialogFragment{TViewModel}" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        protected BaseDialogFragment(TViewModel viewModel)
        {
            // A view model passed in here bypasses the locator, so the ViewModel getter never
            // resolves or caches another one.
            this.fragmentViewModel = viewModel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDialogFragment{TViewModel}" /> class from a JNI handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="ownership">The ownership.</param>
        protected BaseDialogFragment(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        /// <summary>
        /// Gets or sets the name of the page.
        /// </summary>
        /// <value>
        /// The name of the page.
        /// </value>
        protected string PageName
        {
            get { return this.pageName; }
            set { this.pageName = value; }
        }

        /// <summary>
        /// The arguments viewModel.
        /// </summary>
        protected virtual TViewModel ViewModel
        {
            get
            {
                if (this.fragmentViewModel == null)
                {
                    // The instance is shared through the locator cache, so every dialog of the
                    // same TViewModel type gets the same object; it is never released here, so it
                    // outlives the dialog.
                    this.fragmentViewModel = ViewModelLocator.Instance.Resolve<TViewModel>();
                }

                return this.fragmentViewModel;
            }
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Logging runs on every resume, so a page returning from the background is counted
            // again.
            this.LogPageLoadAnalytics();
            // Bindings are attached on every resume and cleared on every pause, so each resume
            // must register its bindings again.
            this.AttachBindings();
        }

        /// <summary>
        /// Detach bindings when onPause
        /// </summary>
        public override void OnPause()
        {
            // NOTE: viewModel unbinding MUST be called fist before Android components are disposed
            this.DetachBindings();
            base.OnPause();
        }

        /// <summary>
        /// Called when [destroy].
        /// </summary>
        public override void OnDestroy()
        {
            this.ReleaseAndroidReferences();
            base.OnDestroy();
        }

        /// <summary>
        /// Called when [destroy view].
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // This runs both here and in OnDestroy, so overrides must tolerate being called twice.
            this.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Releases the android references.
        /// </summary>
        protected virtual void ReleaseAndroidReferences()
        {
            // no-op
        }

        /// <summary>
        /// Attach the bindings for views
        /// </summary>
        protected virtual void AttachBindings()
        {
            // nop
        }

        /// <summary>
        /// Logs the page load analytics.
        /// </summary>
        protected virtual void LogPageLoadAnalytics()
        {
            // An empty or unset page name turns analytics off for this dialog.
            if (!string.IsNullOrEmpty(this.pageName))
            {
                AnalyticsService.LogEvent(this.pageName, null, true, false, null);
            }
        }

        /// <summary>
        /// Track the binding description for disposal
        /// </summary>
        /// <typeparam name="T">binding target</typeparam>
        /// <typeparam name="TS">binding source</typeparam>
        /// <param name="bindingDesciption">binding desciption</param>
        protected void RegisterBinding<T, TS>(Binding3<T, TS> bindingDesciption)
        {
            this.bindingDescriptions.Add(bindingDesciption);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // NOTE: viewModel unbinding MUST be called fist before Android components are disposed
            this.DetachBindings();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches the bindings.
        /// </summary>
        private void DetachBindings()
        {
            if (this.bindingDescriptions != null)
            {
                foreach (Binding2 bindingDescription in this.bindingDescriptions)
                {
                    bindingDescription.Detach();
                }

                // Clearing after detaching keeps a later pause or dispose from detaching the same
                // binding twice.
                this.bindingDescriptions.Clear();
            }
        }
    }

    /// <summary>
    /// Base Fragment
    /// </summary>
    /// <seealso cref="AndroidX.Fragment.App.Fragment" />
    public abstract class BaseFragment<TViewModel> : VisibilityAwareFragment, IFragmentDescriptor where TViewModel : MessengerViewModelBase
    {
        /// <summary>
        /// True once the android references have been released.
        /// </summary>
        protected bool referencesReleased;

        private TViewModel fragmentViewModel;

        private bool viewModelResolved;

        private readonly ViewState fragmentViewState;
        private readonly string fragmentTag;
        private readonly string backstackName;

        /// <summary>
        /// Keep track of all ViewModel's BindingDescriptions
        /// Note: this is only required to ensure correct removal of android event handlers
        /// when the view is destroyed
        /// </summary>
        private readonly IList<Binding2> bindingDescriptions = new List<Binding2>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseFragment{TViewModel}" /> class.
        /// </summary>
        protected BaseFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseFragment{TViewModel}" /> class from a JNI handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="ownership">The ownership.</param>
        protected BaseFragment(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        /// <inheritdoc />
        public virtual ViewState FragmentViewState => this.fragmentViewState;

        /// <inheritdoc />
        public virtual string FragmentTag => this.fragmentTag;

        /// <inheritdoc />
        public virtual string BackstackName => this.backstackName;

        /// <summary>
        /// Gets a value indicating whether the android references were released.
        /// </summary>
        public bool ReferencesReleased
        {
            get { return this.referencesReleased; }
            protected set { this.referencesReleased = value; }
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        protected virtual TViewModel ViewModel
        {
            get
            {
                if (this.fragmentViewModel == null)
                {
                    // A view model that was never read is never created, so OnDestroy has nothing
                    // to release.
                    this.fragmentViewModel = this.CreateViewModel();
                }

                return this.fragmentViewModel;
            }
        }

        /// <summary>
        /// Gets fragment fullscreen mode
        /// </summary>
        protected virtual bool IsFullscreen => false;

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Full-screen fragments keep whatever window flags they set; all others restore the
            // normal status bar.
            if (this.IsFullscreen)
                return;

            // Clear the fullscreen flag from the window.
            this.Activity?.Window?.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);

            // Reset the system UI visibility flags.
            var decorView = this.Activity?.Window?.DecorView;
            if (decorView != null)
            {
                decorView.SystemUiVisibility = Android.Views.StatusBarVisibility.Visible;
            }
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            // An overlay left over on the host is dismissed before this fragment resumes.
            if (this.Activity is PopupHostActivity popupHostActivity)
            {
                popupHostActivity.TryDismissOverlay();
            }

            base.OnResume();
            this.AttachBindings();
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            this.DetachBindings();
            base.OnPause();
        }

        /// <inheritdoc />
        public override void OnDestroy()
        {
            base.OnDestroy();
            // The shared cached instance for TViewModel is released, which also affects any other
            // fragment still holding it.
            if (this.viewModelResolved)
            {
                ViewModelLocator.Instance.Release<TViewModel>();
            }
        }

        /// <inheritdoc/>
        public virtual void KeepViewModelAndDestroy()
        {
            // This calls Fragment.OnDestroy directly, skipping the override above, so the cached
            // view model stays alive for the next fragment of the same type.
            base.OnDestroy();
        }

        /// <inheritdoc />
        public virtual string GetFragmentTag(Android.App.Activity context)
        {
            // An empty tag is the default; subclasses that need a tag override this.
            return string.Empty;
        }

        /// <summary>
        /// Attach the bindings for views
        /// </summary>
        protected virtual void AttachBindings()
        {
            // no-op
        }

        /// <summary>
        /// Track the binding description for disposal
        /// </summary>
        /// <typeparam name="T">binding target</typeparam>
        /// <typeparam name="TS">binding source</typeparam>
        /// <param name="bindingDesciption">binding desciption</param>
        protected void RegisterBinding<T, TS>(Binding3<T, TS> bindingDesciption)
        {
            this.bindingDescriptions.Add(bindingDesciption);
        }

        /// <summary>
        /// Releases the android references.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            this.DetachBindings();
            base.ReleaseAndroidReferences();
            // The flag is set only after the bindings are detached and the base release has run.
            this.ReferencesReleased = true;
        }

        /// <summary>
        /// Creates view model.
        /// </summary>
        /// <returns>ViewModel</returns>
        private TViewModel CreateViewModel()
        {
            // The flag is set before resolving, so a failed resolve still marks the view model as
            // resolved for OnDestroy.
            this.viewModelResolved = true;
            return ViewModelLocator.Instance.Resolve<TViewModel>();
        }

        /// <summary>
        /// Detaches the bindings.
        /// </summary>
        private void DetachBindings()
        {
            if (this.bindingDescriptions != null)
            {
                foreach (Binding2 bindingDescription in this.bindingDescriptions)
                {
                    bindingDescription.Detach();
                }

                this.bindingDescriptions.Clear();
            }
        }
    }

    /// <summary>
    /// Base Fragment of a screen without a view model.
    /// </summary>
    public abstract class BaseFragment : VisibilityAwareFragment
    {
        protected BaseFragment()
        {
        }

        protected BaseFragment(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }
    }
}
