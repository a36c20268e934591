/*
 * Runs a home screen fragment that shows a list of home items, a blurred header that fades as the
 * user scrolls, a popup menu and a messaging view. OnCreateView inflates the screen and the popup
 * layout and keeps references to their views, and OnViewCreated then builds the list adapter and
 * the blur. OnCreate stores a routing string, taken from saved state or once from the activity
 * intent. OnResume acts on that string once and clears it, and OnPause undoes every subscription
 * OnResume made. Data bindings push the view model's greeting and sorted items into the views, and
 * ReleaseAndroidReferences disposes each cached view and sets it to null.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content.PM;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.Widget;
    using AndroidX.RecyclerView.Widget;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Droid;
    using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
    using Com.Airbnb.Lottie;
    using Com.EightbitLab.BlurViewBinding;
    using Microsoft.Maui.ApplicationModel;

    public class HomeFragment2 : ViewModelFragment2<HomeCoverViewModel>
    {
        /// <summary>
        /// Resolved from the container on first use of Value, which happens in OnCreate, so
        /// constructing the fragment does not touch the container.
        /// </summary>
        private readonly Lazy<IParameterExtractor> parameterExtractor;
        private PopupWindow popupWindow;
        private RecyclerView recyclerView;
        private HomeItemsAdapter homescreenAdapter;
        private BlurView topViewsContainer;
        private ViewGroup displayContainer;
        private NestedScrollView nestedScrollView;
        private TextView titleText;
        private TextView welcomeNameTextView;
        private TextView welcomeTextView;
        private ImageView menuImageView;
        private ImageView menuButtonImageView;
        private View titleDivider;
        private View policiesMenuItem;
        private View settingsMenuItem;
        private View feedbackMenuItem;
        private View signOutMenuItem;
        private View messagingTextView;

        public HomeFragment2()
        {
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
        }

        /// <summary>
        /// Used when the Android runtime wraps an existing Java instance; it sets up the same lazy
        /// extractor as the default constructor.
        /// </summary>
        public HomeFragment2(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
        }

        public override ViewState FragmentViewState => ViewState.Main;

        public override string FragmentTag => ResourceStrings.GetString(20929);

        public global::System.Action<int, string[], Permission[]> PermissionCallback { get; set; }

        /// <summary>
        /// A routing string waiting to be acted on at the next OnResume. Null or empty means
        /// nothing is pending.
        /// </summary>
        private string CachedRoutingInfo { get; set; }

        /// <summary>
        /// The view ids must exist in these layouts, because OnResume subscribes to several of
        /// these fields without null checks.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            View? screenView = inflater.Inflate(Resource.Layout.layout_common_base_toolbar, container, false);

            // Inflated with no parent because it becomes the content of a focusable popup that
            // wraps its content, not part of the fragment's own view tree.
            View? popupWindowView = inflater.Inflate(Resource.Layout.layout_homescreen_menu, null);
            this.popupWindow = new PopupWindow(popupWindowView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);

            this.recyclerView = screenView?.FindViewById<RecyclerView>(Resource.Id.recyclerViewHomescreenItems);
            this.topViewsContainer = screenView?.FindViewById<BlurView>(Resource.Id.topViewsContainer);
            this.displayContainer = screenView?.FindViewById<ViewGroup>(Resource.Id.displayContainer);
            this.nestedScrollView = screenView?.FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
            this.titleText = screenView?.FindViewById<TextView>(Resource.Id.titleText);
            this.welcomeNameTextView = screenView?.FindViewById<TextView>(Resource.Id.welcomeNameTextView);
            this.welcomeTextView = screenView?.FindViewById<TextView>(Resource.Id.welcomeText);
            this.menuImageView = screenView?.FindViewById<ImageView>(Resource.Id.menuImageView);
            this.titleDivider = screenView?.FindViewById<View>(Resource.Id.titleDivider);
            this.menuButtonImageView = screenView?.FindViewById<ImageView>(Resource.Id.menuButtonImageView);
            this.settingsMenuItem = popupWindowView?.FindViewById<View>(Resource.Id.settingsMenuItem);
            this.feedbackMenuItem = popupWindowView?.FindViewById<View>(Resource.Id.feedbackMenuItem);
            this.policiesMenuItem = popupWindowView?.FindViewById<View>(Resource.Id.policiesMenuItem);
            this.signOutMenuItem = popupWindowView?.FindViewById<View>(Resource.Id.signOutMenuItem);
            this.messagingTextView = screenView?.FindViewById<View>(Resource.Id.messagingView);

            // Forces the messaging view visible whatever its default visibility in the layout.
            if (this.messagingTextView != null)
            {
                this.messagingTextView.Visibility = ViewStates.Visible;
            }

            return screenView;
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.OnScreenViewCreation();
        }

        /// <summary>
        /// Gets the pending routing string either from saved state or from the activity intent.
        /// </summary>
        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Restore the current key from the saved instance state if it exists
            if (savedInstanceState != null)
            {
                // Saved state wins. The early return keeps a recreated fragment from reading the
                // intent a second time.
                this.CachedRoutingInfo = savedInstanceState.GetString(ResourceStrings.GetString(20938), string.Empty);
                return;
            }
            else if (this.parameterExtractor.Value.CurrentPageKey == ResourceStrings.GetString(21008))
            {
                // GetAndRemoveParameter consumes the intent parameter so later calls won't see it
                // again. A value that is not a string becomes null and is ignored.
                var result = this.parameterExtractor.Value.GetAndRemoveParameter(Activity?.Intent) as string;
                if (result != null)
                {
                    this.CachedRoutingInfo = result;
                }
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Save any relevant data to the bundle
            if (string.IsNullOrEmpty(this.CachedRoutingInfo) == false)
            {
                outState.PutString(ResourceStrings.GetString(21013), this.CachedRoutingInfo);
            }

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Subscribes the listeners and registers messages, then starts loading home items in the
        /// background, then handles any pending routing string.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            this.AttachNotificationCountChanged();
            this.ViewModel.RegisterMessages();
            this.LoadHomeItems();

            if (!string.IsNullOrEmpty(this.CachedRoutingInfo))
            {
                try
                {
                    // The two checks are independent. A string that contains both tokens runs the
                    // digital card command first and then the messaging command.
                    if (this.CachedRoutingInfo.Contains(ResourceStrings.GetString(21033)))
                    {
                        this.ViewModel.LogSecondaryEvent();
                        this.ViewModel.DigitalCardTapCommand.Execute(false);
                    }

                    if (this.CachedRoutingInfo.Contains(ResourceStrings.GetString(21134)))
                    {
                        this.ViewModel.MessagingCommand.Execute(null);
                    }
                }
                finally
                {
                    // Cleared in finally, so a command that throws is not retried on the next
                    // resume. The exception still propagates.
                    this.CachedRoutingInfo = string.Empty;
                }
            }

            // Every subscription here has a matching removal in OnPause. This keeps handlers from
            // stacking up over repeated resume/pause cycles.
            this.nestedScrollView.ScrollChange += this.NestedScrollView_ScrollChange;
            this.menuButtonImageView.Click += this.MenuClickHandler;
            this.signOutMenuItem.Click += this.SignOutClickHandler;
            this.feedbackMenuItem.Click += this.FeedbackClickHandler;
            this.policiesMenuItem.Click += this.PoliciesClickHandler;
            this.settingsMenuItem.Click += this.SettingClickHandler;
            this.popupWindow.DismissEvent += this.DismissClickHandler;
            this.messagingTextView.Click += this.MessagingTextViewClickHandler;
        }

        public override void OnPause()
        {
            // Starts the cover load on the thread pool without awaiting it. Its result and any
            // exception are not observed here.
            _ = Task.Run(this.ViewModel.LoadCoverAsync);
            this.popupWindow.DismissEvent -= this.DismissClickHandler;
            this.settingsMenuItem.Click -= this.SettingClickHandler;
            this.policiesMenuItem.Click -= this.PoliciesClickHandler;
            this.feedbackMenuItem.Click -= this.FeedbackClickHandler;
            this.signOutMenuItem.Click -= this.SignOutClickHandler;
            this.menuButtonImageView.Click -= this.MenuClickHandler;
            this.nestedScrollView.ScrollChange -= this.NestedScrollView_ScrollChange;
            this.messagingTextView.Click -= this.MessagingTextViewClickHandler;
            this.ViewModel.UnregisterMessages();
            this.DetachNotificationCountChanged();
            base.OnPause();
        }

        /// <summary>
        /// Passes the result to the MAUI Platform so that pending Permissions requests complete,
        /// then to the optional callback, then to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // For Maui Permission
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            this.PermissionCallback?.Invoke(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void Dispose(bool disposing)
        {
            // Runs whether disposing is true or false, and runs before base disposal.
            this.ReleaseAndroidReferences();
            base.Dispose(disposing);
        }

        protected override void ReleaseAndroidReferences()
        {
            // Detaches the adapter before the RecyclerView is disposed. Because each field is set
            // to null, a repeated call does nothing through the ?. checks.
            this.recyclerView?.SetAdapter(null);
            this.recyclerView?.Dispose();
            this.recyclerView = null;

            // Dispose list adapter.
            this.homescreenAdapter?.Dispose();
            this.homescreenAdapter = null;

            this.topViewsContainer?.Dispose();
            this.topViewsContainer = null;

            this.nestedScrollView?.Dispose();
            this.nestedScrollView = null;

            this.titleText?.Dispose();
            this.titleText = null;

            this.menuImageView?.Dispose();
            this.menuImageView = null;

            this.displayContainer?.Dispose();
            this.displayContainer = null;

            this.titleDivider?.Dispose();
            this.titleDivider = null;

            this.welcomeNameTextView?.Dispose();
            this.welcomeNameTextView = null;

            this.welcomeTextView?.Dispose();
            this.welcomeTextView = null;

            this.popupWindow?.Dispose();
            this.popupWindow = null;

            this.feedbackMenuItem?.Dispose();
            this.feedbackMenuItem = null;

            this.policiesMenuItem?.Dispose();
            this.policiesMenuItem = null;

            this.signOutMenuItem?.Dispose();
            this.signOutMenuItem = null;

            this.settingsMenuItem?.Dispose();
            this.settingsMenuItem = null;

            this.messagingTextView?.Dispose();
            this.messagingTextView = null;

            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // The greeting name goes through SetWelcomeName rather than a direct binding, so that
            // its style and color are applied together with the text.
            this.AddBinding(this.SetBinding(() => this.ViewModel.GreetingName).WhenSourceChanges(() =>
            {
                this.SetWelcomeName(this.ViewModel.GreetingName);
            }));

            this.AddBinding(this.SetBinding(() => this.ViewModel.GreetingMessage, () => this.welcomeTextView.Text, BindingMode.OneWay));

            // Each change replaces the adapter's whole data source with the view model's sorted
            // copy. It relies on OnScreenViewCreation having already created homescreenAdapter.
            this.AddBinding(this.SetBinding(() => this.ViewModel.HomeScreenItems).WhenSourceChanges(() =>
            {
                this.homescreenAdapter.DataSource = this.ViewModel.SortItems(this.ViewModel.HomeScreenItems);
            }));
        }

        private void OnScreenViewCreation()
        {
            // Created without data. The HomeScreenItems binding fills it later.
            this.homescreenAdapter = new HomeItemsAdapter(null);
            this.SetUpRecyclerView();
            this.SetUpTopViewBlurEffect();
        }

        private void LoadHomeItems()
        {
            _ = Task.Run(this.ViewModel.LoadHomeAsync);
        }

        /// <summary>
        /// Leaves the current text as it is when the view is gone or the name is null or empty.
        /// </summary>
        private void SetWelcomeName(string greetingName)
        {
            if (this.welcomeNameTextView == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(greetingName))
            {
                return;
            }

            this.welcomeNameTextView.Text = greetingName;
            // The text appearance is picked by whether PhoneFormatter.IsControlMemberType accepts
            // the name.
            this.welcomeNameTextView.SetTextAppearance(PhoneFormatter.IsControlMemberType(greetingName) ? Resource.Style.TextAppearance_airIndicatorControlMember : Resource.Style.TextAppearance_airIndicatorControlUser);
            var color = ContextCompat.GetColorStateList(this.RequireActivity(), Resource.Color.enhanced_health_mid_text);
            // Applied after SetTextAppearance because the appearance sets its own text color,
            // which this call overrides.
            this.welcomeNameTextView.SetTextColor(color);
        }

        private void SetUpTopViewBlurEffect()
        {
            var algorithm = this.GetBlurAlgorithm();
            // displayContainer is the content that gets blurred behind the header, using a blur
            // radius of 20.
            this.topViewsContainer.SetupWith(this.displayContainer, algorithm).SetBlurRadius(20);
        }

        private IBlurAlgorithm GetBlurAlgorithm()
        {
            // API level R and below use RenderScriptBlur. Newer levels use RenderEffectBlur, which
            // relies on the platform RenderEffect that those releases provide.
            if ((int)Android.OS.Build.VERSION.SdkInt <= (int)BuildVersionCodes.R)
            {
                return new RenderScriptBlur(this.Context);
            }
            else
            {
                return new RenderEffectBlur();
            }
        }

        /// <summary>
        /// Shows the title once the scroll passes 10 px, and fades and shrinks the header elements
        /// in proportion to how far the content has been scrolled.
        /// </summary>
        private void NestedScrollView_ScrollChange(object? sender, NestedScrollView.ScrollChangeEventArgs e)
        {
            // Change the visibility of the title text based on the scroll position
            this.titleText.Visibility = e.ScrollY > 10 ? ViewStates.Visible : ViewStates.Invisible;

            // TopViews scrolling
            int maxScroll = this.nestedScrollView == null ? 0 :
                (this.nestedScrollView.GetChildAt(0) == null ?
                    0 - this.nestedScrollView.Height : /* If there's no child view, set maxScroll to the negative height of the NestedScrollView */
                    this.nestedScrollView.GetChildAt(0).Height); /* Otherwise, set maxScroll to the height of the child view */
            // Example: a child 2000 px tall scrolled by 500 gives 25. With no child, maxScroll is
            // negative, so the result is 0.
            float scrollPercentageStep1 = maxScroll > 0 ? (((float)e.ScrollY / maxScroll) * 100) : 0;

            // Animate the logo based on the scroll percentage
            // Animate logo alpha from 100% to zero on 50% scroll percentage
            var logoScale = 1 - (scrollPercentageStep1 / 200);
            // At 25, logoScale = 1 - 25/200 = 0.875, logo alpha = (100 - 50)/100 = 0.5 and title
            // alpha = (100 - 75)/100 = 0.25. Logo alpha reaches 0 at 50 and title alpha at about
            // 33.3.
            var logoImageAlpha = (100 - (scrollPercentageStep1 * 2)) / 100;
            var titleAlpha = (100 - (scrollPercentageStep1 * 3)) / 100;

            // The views are updated only while the percentage is positive. At the top of the
            // scroll they keep their last values.
            if (scrollPercentageStep1 > 0)
            {
                // Set the alpha value
                this.titleDivider.Alpha = titleAlpha;
                this.menuImageView.Alpha = logoImageAlpha;
                this.menuImageView.ScaleY = logoScale;
                this.menuImageView.ScaleX = logoScale;
            }
        }

        private void SetUpRecyclerView()
        {
            // Turning off the item animator stops change animations when the whole data source is
            // replaced.
            this.recyclerView?.SetItemAnimator(null);
            this.recyclerView?.SetLayoutManager(new LinearLayoutManager(this.RequireActivity()));
            this.recyclerView?.SetAdapter(this.homescreenAdapter);
        }

        // layout side menu listeners
        private void MenuClickHandler(object? sender, System.EventArgs e)
        {
            this.menuButtonImageView?.SetImageResource(Resource.Drawable.ic_menu_close);
            this.popupWindow?.ShowAsDropDown(this.menuButtonImageView);
        }

        private void SettingClickHandler(object? sender, System.EventArgs e)
        {
            // Each menu item closes the popup before running its command, so the popup does not
            // stay over any screen the command opens.
            this.popupWindow?.Dismiss();
            this.ViewModel.SettingsCommand.Execute(null);
        }

        private void FeedbackClickHandler(object? sender, System.EventArgs e)
        {
            this.popupWindow?.Dismiss();
            this.ViewModel.FeedbackCommand.Execute(null);
        }

        private void PoliciesClickHandler(object? sender, System.EventArgs e)
        {
            this.popupWindow?.Dismiss();
            this.ViewModel.ViewPoliciesCommand.Execute(null);
        }

        private void SignOutClickHandler(object? sender, System.EventArgs e)
        {
            this.popupWindow?.Dismiss();
            this.ViewModel.SignOutCommand.Execute(null);
        }

        private void DismissClickHandler(object? sender, System.EventArgs e)
        {
            // Runs on every dismissal, whether it comes from a menu item or from touching outside
            // the popup, and restores the hamburger icon.
            this.menuButtonImageView?.SetImageResource(Resource.Drawable.ic_hamburger_menu);
        }

        private void MessagingTextViewClickHandler(object? sender, System.EventArgs e)
        {
            this.ViewModel.MessagingCommand.Execute(null);
        }

        private void AttachNotificationCountChanged()
        {
            this.ViewModel.CountChanged += this.ViewModel_NotificationCountChanged;
        }

        private void DetachNotificationCountChanged()
        {
            this.ViewModel.CountChanged -= this.ViewModel_NotificationCountChanged;
        }

        /// <summary>
        /// Acts only when the messaging view is a LottieAnimationView. A count of 1 or more starts
        /// the animation unless it is already running, so it is not restarted. A count of 0 or less
        /// stops it and rewinds it to the first frame.
        /// </summary>
        private void ViewModel_NotificationCountChanged(object? sender, int e)
        {
            if (this.messagingTextView is LottieAnimationView lottieAnimationView)
            {
                if (e >= 1)
                {
                    if (lottieAnimationView.IsAnimating)
                    {
                        return;
                    }

                    lottieAnimationView.PlayAnimation();
                }
                else
                {
                    lottieAnimationView.CancelAnimation();
                    lottieAnimationView.Progress = 0.0f;
                }
            }
        }
    }
}
