using Android.Content;
using AndroidX.Fragment.App;
using Java.Lang;
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;
using System;

namespace App.Claims
{
    /// <summary>
    /// Pager adapter for the lock screen PIN and biometric pages.
    /// </summary>
    public class BiometricPagerAdapter : FragmentStatePagerAdapter
    {
        /// <summary>
        /// The context.
        /// </summary>
        private readonly WeakReference<Context> context;

        /// <summary>
        /// The lock security view model.
        /// </summary>
        private LockScreenViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BiometricPagerAdapter"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="fragmentManager">The fragment manager.</param>
        public BiometricPagerAdapter(
            Context context,
            FragmentManager fragmentManager)
            : base(fragmentManager, FragmentStatePagerAdapter.BehaviorResumeOnlyCurrentFragment)
        {
            // Held weakly so the adapter does not keep the context alive. Once it is collected,
            // titles come back empty.
            this.context = new WeakReference<Context>(context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BiometricPagerAdapter"/> class.
        /// </summary>
        public BiometricPagerAdapter(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets or sets the lock security view model.
        /// </summary>
        /// <value>
        /// The lock security view model.
        /// </value>
        public LockScreenViewModel? ViewModel
        {
            get
            {
                return viewModel;
            }

            // The handler is removed from the old view model before being added to the new one.
            // This way it is never attached twice and never left on a replaced model.
            set
            {
                if (viewModel is not null)
                {
                    viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                }

                viewModel = value;
                if (viewModel is not null)
                {
                    viewModel.PropertyChanged += OnViewModelPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public override int Count
        {
            get
            {
                // Without a view model there are no pages. GetItem relies on this, since it
                // dereferences the view model without a check.
                if (ViewModel is not null)
                {
                    // Show two page - Significant for PIN page and remaining for biometrics
                    return ViewModel?.HasBiometricIdHardware == true || ViewModel?.HasFaceSensor == true ? 2 : 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// The get item.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>Fragment.</returns>
        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // Only have PIN page - EX: Hardware not supported
            if (ViewModel!.HasBiometricIdHardware != true && ViewModel.HasFaceSensor != true)
            {
                // When neither sensor is present, every position yields a PIN page, matching the
                // count of 1.
                return new PinEntryFragment(viewModel!);
            }

            switch (position)
            {
                case 0:
                    return new BiometricSettingsFragment(viewModel!);
                case 1:
                    return new PinEntryFragment(viewModel!);
            }

            // Positions outside the handled cases fall back to a PIN page rather than failing.
            return new PinEntryFragment(viewModel!);
        }

        /// <summary>
        /// Gets the page title formatted.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The formatted string.</returns>
        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // A collected context or a missing view model gives an empty title instead of
            // throwing.
            if (!context.TryGetTarget(out Context? currentContext) || ViewModel is null)
            {
                return new Java.Lang.String();
            }

            string pinTitle = currentContext.GetString(Resource.String.reset_pin_pin_text);

            // Only have PIN page - EX: Hardware not supported
            if (ViewModel.HasBiometricIdHardware != true && ViewModel.HasFaceSensor != true)
            {
                return new Java.Lang.String(pinTitle);
            }

            switch (position)
            {
                case 1:
                    // Have significant using PIN - Keep title as a string resource.
                    return new Java.Lang.String(pinTitle);
                case 0:
                    // The page before the PIN page is always biometrics out of two pages - Title should be based on device type.
                    string biometricTitle = string.Empty;

                    // Face is checked before fingerprint, so a device reporting both gets the face
                    // title. If neither is set, the title stays empty.
                    if (ViewModel?.HasFaceSensor == true)
                    {
                        biometricTitle = currentContext.GetString(Resource.String.biometric_prompt_face_subtitle);
                    }
                    else if (ViewModel?.HasBiometricIdHardware == true)
                    {
                        biometricTitle = currentContext.GetString(Resource.String.biometric_prompt_fingerprint_subtitle);
                    }

                    return new Java.Lang.String(biometricTitle);
            }

            return new Java.Lang.String(pinTitle);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Assigning null goes through the setter, which detaches the handler so the view model
            // no longer references this adapter.
            ViewModel = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Event handler to notify data set changed upon viewmodel property change.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Property change event args.</param>
        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only these two prompt properties refresh the pages; every other property change is
            // ignored.
            if (e.PropertyName == nameof(LockScreenViewModel.HasBiometricIdHardware) ||
                e.PropertyName == nameof(LockScreenViewModel.HasFaceSensor))
            {
                // Explicit notification of page count for Android call back
                this.NotifyDataSetChanged();
            }
        }
    }
}
