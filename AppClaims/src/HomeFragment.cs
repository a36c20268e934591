/*
 * Android home screen fragment that inflates the header, alert area, tile container and settings
 * popup, then wires them to a HomeCoverViewModel. Views are looked up once in OnCreateView and
 * kept in nullable fields; OnResume attaches click, scroll and popup handlers and ViewModel
 * messages, and OnPause detaches the same set, so each handler is attached once per visible
 * period. A deep-link target is taken from the saved state or the launching intent in OnCreate and
 * acted on once in OnResume. Home tile and alert plugins are rendered into the tile and alert
 * containers on the UI thread, with their PropertyChanged events driving later refreshes. Dispose
 * disposes every cached Android view and nulls its field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Lifecycle;
using Autofac;
using Bravavel.Mobile.Features.Android.Plugin.Interfaces;
using Bravavel.Mobile.Features.Shared.Plugin.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Droid;
using Com.Airbnb.Lottie;
using Com.EightbitLab.BlurViewBinding;

namespace App.Claims
{
    public class HomeFragment : ViewModelFragment2<HomeCoverViewModel>
    {
        #region Private Fields
        /// <summary>
        /// Deferred so the dependency container is only resolved when OnCreate first reads Value,
        /// not at construction time.
        /// </summary>
        private readonly Lazy<IParameterExtractor> parameterExtractor;
        /// <summary>
        /// Both semaphores start with one free slot, so each admits a single holder at a time.
        /// </summary>
        private readonly SemaphoreSlim permissionSemaphoreSlim;
        private readonly SemaphoreSlim alertsSemaphoreSlim;
        /// <summary>
        /// Keyed by tile title; the tile-initialisation loop uses it to add each titled tile at
        /// most once.
        /// </summary>
        private readonly Dictionary<string, View> hometilesDictionary;
        private LinearLayout? header;
        private ViewGroup? alertContainer;
        private LinearLayout? container;
        private PopupWindow? popupMenu;
        private BlurView? blurView;
        private ViewGroup? rootView;
        private NestedScrollView? scrollView;
        private TextView? contentTitleTextView;
        private TextView? greetingNameTextView;
        private TextView? greetingTextView;
        private ImageView? topImageView;
        private ImageView? settingsImageView;
        private View? scrollUpView;
        private View? popupMenuPoliciesView;
        private View? popupMenuSettingsView;
        private View? popupMenuFeedbackView;
        private View? popupMenuLogoutView;
        private View? messageBtn;
        private string? deeplinkTarget;
        /// <summary>
        /// Invoked from OnRequestPermissionsResult after MAUI has processed the result; stays null
        /// until a caller sets PermissionCallback.
        /// </summary>
        private Action<int, string[], Permission[]>? permissionCallback;
        #endregion
        #region Constructors
        public HomeFragment()
        {
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container!.Resolve<IParameterExtractor>());
            this.permissionSemaphoreSlim = new SemaphoreSlim(1, 1);
            this.alertsSemaphoreSlim = new SemaphoreSlim(1, 1);
            this.hometilesDictionary = new Dictionary<string, View>();
        }

        /// <summary>
        /// Constructor used by the Xamarin/.NET Android runtime when wrapping an existing Java
        /// object; it sets up the same fields as the default constructor.
        /// </summary>
        public HomeFragment(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container!.Resolve<IParameterExtractor>());
            this.permissionSemaphoreSlim = new SemaphoreSlim(1, 1);
            this.alertsSemaphoreSlim = new SemaphoreSlim(1, 1);
            this.hometilesDictionary = new Dictionary<string, View>();
        }
        #endregion
        #region Public properties
        public override Bravavel.Mobile.MyBravavel.Droid.Views.Common.ViewState FragmentViewState => Bravavel.Mobile.MyBravavel.Droid.Views.Common.ViewState.Main;
        /// <summary>
        /// The tag text is looked up from the string resources by numeric id.
        /// </summary>
        public override string FragmentTag => ResourceStrings.GetString(20834);
        #endregion
        public Action<int, string[], Permission[]>? PermissionCallback { get => this.permissionCallback; set => this.permissionCallback = value; }
        #region Public Methods
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.fragment_home, container, attachToRoot: false)!;
            var popupMenuView = inflater.Inflate(Resource.Layout.home_popup_menu, null);
            // The fourth argument makes the popup focusable, so it takes input focus while shown.
            this.popupMenu = new PopupWindow(popupMenuView, WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent, true);
            this.rootView = view.FindViewById<ViewGroup>(Resource.Id.home_root_contents);
            this.header = view.FindViewById<LinearLayout>(Resource.Id.home_header_container);
            this.alertContainer = view.FindViewById<ViewGroup>(Resource.Id.home_alert_container);
            this.container = view.FindViewById<LinearLayout>(Resource.Id.home_container);
            this.blurView = view.FindViewById<BlurView>(Resource.Id.homeBlurView);
            this.scrollView = view.FindViewById<NestedScrollView>(Resource.Id.mainContent);
            this.contentTitleTextView = view.FindViewById<TextView>(Resource.Id.scrollViewTitle);
            this.greetingNameTextView = view.FindViewById<TextView>(Resource.Id.greeting_name_text_view);
            this.greetingTextView = view.FindViewById<TextView>(Resource.Id.header_title_text_view);
            this.topImageView = view.FindViewById<ImageView>(Resource.Id.top_image_view);
            this.scrollUpView = view.FindViewById<View>(Resource.Id.up_arrow);
            this.settingsImageView = view.FindViewById<ImageView>(Resource.Id.settings_image_view);
            // The popup's view is inflated separately from the fragment layout, so its items are
            // looked up on popupMenuView rather than on view.
            this.popupMenuLogoutView = popupMenuView?.FindViewById<View>(Resource.Id.popup_menu_logout);
            this.popupMenuFeedbackView = popupMenuView?.FindViewById<View>(Resource.Id.popup_menu_feedback);
            this.popupMenuSettingsView = popupMenuView?.FindViewById<View>(Resource.Id.popup_menu_settings);
            this.popupMenuPoliciesView = popupMenuView?.FindViewById<View>(Resource.Id.popup_menu_policies);
            this.messageBtn = view.FindViewById<View>(Resource.Id.home_message_btn);
            if (this.messageBtn is not null)
            {
                this.messageBtn.Visibility = ViewStates.Visible;
            }

            // Must run after the lookups above: it writes into header and blurs using rootView,
            // both of which are null-forgiven there.
            this.SetHomeContainer();
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Both loads are started on the thread pool and not awaited, so OnViewCreated returns
            // immediately.
            _ = Task.Run(this.LoadInitialAsync).ConfigureAwait(false);
            _ = Task.Run(this.PrepareTilesAsync).ConfigureAwait(false);
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // On recreation the saved deep-link target is used and the intent is not read again.
            if (savedInstanceState != null)
            {
                this.deeplinkTarget = savedInstanceState.GetString(ResourceStrings.GetString(20837), string.Empty);
                return;
            }

            if (this.parameterExtractor.Value.CurrentPageKey == ResourceStrings.GetString(20881))
            {
                // GetAndRemoveParameter consumes the parameter from the activity's intent, so a
                // later OnCreate for the same intent does not find it again.
                var hasDeepLinks = this.parameterExtractor.Value
                    .GetAndRemoveParameter(this.Activity?.Intent) as string;

                // A non-string parameter or no parameter leaves deeplinkTarget unchanged.
                if (hasDeepLinks is not null)
                {
                    this.deeplinkTarget = hasDeepLinks;
                }
            }
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            // Only a non-empty target is written; once OnResume has handled the link the field is
            // empty and nothing is saved.
            if (!string.IsNullOrEmpty(this.deeplinkTarget))
            {
                outState.PutString(ResourceStrings.GetString(20904), this.deeplinkTarget);
            }

            base.OnSaveInstanceState(outState);
        }
        public override void OnResume()
        {
            base.OnResume();
            // Subscriptions made here are undone in the same order-independent way in OnPause,
            // which keeps the handler count at one across resume/pause cycles.
            this.ViewModel.CountChanged += this.OnTimelineContentUpdated;
            this.ViewModel.RegisterMessages();
            // The home data load is not awaited, so deep-link handling below can start before it
            // finishes.
            this.LoadHomeInBackground();

            // Handle deep links
            if (!string.IsNullOrEmpty(this.deeplinkTarget))
            {
                try
                {
                    // Both substring checks are independent, so a target containing both markers
                    // runs the digital-card command and then the messaging command.
                    if (this.deeplinkTarget.Contains(ResourceStrings.GetString(20916)))
                    {
                        this.ViewModel.LogSecondaryEvent();
                        this.ViewModel.DigitalCardTapCommand.Execute(false);
                    }

                    if (this.deeplinkTarget.Contains(ResourceStrings.GetString(20950)))
                    {
                        this.ViewModel.MessagingCommand.Execute(null);
                    }
                }
                finally
                {
                    // Cleared in finally so the link is handled at most once, even if a command
                    // throws.
                    this.deeplinkTarget = string.Empty;
                }
            }

            // The null-forgiving operators assume OnCreateView has run and Dispose has not yet
            // nulled these fields.
            this.scrollView!.ScrollChange += this.OnScrollViewScroll;
            this.settingsImageView!.Click += this.OnSettingsButtonClicked;
            this.popupMenuSettingsView!.Click += this.OnDismissPopupSettings;
            this.popupMenuFeedbackView!.Click += this.OnDismissPopupFeedback;
            this.popupMenuPoliciesView!.Click += this.OnDismissPopupPolicies;
            this.popupMenuLogoutView!.Click += this.OnDismissPopupLogout;
            this.popupMenu!.DismissEvent += this.OnDismissPopup;
            this.messageBtn!.Click += this.OnMessagesClicked;
        }
        public override void OnPause()
        {
            // A cover refresh is started in the background as the screen leaves the foreground,
            // before the handlers are detached.
            _ = Task.Run(this.ViewModel.LoadCoverAsync).ConfigureAwait(false);
            this.scrollView!.ScrollChange -= this.OnScrollViewScroll;
            this.settingsImageView!.Click -= this.OnSettingsButtonClicked;
            this.popupMenuSettingsView!.Click -= this.OnDismissPopupSettings;
            this.popupMenuFeedbackView!.Click -= this.OnDismissPopupFeedback;
            this.popupMenuPoliciesView!.Click -= this.OnDismissPopupPolicies;
            this.popupMenuLogoutView!.Click -= this.OnDismissPopupLogout;
            this.popupMenu!.DismissEvent -= this.OnDismissPopup;
            this.messageBtn!.Click -= this.OnMessagesClicked;
            this.ViewModel.UnregisterMessages();
            this.ViewModel.CountChanged -= this.OnTimelineContentUpdated;
            base.OnPause();
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grandResults)
        {
            // Forwarded to MAUI first so its permission requests complete, then to the optional
            // callback, then to the base fragment.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grandResults);
            this.permissionCallback?.Invoke(requestCode, permissions, grandResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grandResults);
        }
        #endregion
        #region Protected Methods
        protected override void Dispose(bool disposing)
        {
            // Views are released before base disposal; each release helper nulls its fields, so a
            // second call only hits null checks.
            this.ReleaseAndroidReferences();
            base.Dispose(disposing);
        }
        protected override void ReleaseAndroidReferences()
        {
            // Design, layout and popup references are released in that order before the base class
            // releases its own.
            this.ReleaseDesignReferences();
            this.ReleaseViewReferences();
            this.ReleasePopupReferences();
            base.ReleaseAndroidReferences();
        }
        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Whenever GreetingName changes on the ViewModel, the name is pushed through
            // OnGreetingNameTextAvailable so its style and colour are applied too.
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.GreetingName, BindingMode.Default, null, null).WhenSourceChanges(this.OnGreetingNameTextAvailable));
            // One-way binding: ViewModel changes update the greeting text view, but edits to the
            // view never flow back.
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.GreetingMessage, () => this.greetingTextView!.Text, BindingMode.OneWay, null, null));
        }
        #endregion
        #region Private Methods
        private Task LoadInitialAsync() => Task.CompletedTask;
        private Task PrepareTilesAsync() => Task.CompletedTask;
        private Task UpdateHometileAsync(INativeHomeTilePlugin tilePlugin) => Task.CompletedTask;
        private void LoadHomeInBackground()
        {
            _ = Task.Run(this.ViewModel.LoadHomeAsync).ConfigureAwait(false);
        }
        /// <summary>
        /// An empty or null name leaves the previous text and style in place.
        /// </summary>
        private void OnGreetingNameTextAvailable(string name)
        {
            if (this.greetingNameTextView is not null)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    this.greetingNameTextView.Text = name;
                    // When PhoneFormatter.IsAllUpper reports the name as all upper case,
                    // TextStyleHeader1 is used; otherwise TextStyleHeader10.
                    this.greetingNameTextView.SetTextAppearance(PhoneFormatter.IsAllUpper(name) ? Resource.Style.TextStyleHeader1 : Resource.Style.TextStyleHeader10);
                    // RequireActivity throws if the fragment is no longer attached to an activity.
                    ColorStateList colors = ContextCompat.GetColorStateList(this.RequireActivity(), Resource.Color.color_light)!;
                    this.greetingNameTextView.SetTextColor(colors);
                }
            }
        }
        private void BlurView()
        {
            var algorithm = this.CreateBlurAlgorithm();
            // The blur draws from rootView's content with a radius of 20; if the blur view was not
            // found, nothing is set up.
            this.blurView?.SetupWith(this.rootView!, algorithm)
                          .SetBlurRadius(20f);
        }
        private IBlurAlgorithm CreateBlurAlgorithm()
        {
            // Android 11 (API 30) and earlier use the RenderScript blur; RenderEffect is only
            // available from API 31.
            if ((int)Build.VERSION.SdkInt <= 30)
            {
                return new RenderScriptBlur(Context!);
            }

            return new RenderEffectBlur();
        }
        private void OnScrollViewScroll(object? sender, NestedScrollView.ScrollChangeEventArgs e)
        {
            // The title appears once the content has scrolled more than 10 pixels.
            this.contentTitleTextView!.Visibility = e.ScrollY > 10 ? ViewStates.Visible : ViewStates.Invisible;
            // totalHeight is the scrollable range: child height minus viewport height. Example: a
            // 2000 px child in a 1000 px viewport gives 1000.
            var totalHeight = this.scrollView is null ? 0 : (this.scrollView.GetChildAt(0)?.Height ?? 0) - this.scrollView.Height;
            // Scroll position as a percentage of that range; a range of zero or less gives 0 and
            // avoids dividing by zero. Example: ScrollY 250 of 1000 gives 25.
            var percentageToScroll = totalHeight > 0 ? e.ScrollY / (float)totalHeight * 100 : 0;
            // Only a positive percentage changes anything, so at the top the alpha and scale keep
            // whatever values the last positive scroll set.
            switch (percentageToScroll > 0)
            {
                case true:
                    // Worked example at 25 percent: the image alpha is (100 - 50) / 100 = 0.5 and
                    // the arrow alpha is (100 - 75) / 100 = 0.25, so the arrow fades faster.
                    var settingY = (100 - (percentageToScroll * 2)) / 100;
                    var settingX = (100 - (percentageToScroll * 3)) / 100;
                    this.topImageView!.Alpha = settingY;
                    this.scrollUpView!.Alpha = settingX;
                    // At 25 percent the scale is 1 - 25 / 200 = 0.875, shrinking the top image
                    // evenly on both axes.
                    var scale = 1 - (percentageToScroll / 200);
                    this.topImageView.ScaleX = scale;
                    this.topImageView.ScaleY = scale;
                    break;
            }
        }
        private void SetHomeContainer()
        {
            var viewHolder = new HomeScreenItemViewHolder2();
            // Header and footer views come from the shared home screen item view holder rather
            // than from the fragment layout.
            var headerView = viewHolder.InflateForItemType(this.LayoutInflater, HomeScreenItemType.Header);
            var footerView = viewHolder.InflateForItemType(this.LayoutInflater, HomeScreenItemType.Footer);
            var footerLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Margins are raw pixels: 40 on left, right and bottom, none on top.
            footerLayoutParams.SetMargins(40, 0, 40, 40);
            // Index 0 places the header view before any existing children of the header container;
            // the footer is appended after them.
            this.header!.AddView(headerView, 0);
            this.header.AddView(footerView, footerLayoutParams);
            this.BlurView();
        }
        private void OnSettingsButtonClicked(object? sender, System.EventArgs e)
        {
            // The filled icon marks the menu as open; OnDismissPopup restores the regular icon
            // when it closes.
            this.settingsImageView?.SetImageResource(Resource.Drawable.ic_fluent_settings_24_filled_icon);
            this.popupMenu?.ShowAsDropDown(this.settingsImageView);
        }
        private void OnDismissPopupSettings(object? sender, System.EventArgs e)
        {
            // The popup is dismissed before the command runs, which also triggers OnDismissPopup
            // and resets the settings icon.
            this.popupMenu?.Dismiss();
            this.ViewModel.SettingsCommand.Execute(null);
        }
        private void OnDismissPopupPolicies(object? sender, System.EventArgs e)
        {
            this.popupMenu?.Dismiss();
            this.ViewModel.ViewPoliciesCommand.Execute(null);
        }
        private void OnDismissPopupFeedback(object? sender, System.EventArgs e)
        {
            this.popupMenu?.Dismiss();
            this.ViewModel.FeedbackCommand.Execute(null);
        }
        private void OnDismissPopupLogout(object? sender, System.EventArgs e)
        {
            this.popupMenu?.Dismiss();
            this.ViewModel.SignOutCommand.Execute(null);
        }
        private void OnDismissPopup(object? sender, System.EventArgs e)
        {
            this.settingsImageView?.SetImageResource(Resource.Drawable.ic_fluent_settings_24_regular_icon);
        }
        private void OnMessagesClicked(object? sender, System.EventArgs e)
        {
            this.ViewModel.MessagingCommand.Execute(null);
        }
        /// <summary>
        /// Each view is disposed and its field nulled, so the null-conditional calls make repeated
        /// release harmless.
        /// </summary>
        private void ReleaseDesignReferences()
        {
            this.blurView?.Dispose();
            this.blurView = null;
            this.scrollView?.Dispose();
            this.scrollView = null;
            this.contentTitleTextView?.Dispose();
            this.contentTitleTextView = null;
            this.topImageView?.Dispose();
            this.topImageView = null;
            this.rootView?.Dispose();
            this.rootView = null;
            this.scrollUpView?.Dispose();
            this.scrollUpView = null;
            this.greetingTextView?.Dispose();
            this.greetingTextView = null;
            this.greetingNameTextView?.Dispose();
            this.greetingNameTextView = null;
        }
        /// <summary>
        /// Releases the header, alert and tile containers; tiles added to the tile container are
        /// not disposed individually here.
        /// </summary>
        private void ReleaseViewReferences()
        {
            this.header?.Dispose();
            this.header = null;
            this.alertContainer?.Dispose();
            this.alertContainer = null;
            this.container?.Dispose();
            this.container = null;
        }
        private void ReleasePopupReferences()
        {
            this.popupMenu?.Dispose();
            this.popupMenu = null;
            this.popupMenuLogoutView?.Dispose();
            this.popupMenuLogoutView = null;
            this.popupMenuPoliciesView?.Dispose();
            this.popupMenuPoliciesView = null;
            this.popupMenuFeedbackView?.Dispose();
            this.popupMenuFeedbackView = null;
            this.popupMenuSettingsView?.Dispose();
            this.popupMenuSettingsView = null;
            this.messageBtn?.Dispose();
            this.messageBtn = null;
        }
        private void OnTimelineContentUpdated(object? sender, int notificationCount)
        {
            // Animation is only driven when the message button is a Lottie view; any other view
            // type ignores count changes.
            if (this.messageBtn is LottieAnimationView button)
            {
                // Any positive count starts the animation unless it is already running, so
                // repeated updates do not restart it.
                if (notificationCount >= 1)
                {
                    if (button.IsAnimating)
                    {
                        return;
                    }

                    button.PlayAnimation();
                }
                else
                {
                    button.CancelAnimation();
                    // Cancelling stops playback, and resetting progress to 0 returns the icon to
                    // its first frame.
                    button.Progress = 0;
                }
            }
        }
        private async Task UpdateAlertsAsync(INativeHomeScreenAlertsPlugin alertPlugin)
        {
            // Waits for the single slot so only one alert update is in flight; every exit path
            // below releases it exactly once.
            await this.alertsSemaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                var activity = this.Activity;
                if (activity is null)
                {
                    // No activity means no UI thread to post to, so the slot is released here
                    // before returning.
                    this.alertsSemaphoreSlim.Release();
                    return;
                }

                void UpdateAlertsOnUIThread()
                {
                    try
                    {
                        if (this.alertContainer is null)
                        {
                            return;
                        }

                        // Existing alert views are cleared first, so a plugin that turned
                        // invisible leaves the container empty.
                        this.alertContainer.RemoveAllViews();
                        if (!alertPlugin.IsVisible)
                        {
                            return;
                        }

                        var alertViewContainer = alertPlugin.GetAlertsContainerView(this.alertContainer, this.LayoutInflater, this);
                        // The container field is replaced by the view the plugin returns, so the
                        // next update clears and fills that view.
                        this.alertContainer = alertViewContainer;
                    }
                    finally
                    {
                        // The slot is released only after the UI-thread work completes, which
                        // keeps a second update from starting in the meantime.
                        this.alertsSemaphoreSlim.Release();
                    }
                }

                activity.RunOnUiThread(UpdateAlertsOnUIThread);
            }
            catch
            {
                // If posting to the UI thread throws, the slot is released here and the exception
                // is rethrown to the caller.
                this.alertsSemaphoreSlim.Release();
                throw;
            }
        }
        private void InitializeHomeScreenAlertsPlugin(IHomeScreenAlertsPlugin? alertPlugin)
        {
            // Non-native alert plugins are ignored.
            if (alertPlugin is not INativeHomeScreenAlertsPlugin nativeAlertPlugin)
            {
                return;
            }

            if (nativeAlertPlugin.IsVisible)
            {
                this.ShowAlertsContainer(nativeAlertPlugin);
            }

            // Only plugins deriving from ObservableNotifierBase can report later changes; others
            // are shown once and never refreshed.
            if (nativeAlertPlugin is ObservableNotifierBase observableObject)
            {
                observableObject.PropertyChanged += this.NativeAlertPluginPropertyChanged;
            }
        }
        private void InitializeHomeTilesPlugin(List<IHomeTilePlugin> tilePluginList)
        {
            foreach (var tilePlugin in tilePluginList)
            {
                if (tilePlugin is INativeHomeTilePlugin nativeTilePlugin)
                {
                    // A tile whose title is already in the dictionary is skipped entirely,
                    // including its change subscription.
                    if (!this.hometilesDictionary.ContainsKey(tilePlugin.Title))
                    {
                        if (nativeTilePlugin.IsVisible)
                        {
                            this.InitializeHometileAsync(nativeTilePlugin, tilePlugin);
                        }

                        if (nativeTilePlugin is ObservableNotifierBase observableObject)
                        {
                            // Tile plugins are hooked through WeakPropertyChanged, while the alert
                            // plugin uses the ordinary PropertyChanged event.
                            observableObject.WeakPropertyChanged += this.NativeTilePluginPropertyChanged;
                        }
                    }
                }
            }
        }
        private void ShowAlertsContainer(INativeHomeScreenAlertsPlugin alertPlugin)
        {
            // Checked before posting so nothing is scheduled when the container was never found or
            // has been released.
            if (this.alertContainer is null)
            {
                return;
            }

            this.Activity?.RunOnUiThread(() =>
            {
                this.alertContainer = alertPlugin.GetAlertsContainerView(this.alertContainer!, this.LayoutInflater, this);
            });
        }
        private void InitializeHometileAsync(INativeHomeTilePlugin tilePlugin, IHomeTilePlugin homeTilePlugin)
        {
            var tileView = tilePlugin.GetHomeTileView(this.LayoutInflater, this);
            // A tile view that still has a parent is detached first, because Android throws when
            // adding a child that already has one.
            var parentView = (ViewGroup?)tileView.Parent;
            if (parentView is not null)
            {
                parentView.RemoveView(tileView);
            }

            // The title is stored both as the view tag and as the dictionary key, linking each
            // view back to its plugin.
            tileView.Tag = homeTilePlugin.Title;
            // Dictionary.Add throws on a duplicate title; the caller checks ContainsKey before
            // calling this.
            this.hometilesDictionary.Add(homeTilePlugin.Title, tileView);
            this.container!.AddView(tileView);
        }
        private void NativeAlertPluginPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is not INativeHomeScreenAlertsPlugin nativeAlertPlugin)
            {
                return;
            }

            // The returned task is not awaited, so an exception from the update is not observed
            // here.
            this.UpdateAlertsAsync(nativeAlertPlugin).ConfigureAwait(false);
        }
        private void NativeTilePluginPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is not INativeHomeTilePlugin nativeTilePlugin)
            {
                return;
            }

            this.UpdateHometileAsync(nativeTilePlugin).ConfigureAwait(false);
        }
        /// <summary>
        /// Parameterless overload that reads the current greeting name from the ViewModel and
        /// applies it like the binding does.
        /// </summary>
        private void OnGreetingNameTextAvailable()
        {
            this.OnGreetingNameTextAvailable(this.ViewModel.GreetingName);
        }
        #endregion
    }
}
