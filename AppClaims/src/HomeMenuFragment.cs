/*
 * Home screen fragment that shows the view model's home items in a RecyclerView under a blurred
 * header, and binds greeting text into that header. It also opens a settings menu in a PopupWindow
 * anchored to the toolbar image, and each menu entry runs a view model command. OnCreateView finds
 * the views, OnActivityCreated builds the adapter and blur, OnResume subscribes the handlers, and
 * OnPause removes them again. A pending notification action string is taken from saved state or
 * the activity intent, survives recreation, and is acted on once in OnResume.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
using Com.EightbitLab.BlurViewBinding;
using Microsoft.Maui.ApplicationModel;
using PopupWindow = Android.Widget.PopupWindow;

namespace App.Claims
{
    public class HomeMenuFragment : BaseFragment<HomeScreenViewModel>
    {
        /// <summary>
        /// Resolved from the container on first access, which happens in OnCreate rather than in
        /// either constructor.
        /// </summary>
        private readonly Lazy<IParameterStore> _navigationService = new (() => ContainerBootstrap.Container.Resolve<IParameterStore>());

        private PopupWindow? _popupWindow;
        private RecyclerView? _recyclerView;
        private HomeItemsAdapter? _homeScreenAdapter;
        private BlurView? _blurView;
        private ViewGroup? _headerView;
        private NestedScrollView? _nestedScrollView;
        private TextView? _greetingName;
        private TextView? _greetingMessage;
        private TextView? _dynamicGreetingMessage;
        private ImageView? _profileIcon;
        private ImageView? _toolbar;
        private View? _toolbarDivider;

        // Greeting overlay
        private View? _greetingMessageView;
        private View? _coverDivider;
        private View? _feedbackDivider;
        private View? _signoutDivider;
        private View? _messageMeDivider;

        /// <summary>
        /// Pending notification action text, where empty means nothing to do. OnCreate sets it,
        /// OnSaveInstanceState keeps it across recreation, and OnResume clears it after acting on
        /// it.
        /// </summary>
        private string _navigationParams = string.Empty;

        private ObservableCollection<HomeScreenItemBase>? _homeScreenItems;
        /// <summary>
        /// Called after the MAUI Platform handler in OnRequestPermissionsResult, so callers can
        /// observe permission results delivered to this fragment.
        /// </summary>
        private Action<int, string[], Permission[]>? _requestPermissionsResultHandler;

        public HomeMenuFragment()
        {
        }

        public HomeMenuFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override Bravavel.Mobile.MyBravavel.Droid.Views.Common.ViewState FragmentViewState => ViewState.Main;

        public override string FragmentTag => "HomeMy";

        public Action<int, string[], Permission[]>? PermissionCallback
        {
            get => _requestPermissionsResultHandler;
            set => _requestPermissionsResultHandler = value;
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            ScreenName = StringTable2.Text022;
            var view = inflater.Inflate(Resource.Layout.frame_layout_home_screen, container, false);
            // Inflated with no parent because it becomes the popup's content, not part of the
            // fragment layout.
            var menuView = inflater.Inflate(Resource.Layout.frame_layout_settings, null);

            _popupWindow = new PopupWindow(menuView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true /* focusable */);

            _recyclerView = view?.FindViewById<RecyclerView>(Resource.Id.recyclerview_homeScreen);
            _blurView = view?.FindViewById<BlurView>(Resource.Id.blurView_headerView);
            _headerView = view?.FindViewById<ViewGroup>(Resource.Id.headerView);
            _nestedScrollView = view?.FindViewById<NestedScrollView>(Resource.Id.nestedScroll_header);
            _greetingName = view?.FindViewById<TextView>(Resource.Id.greetingName_actionBar);
            _greetingMessage = view?.FindViewById<TextView>(Resource.Id.greetingMessage_actionBar);
            _dynamicGreetingMessage = view?.FindViewById<TextView>(Resource.Id.greetingDynamicMessage_actionBar);
            _profileIcon = view?.FindViewById<ImageView>(Resource.Id.profileIcon_actionBar);
            _toolbarDivider = view?.FindViewById<View>(Resource.Id.actionBarDivider_actionBar);
            _toolbar = view?.FindViewById<ImageView>(Resource.Id.settings_actionBar);

            // These menu entries come from the popup layout, so they are looked up in menuView
            // rather than the fragment view.
            _greetingMessageView = menuView?.FindViewById<View>(Resource.Id.greetingDynamicMessage_overlay);
            _coverDivider = menuView?.FindViewById<View>(Resource.Id.coverDivider_overlay);
            _signoutDivider = menuView?.FindViewById<View>(Resource.Id.signoutDivider_overlay);
            _feedbackDivider = menuView?.FindViewById<View>(Resource.Id.feedbackDivider_overlay);
            _messageMeDivider = menuView?.FindViewById<View>(Resource.Id.termsDivider_overlay);

            return view;
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Saved state takes priority over the intent. The intent is read only on a fresh
            // create while the parameter store's current page key is StartupViewModel.
            if (savedInstanceState is not null)
            {
                _navigationParams = savedInstanceState.GetString(BundleKey.Value, string.Empty);
            }
            else if (_navigationService.Value.CurrentPageKey == nameof(StartupViewModel))
            {
                // Only a string result is kept; any other result leaves the params empty.
                if (_navigationService.Value.GetAndRemoveParameter(Activity?.Intent) is string value)
                {
                    _navigationParams = value;
                }
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Empty params are not written, so a restore without the key falls back to the
            // string.Empty default in OnCreate.
            if (!string.IsNullOrEmpty(_navigationParams))
            {
                outState.PutString(BundleKey.Value, _navigationParams);
            }

            base.OnSaveInstanceState(outState);
        }

        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Needs the RecyclerView and blur views found in OnCreateView, which has already run
            // by the time this callback fires.
            RecyclerView_SetUp();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Not awaited, so the home items may arrive after resume through the CollectionChanged
            // handler attached below.
            _ = Task.Run(ViewModel.InitializeAsync);
            // The two actions are checked independently. A params string containing both action
            // names opens the digital card first and then messaging.
            if (!string.IsNullOrEmpty(_navigationParams))
            {
                try
                {
                    if (_navigationParams.Contains(MyBravavelNotificationManager.DigitalCardAction))
                    {
                        ViewModel.LogSectionClosed();
                        ViewModel.DigitalCardTapCommand.Execute(false);
                    }

                    if (_navigationParams.Contains(MyBravavelNotificationManager.MessagingAction))
                    {
                        ViewModel.MessagingCommand.Execute(null);
                    }
                }
                finally
                {
                    // Cleared even when a command throws, so a later resume does not replay the
                    // action and the empty value is not saved.
                    _navigationParams = string.Empty;
                }
            }

            // Handlers are attached on every resume and detached in OnPause, keeping one
            // subscription per handler across pause and resume cycles.
            _nestedScrollView.ScrollChange += OnScrollChange;

            if (_greetingMessageView != null)
            {
                _greetingMessageView.Click += PolicyOverlayClick;
            }
            if (_toolbar != null)
            {
                _toolbar.Click += ProfileClickAsync;
            }
            if (_coverDivider != null)
            {
                _coverDivider.Click += CoverClickAsync;
            }
            if (_feedbackDivider != null)
            {
                _feedbackDivider.Click += FeedbackClick;
            }
            if (_signoutDivider != null)
            {
                _signoutDivider.Click += SignoutClick;
            }
            if (_messageMeDivider != null)
            {
                _messageMeDivider.Click += MessageMeClickAsync;
            }
            if (_popupWindow != null)
            {
                _popupWindow.DismissEvent += Overlay_Dismiss;
            }
            // Each change to the view model's items rebuilds the adapter's data source.
            ViewModel.HomeScreenItems.CollectionChanged += OnScreenItemChanges;
        }

        public override void OnPause()
        {
            // Refresh is started on the thread pool and not awaited, so it can still be running
            // after the fragment pauses.
            _ = Task.Run(ViewModel.RefreshAsync);

            if (_greetingMessageView != null)
            {
                _greetingMessageView.Click -= PolicyOverlayClick;
            }

            if (_signoutDivider != null)
            {
                _signoutDivider.Click -= SignoutClick;
            }

            if (_coverDivider != null)
            {
                _coverDivider.Click -= CoverClickAsync;
            }

            if (_messageMeDivider != null)
            {
                _messageMeDivider.Click -= MessageMeClickAsync;
            }

            if (_feedbackDivider != null)
            {
                _feedbackDivider.Click -= FeedbackClick;
            }

            if (_popupWindow != null)
            {
                _popupWindow.DismissEvent -= Overlay_Dismiss;
            }

            if (_toolbar != null)
            {
                _toolbar.Click -= ProfileClickAsync;
            }

            if (_nestedScrollView != null)
            {
                _nestedScrollView.ScrollChange -= OnScrollChange;
            }

            ViewModel.HomeScreenItems.CollectionChanged -= OnScreenItemChanges;
            base.OnPause();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // The MAUI Platform receives the result first, then the optional custom handler, then
            // the base fragment.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            _requestPermissionsResultHandler?.Invoke(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void Dispose(bool disposing)
        {
            // Runs before the base dispose whatever the value of disposing.
            ReleaseAndroidReferences();

            base.Dispose(disposing);
        }

        protected override void ReleaseAndroidReferences()
        {
            if (_recyclerView != null)
            {
                // The adapter is detached before the RecyclerView is disposed, and then the
                // adapter is disposed separately.
                _recyclerView.SetAdapter(null);
                _recyclerView.Dispose();
            }

            _recyclerView = null;
            _homeScreenAdapter?.Dispose();
            _homeScreenAdapter = null;

            _blurView?.Dispose();
            _blurView = null;

            _nestedScrollView?.Dispose();
            _nestedScrollView = null;

            _greetingMessage?.Dispose();
            _greetingMessage = null;

            _profileIcon?.Dispose();
            _profileIcon = null;

            _headerView?.Dispose();
            _headerView = null;

            _toolbarDivider?.Dispose();
            _toolbarDivider = null;

            _dynamicGreetingMessage?.Dispose();
            _dynamicGreetingMessage = null;

            _greetingName?.Dispose();
            _greetingName = null;

            // The popup and its menu entries are released in their own method.
            Toolbar_ReleaseAndroidReferences();

            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Changes to GreetingName also restyle _greetingMessage through OnGreetingNameChanges.
            RegisterBinding<string, string>(this.BindProperty<string>(() => ViewModel.GreetingName, ListStyle.First, null, null)
                .BindElseDo(() => OnGreetingNameChanges(ViewModel.GreetingName)));

            // GreetingMessage is paired with the text of the dynamic greeting view.
            RegisterBinding<string, string>(this.BindPropertyPair<string, string>(() => ViewModel.GreetingMessage, () => _dynamicGreetingMessage!.Text, ListStyle.Third, null, null));
        }

        private void Toolbar_ReleaseAndroidReferences()
        {
            _popupWindow?.Dispose();
            _popupWindow = null;

            _coverDivider?.Dispose();
            _coverDivider = null;

            _signoutDivider?.Dispose();
            _signoutDivider = null;

            _feedbackDivider?.Dispose();
            _feedbackDivider = null;

            _greetingMessageView?.Dispose();
            _greetingMessageView = null;
        }

        private void OnGreetingNameChanges(string? greetingName)
        {
            // A null or empty name leaves the previous text and style untouched.
            if (_greetingMessage != null && !string.IsNullOrEmpty(greetingName))
            {
                _greetingMessage.Text = greetingName;
                // Long text gets the B0 style and shorter text gets B1. The color is set after the
                // appearance so the style's own color does not override grey50.
                _greetingMessage.SetTextAppearance(!TextFormatter.IsLongText(greetingName) ? Resource.Style.MyBravavelTextStyle_B1 : Resource.Style.MyBravavelTextStyle_B0);
                _greetingMessage.SetTextColor(Resources!.GetColorStateList(Resource.Color.grey50));
            }
        }

        private void SetUpBlurView()
        {
            var blurAlgorithm = GetBlurAlgorithm();
            // Blurs the header at radius 20. The null-conditional chain does nothing when the blur
            // view is missing.
            _ = _blurView?.SetupWith(_headerView, blurAlgorithm)?.SetBlurRadius(20f);
        }

        private IBlurAlgorithm GetBlurAlgorithm()
        {
            // Android 12 (API 31) and later use RenderEffect; older versions fall back to
            // RenderScript, which needs the Context.
            if (OperatingSystem.IsAndroidVersionAtLeast(31))
            {
                return new RenderEffectBlur();
            }

            return new RenderScriptBlur(Context!);
        }

        private void OnScrollChange(object? sender, NestedScrollView.ScrollChangeEventArgs e)
        {
            // The greeting name becomes visible once the scroll offset passes 10 pixels.
            _greetingName!.Visibility = e.ScrollY > 10 ? ViewStates.Visible : ViewStates.Invisible;

            // The maximum scroll is the content height minus the viewport height. For example,
            // content 1500 and viewport 1000 give 500, and ScrollY 100 then gives scrollPos 20.
            var maxScroll = _nestedScrollView != null ? _nestedScrollView.GetChildAt(0)!.Height - _nestedScrollView.Height : 0;
            var scrollPos = maxScroll > 0 ? ((float)e.ScrollY / maxScroll) * 100 : 0;

            if (scrollPos > 0)
            {
                // With scrollPos 20, the icon alpha is (100-40)/100 = 0.6, the divider alpha is
                // (100-60)/100 = 0.4, and the icon scale is 1-20/200 = 0.9. At scrollPos 0 nothing
                // is changed.
                var headerCornerMultiplier = (100 - (scrollPos * 2)) / 100;
                var toggleIconMultiplier = (100 - (scrollPos * 3)) / 100;

                _profileIcon.Alpha = headerCornerMultiplier;
                _toolbarDivider!.Alpha = toggleIconMultiplier;
                _profileIcon.ScaleY = _profileIcon.ScaleX = 1F - (scrollPos / 200);
            }
        }
        
        private void RecyclerView_SetUp()
        {
            _homeScreenAdapter = new HomeItemsAdapter(ViewModel.HomeScreenItems);
            // With no item animator, data source swaps show up without change animations.
            _recyclerView!.SetItemAnimator(null);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            _recyclerView.SetAdapter(_homeScreenAdapter);
            SetUpBlurView();
        }

        private void OnScreenItemChanges(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // The event args are ignored. Each change copies the whole current list into a new
            // collection and hands that snapshot to the adapter.
            _homeScreenItems = new ObservableCollection<HomeScreenItemBase>();
            foreach (var item in ViewModel.HomeScreenItems)
            {
                _homeScreenItems.Add(item);
            }

            _homeScreenAdapter!.DataSource = _homeScreenItems;
        }

        private void ProfileClickAsync(object? sender, EventArgs e)
        {
            // The close icon stays while the popup is open. Overlay_Dismiss switches back to the
            // hamburger icon whatever closes the popup.
            _toolbar?.SetImageResource(Resource.Drawable.ic_close);
            _popupWindow?.ShowAsDropDown(_toolbar);
        }

        private void CoverClickAsync(object? sender, EventArgs e)
        {
            // Each menu entry dismisses the popup first, which fires Overlay_Dismiss and restores
            // the icon, and only then runs its command.
            _popupWindow?.Dismiss();
            ViewModel.SettingsCommand.Execute(null);
        }

        private void FeedbackClick(object? sender, EventArgs e)
        {
            _popupWindow?.Dismiss();
            ViewModel.FeedbackCommand.Execute(null);
        }

        private void PolicyOverlayClick(object? sender, EventArgs e)
        {
            _popupWindow?.Dismiss();
            ViewModel.ViewPoliciesCommand.Execute(null);
        }

        private void SignoutClick(object? sender, EventArgs e)
        {
            _popupWindow?.Dismiss();
            ViewModel.SignOutCommand.Execute(null);
        }

        private void Overlay_Dismiss(object? sender, EventArgs e)
        {
            // Handles every dismissal, both from menu entries and from the popup closing on its
            // own.
            _toolbar?.SetImageResource(Resource.Drawable.ic_hamburger);
        }

        private void MessageMeClickAsync(object? sender, EventArgs e)
        {
            // Shares MessagingCommand with the messaging notification action handled in OnResume.
            _popupWindow?.Dismiss();

            ViewModel.MessagingCommand.Execute(null);
        }
    }
}
