/*
 * Drives a biometric unlock settings screen from a LockScreenViewModel. Bindings created in
 * SetBindings push the view model's sensor, enrollment and enabled flags into the face or
 * fingerprint icon, its opacity, and three labels' text and visibility. Views are looked up lazily
 * and cached in nullable fields, which OnDestroyView clears and ReleaseAndroidReferences disposes.
 * While the fragment is resumed it listens to PinValidated, and a failed, non-cancelled result
 * shows an error that fades in, waits, then fades out. A window-insets listener holding only a
 * weak reference feeds the bottom system inset back into the root layout's padding.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using Autofac;
using AndroidX.Fragment.App;

namespace App.Claims;

public class BiometricSettingsFragment : BindableActivity<LockScreenViewModel>
{
    /// <summary>
    /// Cached view lookups, filled on first access through the matching properties below and nulled
    /// when the view is destroyed so a recreated view gets fresh lookups.
    /// </summary>
    private Android.Widget.TextView? statusText;
    private Android.Widget.TextView? enrollText;
    private Android.Widget.TextView? useBiometricLabel;
    private Android.Widget.TextView? hintText;
    private Android.Widget.ImageView? faceIcon;
    /// <summary>
    /// Created once and reused across view recreations; disposed only in ReleaseAndroidReferences.
    /// </summary>
    private IOnApplyWindowInsetsListener? windowInsetListener;
    /// <summary>
    /// Last insets handled, used to skip repeated identical inset passes.
    /// </summary>
    private WindowInsetsCompat? lastWindowInsets;
    /// <summary>
    /// Set once Android references are released; the message animation callbacks check it so late
    /// callbacks leave disposed views alone.
    /// </summary>
    private bool disposedValue;

    public BiometricSettingsFragment()
    {
    }

    public BiometricSettingsFragment(LockScreenViewModel viewModel) : base(viewModel)
    {
    }

    public BiometricSettingsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Each accessor uses ??= so FindViewById runs once per view lifetime; it needs View to be
    /// non-null, so it can only be used after OnCreateView has returned a view.
    /// </summary>
    public Android.Widget.ImageView FaceIcon => this.faceIcon ??= this.View.FindViewById<Android.Widget.ImageView>(Resource.Id.biometric_image);

    public Android.Widget.TextView StatusText => this.statusText ??= this.View.FindViewById<Android.Widget.TextView>(Resource.Id.message);

    public Android.Widget.TextView EnrollText => this.enrollText ??= this.View.FindViewById<Android.Widget.TextView>(Resource.Id.not_configured_label);

    public Android.Widget.TextView UseBiometricLabel => this.useBiometricLabel ??= this.View.FindViewById<Android.Widget.TextView>(Resource.Id.not_enabled_label);

    public Android.Widget.TextView HintText => this.hintText ??= this.View.FindViewById<Android.Widget.TextView>(Resource.Id.disabled_label);

    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Android.OS.Bundle? savedInstanceState)
    {
        // attachToRoot is false because the fragment manager attaches the returned view to the
        // container itself.
        return inflater?.Inflate(Resource.Layout.BiometricIdFragment, container, false);
    }

    public override void OnViewCreated(View view, Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        this.SetupOnApplyWindowInset(view);
        this.ScreenName = StringTable2.Text002;
    }

    public override void OnDestroyView()
    {
        // Cached references are only cleared here, not disposed; disposal is left to
        // ReleaseAndroidReferences. Clearing lastWindowInsets makes the next view apply padding
        // even if the insets are unchanged.
        base.OnDestroyView();
        faceIcon = null;
        statusText = null;
        hintText = null;
        enrollText = null;
        useBiometricLabel = null;
        lastWindowInsets = null;
    }

    public override void OnResume()
    {
        base.OnResume();
        // Subscribed in OnResume and removed in OnPause, so errors are shown only while the
        // fragment is in the foreground and the handler is not added twice. The icon is also
        // re-picked from the current flags on every resume.
        ViewModel.PinValidated += this.BiometricRequestCompleted;
        this.OnImageChanged();
    }

    public override void OnPause()
    {
        base.OnPause();
        ViewModel.PinValidated -= this.BiometricRequestCompleted;
    }

    protected override LockScreenViewModel ViewModelForReattach()
    {
        // Supplies the view model by resolving LockScreenViewModel from the Autofac container
        // instead of from a constructor argument.
        return Autofac.ResolutionExtensions.Resolve<LockScreenViewModel>(ContainerBootstrap.Container);
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();
        // Set before anything is disposed, so pending fade callbacks in ShowError and HideMessage
        // return early instead of touching disposed views.
        this.disposedValue = true;
        if (this.faceIcon != null)
        {
            // Drawable and bitmap are cleared before Dispose so the ImageView drops its image
            // reference.
            this.faceIcon.SetImageDrawable(null);
            this.faceIcon.SetImageBitmap(null);
            this.faceIcon.Dispose();
            this.faceIcon = null;
        }

        if (this.statusText != null)
        {
            this.statusText.Dispose();
            this.statusText = null;
        }

        if (this.hintText != null)
        {
            this.hintText.Dispose();
            this.hintText = null;
        }

        if (this.enrollText != null)
        {
            this.enrollText.Dispose();
            this.enrollText = null;
        }

        if (this.useBiometricLabel != null)
        {
            this.useBiometricLabel.Dispose();
            this.useBiometricLabel = null;
        }

        if (this.windowInsetListener != null)
        {
            this.windowInsetListener.Dispose();
            this.windowInsetListener = null;
        }
    }

    protected override void SetBindings()
    {
        // The first binding re-picks the icon when HasFaceSensor changes. The next three recompute
        // both label visibilities whenever hardware presence, enrollment or the use flag changes.
        this.AddBinding(BindingFactory.SetBinding<bool>(this, () => ViewModel.HasFaceSensor, ListStyle.First, false, false).ChangeProperty(this.OnImageChanged));
        this.AddBinding(BindingFactory.SetBinding<bool>(this, () => ViewModel.UseBiometricId, ListStyle.First, false, false).ChangeProperty(this.BiometricVisibilityChanged));
        this.AddBinding(BindingFactory.SetBinding<bool>(this, () => ViewModel.HasBiometricIdHardware, ListStyle.First, false, false).ChangeProperty(this.BiometricVisibilityChanged));
        this.AddBinding(BindingFactory.SetBinding<bool>(this, () => ViewModel.IsBiometricIdEnrolled, ListStyle.First, false, false).ChangeProperty(this.BiometricVisibilityChanged));
        // The enroll and use labels switch between face and non-face wording. The converters
        // ignore the bound value and re-read HasFaceSensor.
        this.AddBinding(BindingFactory.Bind<bool, string>(this, () => ViewModel.HasFaceSensor, () => this.EnrollText.Text, ListStyle.First, false, false).ToProperty(this.GetEnrollmentNeededText));
        this.AddBinding(BindingFactory.Bind<bool, string>(this, () => ViewModel.HasFaceSensor, () => this.UseBiometricLabel.Text, ListStyle.First, false, false).ToProperty(this.GetSecurityActionText));
        // The icon is fully opaque when biometrics are available and enabled, and is otherwise
        // dimmed to 30% opacity.
        this.AddBinding(BindingFactory.Bind<bool, float>(this, () => ViewModel.IsBiometricAvailableAndEnabled, () => this.FaceIcon.Alpha, ListStyle.Third, false, false).ToProperty(enable => enable ? 1F : 0.3F));
        this.AddBinding(BindingFactory.Bind<int, string>(this, () => ViewModel.BiometricIdTimeoutSeconds, () => this.HintText.Text, ListStyle.Third, 0, 0).ToProperty(this.FormatTimeout));
        // The hint is Invisible, keeping its layout space, while biometrics are enabled, and is
        // visible otherwise.
        this.AddBinding(BindingFactory.Bind<bool, ViewStates>(this, () => ViewModel.IsBiometricEnabled, () => this.HintText.Visibility, ListStyle.Third, false, false).ToProperty(configured => configured ? ViewStates.Invisible : ViewStates.Visible));
    }

    private void BiometricVisibilityChanged()
    {
        // The enroll prompt shows only when hardware is present but nothing is enrolled. The use
        // prompt shows only when the enroll prompt is hidden and UseBiometricId is false, so the
        // two never appear together. For example, hardware=true and enrolled=false shows only the
        // enroll prompt.
        EnrollText.Visibility = (ViewModel.HasBiometricIdHardware && !ViewModel.IsBiometricIdEnrolled) ? ViewStates.Visible : ViewStates.Invisible;
        UseBiometricLabel.Visibility = (EnrollText.Visibility != ViewStates.Visible && !ViewModel.UseBiometricId) ? ViewStates.Visible : ViewStates.Invisible;
    }

    private void OnImageChanged()
    {
        // Face takes priority over other biometric hardware. With neither, the current image is
        // left unchanged.
        if(ViewModel.HasFaceSensor)
        {
            FaceIcon.SetImageDrawable(Context.GetDrawable(Resource.Drawable.face_unlock));
        }
        else if(ViewModel.HasBiometricIdHardware)
        {
            FaceIcon.SetImageDrawable(Context.GetDrawable(Resource.Drawable.thumbprint));
        }
    }

    protected override void OnFragmentAppeared()
    {
        base.OnFragmentAppeared();
        // Listening follows the appear/disappear callbacks rather than resume/pause.
        ViewModel.BeginBiometricListening();
    }

    protected override void OnFragmentDisappeared()
    {
        base.OnFragmentDisappeared();
        ViewModel.StopBiometricListening();
    }

    private void BiometricRequestCompleted(object? sender, ModeResultEventArgs result)
    {
        // Results for any mode other than Toggle.First are ignored.
        if (result.Mode != Toggle.First)
        {
            return;
        }

        // Success and user cancellation show nothing. A failure with a non-empty error starts a
        // 30-second timeout and shows that error. A failure with an empty error shows the fallback
        // string resource without starting a timeout.
        if (result.IsSuccess is false && result.Error != Constants.UserCancelledBiometric)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                ViewModel.StartBiometricTimeout(30);
            }

            ShowError(string.IsNullOrEmpty(result.Error) ? this.GetString(2131952512) : result.Error);
        }
    }

    private void ShowError(string message)
    {
        // Returns early once references have been released.
        if (this.StatusText is null || this.disposedValue)
        {
            return;
        }

        // Captured locally so the later callbacks act on this same view even after the cached
        // field is cleared.
        var messageView = this.StatusText;
        // Starts transparent but visible, so the 200 ms animation below fades it in to full
        // opacity.
        messageView.Alpha = 0.0f;
        messageView.Visibility = ViewStates.Visible;
        messageView.Text = message;

        // Each step of the ViewPropertyAnimator chain is null-checked. A null at any step abandons
        // the animation and leaves the message at alpha 0.
        var animator = messageView.Animate();
        if (animator is null)
        {
            return;
        }

        var durationAnimator = animator.SetDuration(200);

        if (durationAnimator is null)
        {
            return;
        }

        var alphaAnimator = durationAnimator.Alpha(1.0f);

        if (alphaAnimator is null)
        {
            return;
        }

        // After the fade-in, the end action waits 600 ms, fades out over 400 ms and then hides the
        // view, about 1.2 s in total from start to hidden.
        alphaAnimator.WithEndAction(new Java.Lang.Runnable(async () =>
        {
            try
            {
                await Task.Delay(600);

                // During the delay the fragment may be released or the view may leave the screen,
                // so both are rechecked before animating again.
                if (this.disposedValue)
                {
                    return;
                }

                if (messageView.IsShown is false)
                {
                    return;
                }

                var fadeOutAnimator = messageView.Animate();

                if (fadeOutAnimator is null)
                {
                    return;
                }

                var duration = fadeOutAnimator.SetDuration(400);

                if (duration is null)
                {
                    return;
                }

                var fadeOut = duration.Alpha(0.0f);

                if (fadeOut is null)
                {
                    return;
                }

                fadeOut.WithEndAction(new Java.Lang.Runnable(() => this.HideMessage(messageView)));
            }
            catch (ObjectDisposedException)
            {
            }
        }));
    }

    private void HideMessage(Android.Widget.TextView? messageView)
    {
        if (messageView is null || this.disposedValue)
        {
            return;
        }

        // Alpha is reset to 0 along with Invisible so the next ShowError starts from the same
        // state.
        messageView.Alpha = 0.0f;
        messageView.Visibility = ViewStates.Invisible;
    }

    private void SetupOnApplyWindowInset(View view)
    {
        // The listener survives view recreation; only the view it is registered on changes.
        if (this.windowInsetListener is null)
        {
            this.windowInsetListener = new OnApplyWindowInsetsListener(this);
        }

        ViewCompat.SetOnApplyWindowInsetsListener(view, this.windowInsetListener);
        // These flags let content lay out behind the system bars, which is why the bottom inset is
        // applied as padding in OnWindowInsetsApplied.
        this.View.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
    }

    private WindowInsetsCompat OnWindowInsetsApplied(WindowInsetsCompat insets)
    {
        // Identical insets return early without triggering another layout pass.
        if (ObjectsCompat.Equals(this.lastWindowInsets, insets) is true)
        {
            return insets;
        }

        this.lastWindowInsets = insets;

        // Only the bottom inset is applied, as bottom padding on root_layout, with the other sides
        // set to zero. For example, a 48-pixel bottom inset gives padding (0, 0, 0, 48). If the
        // root layout is missing, the padding step is skipped.
        if (this.View.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.root_layout) is { } mainContainer)
        {
            mainContainer.SetPaddingRelative(0, 0, 0, insets.SystemWindowInsetBottom);
        }

        this.View.RequestLayout();

        return insets;
    }

    private string GetEnrollmentNeededText(bool value)
    {
        // Picks a face-specific string resource when a face sensor exists and another one
        // otherwise; GetSecurityActionText below works the same way.
        var id = ViewModel.HasFaceSensor ? 2131952514 : 2131952521;
        return this.GetString(id);
    }

    private string GetSecurityActionText(bool value)
    {
        var id = ViewModel.HasFaceSensor ? 2131952515 : 2131952522;
        return this.GetString(id);
    }

    private string FormatTimeout(int totalSeconds)
    {
        // The timeout string resource is used as a composite format string, with the seconds as
        // its first argument.
        return string.Format(this.GetString(2131952511), totalSeconds);
    }

    private class OnApplyWindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
    {
        /// <summary>
        /// A weak reference lets the Java-side listener outlive the fragment without keeping it
        /// alive.
        /// </summary>
        private readonly WeakReference<BiometricSettingsFragment> weakSecurityFragment;

        public OnApplyWindowInsetsListener(BiometricSettingsFragment localSecurityFragment)
        {
            this.weakSecurityFragment = new WeakReference<BiometricSettingsFragment>(localSecurityFragment);
        }

        /// <summary>
        /// This JNI constructor leaves weakSecurityFragment null, which OnApplyWindowInsets handles
        /// by returning the insets unchanged.
        /// </summary>
        public OnApplyWindowInsetsListener(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WindowInsetsCompat OnApplyWindowInsets(View? v, WindowInsetsCompat inset)
        {
            // If the fragment is gone, the insets pass through untouched.
            if (this.weakSecurityFragment is null || this.weakSecurityFragment.TryGetTarget(out var target) is false)
            {
                return inset;
            }

            return target.OnWindowInsetsApplied(inset);
        }
    }
}
