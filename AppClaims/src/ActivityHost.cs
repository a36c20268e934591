/*
 * Hosts the lock screen as a portrait activity: a tab strip and view pager of biometric and PIN
 * pages bound to a LockScreenViewModel, which closes once the user authenticates. OnCreate builds
 * the pager adapter, the tab listener, the background image and the insets handling. OnResume
 * subscribes to the view model's PinValidated and Unlocked events and picks the starting page, and
 * OnPause undoes the subscriptions and stops biometric listening. A result for request code 5000
 * is sent as a HandledResult through the shared messenger and, when Ok, finishes the activity
 * after a short delay. ReleaseAndroidReferences disposes the cached views, handler and listeners.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Google.Android.Material.Tabs;
using Object = Java.Lang.Object;

namespace App.Claims;

[Activity(
    Label = "@string/AppName",
    Theme = "@style/BravavelTheme",
    ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation,
    ScreenOrientation = ScreenOrientation.Portrait)]
public class ActivityHost : ViewModelActivity<LockScreenViewModel>,
    IScreenLockPresenter
{
    private const string PresentingScreenLockKey = "lock.presenting.screenLock";

    /// <summary>
    /// Resolved from the container only on the first read of Value, so building the activity does
    /// not touch the container; both constructors set them, including the one taking a JNI handle.
    /// </summary>
    private readonly Lazy<ISharedMessenger> _messenger;
    private readonly Lazy<IAnalyticsService> _analytics;

    private BiometricPagerAdapter? _pagerAdapter;
    private TabLayout? _tabs;
    private ViewPager? _viewPager;
    private TextView? _titleText;
    private ImageView? _logoImage;
    private bool _isPresentingScreenLock;
    private global::AndroidX.Core.View.IOnApplyWindowInsetsListener? _insetsListener;
    private global::AndroidX.Core.View.WindowInsetsCompat? _lastInsets;
    private global::Android.OS.Handler? _handler;
    private TabSelectedListener? _tabSelectedListener;

    /// <summary>
    /// Static, so it is shared by every instance: set true at the end of OnResume, false in OnPause
    /// and ReleaseAndroidReferences.
    /// </summary>
    private static bool isShowing;

    public ActivityHost()
    {
        _messenger = new(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
        _analytics = new(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
    }

    public ActivityHost(
        IntPtr handle,
        JniHandleOwnership transfer)
        : base(handle, transfer)
    {
        _messenger = new(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
        _analytics = new(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
    }

    public bool IsPresentingScreenLock => _isPresentingScreenLock;

    public static bool IsShowing
    {
        get => isShowing;
        private set => isShowing = value;
    }

    /// <summary>
    /// Each view is looked up on first access and cached in its field; ReleaseAndroidReferences
    /// nulls the fields, so a later access looks the view up again.
    /// </summary>
    public TextView TitleText => _titleText ??= FindViewById<TextView>(2131364040)!;
    public ViewPager ContentViewPager => _viewPager ??= FindViewById<ViewPager>(2131364021)!;
    public TabLayout Tabs => _tabs ??= FindViewById<TabLayout>(2131363848)!;
    public ImageView LogoImage => _logoImage ??= FindViewById<ImageView>(2131362061)!;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // The flag is restored from saved state under the literal key and is false on a fresh
        // start.
        _isPresentingScreenLock = savedInstanceState != null && savedInstanceState.GetBoolean("lock.presenting.screenLock");

        var window = Window;
        window?.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        SetContentView(2131558591);

        // The adapter receives the view model so its pages can bind to it, and SetupWithViewPager
        // then creates one tab per adapter page.
        _pagerAdapter = new BiometricPagerAdapter(this, SupportFragmentManager)
        {
            ViewModel = ViewModel,
        };
        ContentViewPager.Adapter = _pagerAdapter;
        Tabs.SetupWithViewPager(ContentViewPager);

        _tabSelectedListener = new TabSelectedListener(ViewModel);
        Tabs.AddOnTabSelectedListener(_tabSelectedListener);

        ActivityExtensions.ConfigureWindow(this);

        // The using declaration keeps the asset stream open until OnCreate returns, which is after
        // the bitmap is decoded.
        using var fileBuffer = Assets!.Open("Images/background_login.jpg");
        var bitmap = BitmapFactory.DecodeStream(fileBuffer);

        LogoImage.SetImageBitmap(bitmap);
        // Bound to the main looper so the delayed finish in OnActivityResult runs on the UI
        // thread; its pending callbacks are dropped in ReleaseAndroidReferences.
        _handler = new Android.OS.Handler(Looper.MainLooper!);

        // Unsubscribed in OnDestroy, so the view model does not keep calling into a destroyed
        // activity.
        ViewModel.PropertyChanged += ThisOnPropertyChanged;

        SetFullScreenUi();
    }

    public override void StartActivityForResult(Intent? intent, int requestCode)
    {
        // Every start through this overload marks the lock as presenting; the flag is cleared only
        // when a result with request code 5000 arrives.
        _isPresentingScreenLock = true;
        base.StartActivityForResult(intent, requestCode);
    }

    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
    {
        HandledResult? message = null;

        base.OnActivityResult(requestCode, resultCode, data);
        // Other request codes reach only the base handler and leave the flag set.
        if (requestCode == 5000)
        {
            var isSuccess = false;
            // isSuccess is assigned before Send, so if Send throws on an Ok result, the finally
            // block still clears the flag and schedules the finish.
            try
            {
                isSuccess = resultCode == Result.Ok;

                message = new(isSuccess);
                _messenger.Value.Send(message);
            }
            finally
            {
                _isPresentingScreenLock = false;
                if (isSuccess)
                {
                    // After 100 ms the soft keyboard is hidden from the focused view's window and
                    // the activity finishes; a non-Ok result leaves the lock screen open.
                    _handler!.PostDelayed(
                        () =>
                        {
                            var currentFocus = CurrentFocus;

                            if (currentFocus != null)
                            {
                                var inputMethodManager = GetSystemService(Context.InputMethodService)?.JavaCast<InputMethodManager>();

                                inputMethodManager?.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.None);
                            }

                            Finish();
                        },
                            100);
                }
            }
        }
    }

    private void ThisOnPropertyChanged(
        object? sender,
        PropertyChangedEventArgs e)
    {
        // Only a FirstName change rebuilds the adapter; the old adapter is detached from the pager
        // before it is disposed, and a new one is attached.
        if (e.PropertyName.Equals(nameof(LockScreenViewModel.FirstName)))
        {
            RunOnUiThread(() =>
            {
                ContentViewPager.Adapter = null;
                _pagerAdapter?.Dispose();
                _pagerAdapter = null;

                _pagerAdapter = new BiometricPagerAdapter(this, SupportFragmentManager) { ViewModel = ViewModel };
                ContentViewPager.Adapter = _pagerAdapter;
            });
        }
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();

        // One-way binding: the title is the string resource formatted with the current first name.
        this.AddBinding(BindingFactory2.CreateBinding(
            this,
            () => ViewModel.FirstName,
            () => TitleText.Text,
            BindingMode.OneWay,
            null,
            null)
            .ConvertUsing(s => string.Format(GetString(2131952557), s)));

        // The tabs are Visible only when biometric hardware exists and Gone otherwise, so a device
        // without it shows no tab strip.
        this.AddBinding(BindingFactory2.CreateBinding(
                this,
                () => ViewModel.HasBiometricIdHardware,
                () => Tabs.Visibility,
                BindingMode.OneWay,
                false,
                false)
            .ConvertUsing(o => o ? ViewStates.Visible : ViewStates.Gone));
    }

    public override void OnTrimMemory(
        TrimMemory level)
    {
        // Every trim notification, whatever its level, forces a full collection of all generations
        // before the base handler runs.
        GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

        base.OnTrimMemory(level);
    }

    protected override void JavaFinalize()
    {
        // The image is cleared on the UI thread, because finalization runs off it.
        if (LogoImage != null)
        {
            RunOnUiThread(() =>
            {
                LogoImage.SetImageDrawable(null);
                LogoImage.SetImageBitmap(null);
            });
        }

        base.JavaFinalize();
    }

    public override void OnBackPressed()
    {
        // FinishAffinity closes this activity and the ones below it in the task, so Back cannot
        // reveal the screens behind the lock.
        this.FinishAffinity();
    }

    public override bool OnKeyUp(
        Keycode keyCode,
        KeyEvent? e)
    {
        // Keys go to the PIN page only when it is current: the single page when there is one, or
        // page 1 when there are two. For example, with two pages and page 0 showing, nothing is
        // forwarded; a fragment that is not a PinEntryFragment is ignored too.
        var pageCount = _pagerAdapter!.Count;

        if (pageCount == 1 || (pageCount == 2 && _viewPager!.CurrentItem == 1))
        {
            var fragment = _pagerAdapter!.InstantiateItem(ContentViewPager, _viewPager!.CurrentItem) as PinEntryFragment;
            fragment?.HandleKeyDown(keyCode, e);
        }

        return base.OnKeyUp(keyCode, e);
    }

    protected override void ReleaseAndroidReferences()
    {
        // Cleared first so IsShowing is false even while the rest of the teardown runs.
        IsShowing = false;
        base.ReleaseAndroidReferences();

        _pagerAdapter?.Dispose();
        _pagerAdapter = null;

        _titleText?.Dispose();
        _titleText = null;

        if (_viewPager != null)
        {
            // The adapter is detached before the pager is disposed.
            _viewPager.Adapter = null;
            _viewPager.Dispose();
            _viewPager = null;
        }

        _tabs?.Dispose();
        _tabs = null;

        _logoImage?.Dispose();
        _logoImage = null;

        // Passing null removes every pending callback, including a delayed finish that has not run
        // yet.
        _handler?.RemoveCallbacksAndMessages(null);
        _handler = null;

        _lastInsets?.Dispose();
        _lastInsets = null;

        _insetsListener?.Dispose();
        _insetsListener = null;

        _tabSelectedListener?.Dispose();
        _tabSelectedListener = null;
    }

    protected override void OnResume()
    {
        base.OnResume();

        // One of two analytics events is logged, chosen by whether biometric hardware exists.
        _analytics.Value.LogEvent(ViewModel.HasBiometricIdHardware
            ? StringTable.Text002
            : StringTable.Text001);

        // The state is refreshed before choosing the page: page 1 when biometrics are unavailable
        // or disabled, otherwise page 0.
        ViewModel.RefreshBiometricState();
        // Subscribed on each resume and removed in OnPause, so handlers never stack across resume
        // cycles.
        ViewModel.PinValidated += OnAuthenticationCompleted;
        ViewModel.Unlocked += OnReauthenticationCancel;
        ContentViewPager.SetCurrentItem(!ViewModel.IsBiometricAvailableAndEnabled ? 1 : 0, true);
        IsShowing = true;
    }

    protected override void OnPause()
    {
        IsShowing = false;
        ViewModel.PinValidated -= OnAuthenticationCompleted;
        ViewModel.Unlocked -= OnReauthenticationCancel;
        ViewModel.StopBiometricListening();
        base.OnPause();
    }

    protected override void OnDestroy()
    {
        ViewModel.PropertyChanged -= ThisOnPropertyChanged;

        base.OnDestroy();
    }

    private void OnAuthenticationCompleted(
        object? sender,
        ModeResultEventArgs e)
    {
        // A successful validation finishes the lock; a failure in Toggle.First mode with a
        // non-empty error moves to page 1 on the UI thread unless page 1 is already showing.
        if (e.IsSuccess)
        {
            Finish();
        }
        else if (e.Mode == Toggle.First)
        {
            if (!e.IsSuccess)
            {
                if (!string.IsNullOrEmpty(e.Error) && ContentViewPager.CurrentItem != 1)
                {
                    RunOnUiThread(() => ContentViewPager.SetCurrentItem(1, true));
                }
            }
        }
    }

    private void OnReauthenticationCancel(
        object? sender,
        LoggedOutEventArgs e)
    {
        // Logging out closes the whole task through FinishAffinity rather than only this activity.
        if (e.IsLoggedOut)
        {
            this.FinishAffinity();
        }
    }

    private void SetFullScreenUi()
    {
        // Without this FrameLayout in the layout, no insets handling is installed.
        var layout = FindViewById<FrameLayout>(2131362725);

        if (layout == null)
        {
            return;
        }

        // The listener is created once and reused, and it is disposed in ReleaseAndroidReferences.
        _insetsListener ??= new WindowInsetsListener(this);
        AndroidX.Core.View.ViewCompat.SetOnApplyWindowInsetsListener(layout, _insetsListener);

        // The layout is drawn under the status bar, and LayoutStable keeps the reported insets
        // steady as system bars show and hide.
        layout.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable |
                                                          SystemUiFlags.LayoutFullscreen);
    }

    private AndroidX.Core.View.WindowInsetsCompat OnWindowInsetChanged(
        AndroidX.Core.View.WindowInsetsCompat windowInset)
    {
        // The insets reach the pager only when they differ from the last ones seen, and
        // ObjectsCompat.Equals accepts nulls on either side. The insets are returned unchanged, so
        // they are not consumed.
        if (!AndroidX.Core.Util.ObjectsCompat.Equals(_lastInsets, windowInset))
        {
            _lastInsets = windowInset;
            if (windowInset != null)
            {
                ContentViewPager?.DispatchApplyWindowInsets(windowInset.ToWindowInsets());
            }
        }

        return windowInset!;
    }

    private class WindowInsetsListener : Object, AndroidX.Core.View.IOnApplyWindowInsetsListener
    {
        /// <summary>
        /// A weak reference, so the Java-side listener does not keep the activity alive; it is null
        /// when the JNI constructor builds the listener.
        /// </summary>
        private readonly WeakReference<ActivityHost>? _activity;

        public WindowInsetsListener(ActivityHost activity)
        {
            _activity = new WeakReference<ActivityHost>(activity);
        }

        public WindowInsetsListener(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public AndroidX.Core.View.WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, AndroidX.Core.View.WindowInsetsCompat insets)
        {
            // When the activity is gone or was never set, the insets pass through untouched.
            if (_activity != null
                && _activity.TryGetTarget(out var activity))
            {
                return activity.OnWindowInsetChanged(insets);
            }

            return insets;
        }
    }

    private class TabSelectedListener : Object, TabLayout.IOnTabSelectedListener
    {
        /// <summary>
        /// A weak reference, so the tab strip does not keep the view model alive.
        /// </summary>
        private readonly WeakReference<LockScreenViewModel>? _viewModel;

        public TabSelectedListener(LockScreenViewModel viewModel)
        {
            _viewModel = new WeakReference<LockScreenViewModel>(viewModel);
        }

        public TabSelectedListener(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public void OnTabReselected(
            TabLayout.Tab? tab)
        {
        }

        public void OnTabSelected(
            TabLayout.Tab? tab)
        {
            var position = tab!.Position;

            if (_viewModel != null)
            {
                if (_viewModel.TryGetTarget(out var viewModel))
                {
                    // Logs true only when biometrics are enabled and the first tab is selected;
                    // selecting tab 1 logs false, and nothing is logged once the view model is
                    // collected.
                    viewModel.LogBiometricOutcome(viewModel.IsBiometricEnabled && position == 0);
                }
            }
        }

        public void OnTabUnselected(
            TabLayout.Tab? tab)
        {
        }
    }
}
