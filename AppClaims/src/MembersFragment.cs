/*
 * Shows the policy items of one chosen member, with a person spinner in a collapsing toolbar,
 * pull-to-refresh and message cards whose text and visibility follow an ExtrasViewModel.
 * OnCreateView caches the views, then SetupMembersSelector wires the adapters and restores a saved
 * person id. AttachBindings links view-model properties to those views in both directions, and
 * OnResume/OnPause add and remove the event handlers in pairs. A person id restored before Members
 * has data is kept in selectedPersonId under a lock until OnResume or MembersOnCollectionChanged
 * finds that member. ReleaseAndroidReferences disposes every cached view and nulls its field.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using Bravavel.Mobile.GarvaRel.Droid;
using Google.Android.Material.AppBar;
using Java.Interop;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using View = Android.Views.View;
using AndroidX.AppCompat.App;

namespace App.Claims
{
    public class MembersFragment : BaseFragment<ExtrasViewModel>
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState writes the selected person's id and
        /// SetupMembersSelector reads it back.
        /// </summary>
        private const string SelectedPersonIdKey = "garvarel.extras.selected.personId";

        /// <summary>
        /// Resolved from the container on the first read of Value; in this class that happens only
        /// when SetupPolicyMessages formats a next selection date for ReferralKind.Second.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatter;

        /// <summary>
        /// Guards selectedPersonId, which SetupMembersSelector writes and OnResume and
        /// MembersOnCollectionChanged read and clear.
        /// </summary>
        private object selectedPersonIdLock;
        /// <summary>
        /// An initial count of one makes this a mutex for LoadAsync, so overlapping IsBusy changes
        /// update the refresh indicator and error text strictly one after another; WaitAsync lets a
        /// waiting call yield instead of blocking the thread.
        /// </summary>
        private SemaphoreSlim refreshLock;

        private NestedScrollView _nestedScrollView;
        private RecyclerView _recyclerView;
        private ItemAdapter _policyAdapter;
        private Toolbar _toolbar;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private AppCompatSpinner _selectPersonSpinner;
        private TextView _errorTextView;
        private TextView _titleTextView;
        private TextView _permissionTextView;
        private ImageView _permissionImage;
        private TextView _messageTextView;
        private ImageView _messageImage;
        private View _headerMessageView;
        private TextView _headerMessageTitle;
        private TextView _headerMessageText;
        /// <summary>
        /// Person id waiting to be selected once ViewModel.Members contains it; null means nothing
        /// is pending. Both constructors start it at -1, so it has a value until a match clears it.
        /// </summary>
        private long? selectedPersonId;
        private CollapsingToolbarLayout _collapsingToolbarLayout;

        public MembersFragment()
        {
            dateFormatter = new Lazy<IDateFormatter>(
                () => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            selectedPersonIdLock = new object();
            refreshLock = new SemaphoreSlim(1);
            selectedPersonId = -1;
        }

        /// <summary>
        /// Constructor for when the runtime wraps an existing Java object; it sets the same fields
        /// as the default constructor, because none are initialised at their declarations.
        /// </summary>
        public MembersFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            dateFormatter = new Lazy<IDateFormatter>(
                () => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            selectedPersonIdLock = new object();
            refreshLock = new SemaphoreSlim(1);
            selectedPersonId = -1;
        }

        /// <summary>
        /// Stretches the host activity's window to full width and height before the base class
        /// handles the event; Window can be null, so the layout is set only when a window exists.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            var window = Activity.Window;
            if (window != null)
            {
                window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }

            base.OnActivityCreated(savedInstanceState);
        }

        /// <summary>
        /// Inflates the layout and caches its views in fields that the bindings and handlers use
        /// later; SetupMembersSelector must run after the lookups because it uses the spinner,
        /// toolbar, refresh layout and recycler view found here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_policy, container, false);

            _collapsingToolbarLayout = view?.FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsingToolbar);
            _selectPersonSpinner = view?.FindViewById<AppCompatSpinner>(Resource.Id.selectPersonSpinner);
            _toolbar = view?.FindViewById<Toolbar>(Resource.Id.toolbar);
            _swipeRefreshLayout = view?.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            _nestedScrollView = view?.FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
            _recyclerView = view?.FindViewById<RecyclerView>(Resource.Id.policyRecyclerView);
            _errorTextView = view?.FindViewById<TextView>(Resource.Id.errorTextView);
            _titleTextView = view?.FindViewById<TextView>(Resource.Id.titleTextView);
            _permissionTextView = view?.FindViewById<TextView>(Resource.Id.permissionTextView);
            _permissionImage = view?.FindViewById<ImageView>(Resource.Id.permissionImageView);
            _messageTextView = view?.FindViewById<TextView>(Resource.Id.messageTextView);
            _messageImage = view?.FindViewById<ImageView>(Resource.Id.messageImageView);
            _headerMessageView = view?.FindViewById<View>(Resource.Id.headerMessage);
            _headerMessageTitle = view?.FindViewById<TextView>(Resource.Id.headerMessageTitle);
            _headerMessageText = view?.FindViewById<TextView>(Resource.Id.headerMessageText);

            ScreenName = StringTable2.Text025;
            SetupMembersSelector(savedInstanceState);
            
            return view;
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so each resume/pause pair adds and
        /// then removes one subscription per event instead of stacking them.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            _swipeRefreshLayout.Refresh += OnRefresh;
            ViewModel.Members.CollectionChanged += MembersOnCollectionChanged;
            _nestedScrollView.ScrollChange += OnScrollChanged;
            // Members may have been filled while paused, when MembersOnCollectionChanged was
            // unsubscribed, so a pending id is checked again here.
            lock (selectedPersonIdLock)
            {
                if (selectedPersonId.HasValue)
                {
                    if (ViewModel.Members.Any(viewMemberModel => viewMemberModel.PersonId == selectedPersonId))
                    {
                        ViewModel.SelectedPerson = ViewModel.Members.First(viewMemberModel =>
                            viewMemberModel.PersonId == selectedPersonId);

                        // Clearing the pending id stops later collection changes from overriding
                        // the user's own selection.
                        selectedPersonId = null;
                    }
                }
            }

            if (_toolbar != null)
            {
                _toolbar.NavigationClick += OnToolbarNavigationClick;
            }
        }
        
        /// <summary>
        /// Detaches exactly the handlers OnResume attached, using the same null check on the
        /// toolbar, before the base class pauses.
        /// </summary>
        public override void OnPause()
        {
            _swipeRefreshLayout.Refresh -= OnRefresh;
            if (_toolbar != null)
            {
                _toolbar.NavigationClick -= OnToolbarNavigationClick;
            }

            ViewModel.Members.CollectionChanged -= MembersOnCollectionChanged;
            _nestedScrollView.ScrollChange -= OnScrollChanged;
            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // A key is written only when a person with a PersonId is selected; otherwise the
            // restore path reads the default -1.
            if (ViewModel.SelectedPerson?.PersonId != null)
            {
                outState.PutLong(SelectedPersonIdKey, ViewModel.SelectedPerson.PersonId.Value);
            }
            
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Registers every view binding; the SelectedPerson and spinner bindings together form a
        /// two-way link, and most visibility bindings combine IsBusy, HasClaimsAuthority, Items and
        /// ServiceSelectionMessageType.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Each IsBusy change runs LoadAsync with the new value: true shows the refresh
            // indicator after a short delay, false hides it and decides whether the empty-state
            // text shows.
            RegisterBinding(BindingExtensions.BindProperty<bool>(
                    this,
                    () => ViewModel.IsBusy,
                    ListStyle.First,
                    false,
                    false)
                .WhenSourceChanges(async () => await LoadAsync(ViewModel.IsBusy)));

            // Chooses the empty-state text, for example true gives no_items_hasnt_started and
            // false gives no_items_to_show; LoadAsync decides whether that text is visible.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, string>(
                    this,
                    () => ViewModel.ShowCoverHasNotStartedYet,
                    () => _errorTextView.Text,
                    ListStyle.Third,
                    false,
                    false)
                .ConvertSourceToTarget(showCoverHasNotStartedYet => GetString(showCoverHasNotStartedYet
                    ? Resource.String.no_items_hasnt_started
                    : Resource.String.no_items_to_show)));
            
            // Moves the spinner to the selected person; IndexOf returns -1 when SelectedPerson is
            // null or not in Members, and then the spinner keeps its position.
            RegisterBinding(BindingFactory.SetBinding<PersonDetails>(
                    this,
                    () => ViewModel.SelectedPerson,
                    ListStyle.First,
                    null,
                    null)
                .WhenSourceChanges(() =>
                {
                    var position = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);
                    if (position > -1)
                    {
                        _selectPersonSpinner.SetSelection(position);
                    }
                }));

            // Reverse direction of the binding above: a spinner selection maps its position back
            // into Members, and position -1 clears SelectedPerson. Setting SelectedPerson then
            // makes the binding above call SetSelection with the same index.
            RegisterBinding(BindingFactory.SetBinding<int>(
                    this,
                    () => _selectPersonSpinner.SelectedItemPosition,
                    ListStyle.First,
                    0,
                    0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(15067))
                .WhenSourceChanges(() => ViewModel.SelectedPerson = _selectPersonSpinner.SelectedItemPosition > -1
                    ? ViewModel.Members[_selectPersonSpinner.SelectedItemPosition]
                    : null));

            #region message card component

            // The footer text shows only when IsViewVisible holds; for example IsBusy false,
            // authority true but Items empty gives Gone.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(
                    this,
                    () => ViewModel.IsBusy,
                    () => _messageTextView.Visibility,
                    ListStyle.Third,
                    false,
                    false)
                .ConvertSourceToTarget(isBusy => IsViewVisible(isBusy) ? ViewStates.Visible : ViewStates.Gone));

            // Same rule as the footer text, so the footer image and text always appear and
            // disappear together.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(
                    this,
                    () => ViewModel.IsBusy,
                    () => _messageImage.Visibility,
                    ListStyle.Third,
                    false,
                    false)
                .ConvertSourceToTarget(isBusy => IsViewVisible(isBusy) ? ViewStates.Visible : ViewStates.Gone));

            // The title shows only when HasClaimsAuthority is exactly false; both null and true
            // hide it.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool?, ViewStates>(
                    this,
                    () => ViewModel.HasClaimsAuthority,
                    () => _titleTextView.Visibility,
                    ListStyle.Third,
                    null,
                    null)
                .ConvertSourceToTarget(hasClaimsAuthority => hasClaimsAuthority == false
                    ? ViewStates.Visible
                    : ViewStates.Gone));
            
            // When authority is false or null, the error, footer and permission views are hidden
            // together; true returns early and leaves them to their own bindings.
            RegisterBinding(BindingExtensions.BindProperty<bool?>(
                    this,
                    () => ViewModel.HasClaimsAuthority,
                    ListStyle.First,
                    null,
                    null)
                .WhenSourceChanges(() =>
                {
                    if (ViewModel.HasClaimsAuthority == true)
                    {
                        return;
                    }

                    _errorTextView.Visibility = ViewStates.Gone;
                    _messageTextView.Visibility = ViewStates.Gone;
                    _messageImage.Visibility = ViewStates.Gone;
                    _permissionImage.Visibility = ViewStates.Gone;
                    _permissionTextView.Visibility = ViewStates.Gone;
                }));
            
            // Rebuilds the permission text and its links each time the message kind changes.
            RegisterBinding(BindingExtensions.BindProperty<ReferralKind>(
                    this,
                    () => ViewModel.ServiceSelectionMessageType,
                    ListStyle.First,
                    ReferralKind.First,
                    ReferralKind.First)
                .WhenSourceChanges(SetupPolicyMessages));
            
            // The permission text is hidden for ReferralKind.First and shown for every other kind.
            RegisterBinding(BindingExtensions.BindPropertyPair<ReferralKind, ViewStates>(
                    this,
                    () => ViewModel.ServiceSelectionMessageType,
                    () => _permissionTextView.Visibility,
                    ListStyle.Third,
                    ReferralKind.First,
                    ReferralKind.First)
                .ConvertSourceToTarget(
                    serviceSelectionMessageType =>
                        serviceSelectionMessageType == ReferralKind.First
                            ? ViewStates.Gone
                            : ViewStates.Visible));
            
            // Uses the same rule as the permission text, so the image and text always share
            // visibility.
            RegisterBinding(BindingExtensions.BindPropertyPair<ReferralKind, ViewStates>(
                    this,
                    () => ViewModel.ServiceSelectionMessageType,
                    () => _permissionImage.Visibility,
                    ListStyle.Third,
                    ReferralKind.First,
                    ReferralKind.First)
                .ConvertSourceToTarget(
                    serviceSelectionMessageType =>
                        serviceSelectionMessageType == ReferralKind.First
                            ? ViewStates.Gone
                            : ViewStates.Visible));
            
            #endregion
            
            #region header message component

            RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(
                this,
                () => ViewModel.FooterMessage,
                () => _messageTextView.Text,
                ListStyle.Third,
                null,
                null));

            // Rebuilds the header card whenever HeaderMessage changes.
            RegisterBinding(BindingExtensions.BindProperty<DialogMessage>(
                    this,
                    () => ViewModel.HeaderMessage,
                    ListStyle.First,
                    null,
                    null)
                .WhenSourceChanges(() =>
                {
                    // Old spans go first, so a previous message's click callback does not remain
                    // on the reused TextView.
                    if (_headerMessageText != null)
                    {
                        SpannableTextExtensions.RemoveClickableSpans(_headerMessageText);
                    }

                    if (_headerMessageView is null || _headerMessageTitle is null || _headerMessageText is null)
                    {
                        return;
                    }
                    
                    // A null message hides the card, and its title and body fields are then left
                    // as they were.
                    _headerMessageView.Visibility = ViewModel.HeaderMessage == null ? ViewStates.Gone : ViewStates.Visible;

                    if (ViewModel.HeaderMessage != null)
                    {
                        _headerMessageTitle.Text = ViewModel.HeaderMessage.Title;
                        _headerMessageText.Text = ViewModel.HeaderMessage.Body;
                        // The link is styled only when it is non-empty, has an action and actually
                        // appears in the body; otherwise the body stays plain text.
                        if (!string.IsNullOrEmpty(ViewModel.HeaderMessage.ClickableLink))
                        {
                            if (ViewModel.HeaderMessage.ClickWeakAction != null
                                && ViewModel.HeaderMessage.Body.Contains(ViewModel.HeaderMessage.ClickableLink))
                            {
                                SpannableTextExtensions.ApplyColorResourceToText(
                                    _headerMessageText,
                                    ViewModel.HeaderMessage.ClickableLink,
                                    Resource.Color.primary,
                                    () =>
                                    {
                                        // The callback reads HeaderMessage when clicked rather
                                        // than when built, so if the message was cleared after the
                                        // span was applied the click does nothing.
                                        if (ViewModel.HeaderMessage == null)
                                        {
                                            return;
                                        }

                                        var clickAction = ViewModel.HeaderMessage.ClickWeakAction;
                                        clickAction?.InvokeTarget();
                                    },
                                    "");
                            }
                        }
                    }
                }));
            
            #endregion
        }

        /// <summary>
        /// Sets the data for the policy messages that are received. 
        /// </summary>
        private void SetupPolicyMessages()
        {
            // Spans from the previous message kind are removed first, because every case below
            // replaces the text and adds its own links.
            SpannableTextExtensions.RemoveClickableSpans(_permissionTextView);

            var productSheetLinkText = GetString(Resource.String.product_sheet);
            var contactUsLinkText = GetString(Resource.String.contact_us);

            switch (ViewModel.ServiceSelectionMessageType)
            {
                // This case assumes ServiceSelectionFeature is set; when NextSelectionDate has no
                // value, the template's placeholder is filled with an empty string.
                case ReferralKind.Second:
                    var selectionFinishedTextTemplate = GetString(Resource.String.policy_service_user_options);
                    var nextSelectionDate = ViewModel.ServiceSelectionFeature!.NextSelectionDate;
                    var nextSelectionDateText = nextSelectionDate.HasValue
                        ? dateFormatter.Value.FormatDate(nextSelectionDate.Value, DateFormat2.Short)
                        : string.Empty;
                    _permissionTextView.Text = string.Format(selectionFinishedTextTemplate, nextSelectionDateText);

                    // The span is applied after Text is assigned, because assigning Text again
                    // would replace the styled text.
                    SpannableTextExtensions.ApplyColorResourceToText(
                        _permissionTextView,
                        productSheetLinkText,
                        Resource.Color.primary,
                        OnHeaderBarMessageClick,
                        "");
                    break;
                case ReferralKind.Third:
                    _permissionTextView.Text = GetString(Resource.String.policy_service_maintanence);
                    SpannableTextExtensions.ApplyColorResourceToText(
                        _permissionTextView,
                        productSheetLinkText,
                        Resource.Color.primary,
                        OnHeaderBarMessageClick,
                        "");
                    break;
                // Fourth and Fifth differ only in their message text; both add a contact-us link
                // after the product sheet link.
                case ReferralKind.Fourth:
                    _permissionTextView.Text = GetString(Resource.String.policy_service_no_actions);
                    SpannableTextExtensions.ApplyColorResourceToText(
                        _permissionTextView,
                        productSheetLinkText,
                        Resource.Color.primary,
                        OnHeaderBarMessageClick,
                        "");
                    SpannableTextExtensions.ApplyColorResourceToText(
                        _permissionTextView,
                        contactUsLinkText,
                        Resource.Color.primary,
                        OnContactUsClick,
                        "");
                    break;
                case ReferralKind.Fifth:
                    _permissionTextView.Text = GetString(Resource.String.policy_service_no_actions_year);
                    SpannableTextExtensions.ApplyColorResourceToText(
                        _permissionTextView,
                        productSheetLinkText,
                        Resource.Color.primary,
                        OnHeaderBarMessageClick,
                        "");
                    SpannableTextExtensions.ApplyColorResourceToText(
                        _permissionTextView,
                        contactUsLinkText,
                        Resource.Color.primary,
                        OnContactUsClick,
                        "");
                    break;
                // First and any other kind clear the text; the visibility bindings already hide
                // the view for First.
                default:
                    _permissionTextView.Text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Disposes each cached view wrapper and nulls its field so later code sees null rather
        /// than a disposed object; the recycler's layout manager and adapter are detached before
        /// the recycler itself is disposed.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (_nestedScrollView != null)
            {
                _nestedScrollView.Dispose();
                _nestedScrollView = null;
            }
            if (_recyclerView != null)
            {
                var layoutManager = _recyclerView.GetLayoutManager();
                layoutManager?.Dispose();
                
                _recyclerView.SetAdapter(null);
                _recyclerView.Dispose();
                _recyclerView = null;
            }

            if (_policyAdapter != null)
            {
                // The adapter's data source is cleared before it is disposed.
                _policyAdapter.DataSource = null;
                _policyAdapter.Dispose();
                _policyAdapter = null;
            }
            
            if (_swipeRefreshLayout != null)
            {
                _swipeRefreshLayout.Dispose();
                _swipeRefreshLayout = null;
            }
            
            if (_toolbar != null)
            {
                _toolbar.Dispose();
                _toolbar = null;
            }
            
            if (_collapsingToolbarLayout != null)
            {
                _collapsingToolbarLayout.Dispose();
                _collapsingToolbarLayout = null;
            }

            if (_selectPersonSpinner != null)
            {
                _selectPersonSpinner.Dispose();
                _selectPersonSpinner = null;
            }
            if (_errorTextView != null)
            {
                _errorTextView.Dispose();
                _errorTextView = null;
            }
            if (_titleTextView != null)
            {
                _titleTextView.Dispose();
                _titleTextView = null;
            }

            if (_permissionTextView != null)
            {
                // Spans are removed before disposal because their click callbacks are instance
                // methods that hold this fragment.
                SpannableTextExtensions.RemoveClickableSpans(_permissionTextView);
                _permissionTextView.Dispose();
                _permissionTextView = null;
            }
            
            if (_permissionImage != null)
            {
                _permissionImage.Dispose();
                _permissionImage = null;
            }
            
            if (_messageTextView != null)
            {
                _messageTextView.Dispose();
                _messageTextView = null;
            }
            
            if (_messageImage != null)
            {
                _messageImage.Dispose();
                _messageImage = null;
            }
            
            if (_headerMessageView != null)
            {
                _headerMessageView.Dispose();
                _headerMessageView = null;
            }
            
            if (_headerMessageText != null)
            {
                SpannableTextExtensions.RemoveClickableSpans(_headerMessageText);
                _headerMessageText.Dispose();
                _headerMessageText = null;
            }
            
            if (_headerMessageTitle != null)
            {
                _headerMessageTitle.Dispose();
                _headerMessageTitle = null;
            }

            base.ReleaseAndroidReferences();
        }
        
        /// <summary>
        /// The toolbar's back arrow behaves like the system back button; Activity is null-checked
        /// because the fragment can be detached.
        /// </summary>
        private void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            Activity?.OnBackPressed();
        }

        private void OnHeaderBarMessageClick()
        {
            ViewModel.ShowProductSheetCommand.Execute(null);
        }

        private void OnContactUsClick()
        {
            ViewModel.ShowContactUsCommand.Execute(null);
        }

        /// <summary>
        /// Shared rule for the footer card: for example, not busy, authority true and one item
        /// gives true; a null authority counts as false.
        /// </summary>
        private bool IsViewVisible(bool isBusy)
        {
            return isBusy == false && ViewModel.HasClaimsAuthority == true && ViewModel.Items.Any();
        }

        /// <summary>
        /// Sets the toolbar title and adapters, then restores a saved person if the bundle has one.
        /// </summary>
        private void SetupMembersSelector(Bundle savedInstanceState)
        {
            _collapsingToolbarLayout.Title = GetString(Resource.String.policies);

            // Both callbacks reuse a supplied view or inflate a new one, then set the member's
            // full name only when the view is a TextView; the first uses the large title layout,
            // the second the regular one.
            var adapter = BindingExtensions.BindItemsObservable(
                ViewModel.Members,
                (position, viewMemberModel, itemView) =>
                {
                    if (itemView == null)
                    {
                        itemView = LayoutInflater.Inflate(
                            Resource.Layout.toolbar_item_title_large,
                            null);
                    }

                    if (itemView is TextView textItemView)
                    {
                        textItemView.Text = viewMemberModel.FullName;
                    }

                    return itemView;
                }, (position, viewMemberModel, itemView) =>
                {
                    if (itemView == null)
                    {
                        itemView = LayoutInflater.Inflate(
                            Resource.Layout.toolbar_item_title,
                            null);
                    }

                    if (itemView is TextView textItemView)
                    {
                        textItemView.Text = viewMemberModel.FullName;
                    }

                    return itemView;
                });

            // The indicator travels from offset 0 to 100 without scaling; size 0 is
            // SwipeRefreshLayout's large indicator constant.
            _swipeRefreshLayout.SetProgressViewOffset(false, 0, 100);
            _swipeRefreshLayout.SetColorSchemeResources(Resource.Color.primary);
            _swipeRefreshLayout.SetSize(0);

            // The item adapter is given the whole view model rather than a single list.
            _policyAdapter = new ItemAdapter(ViewModel);

            _selectPersonSpinner.Adapter = adapter;

            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            _toolbar.SetNavigationIcon(Resource.Drawable.icon_left_chevron);
            _recyclerView.SetAdapter(_policyAdapter);
            _toolbar.SetNavigationContentDescription(Resource.String.button_back);

            if (savedInstanceState != null)
            {
                // This local shadows the field, so the field is written through this below; a
                // bundle without the key yields -1.
                var selectedPersonId = savedInstanceState.GetLong(SelectedPersonIdKey, -1);

                PersonDetails selectedPerson = null;
                // If Members is still empty, the id is stored as pending for OnResume or
                // MembersOnCollectionChanged to resolve; if Members has items but none matches,
                // the current selection is left unchanged.
                if (ViewModel.Members.Count > 0)
                {
                    selectedPerson = ViewModel.Members.FirstOrDefault(
                        viewMemberModel => viewMemberModel.PersonId == selectedPersonId);
                }
                else
                {
                    lock (selectedPersonIdLock)
                    {
                        this.selectedPersonId = selectedPersonId;
                    }

                    return;
                }

                if (selectedPerson != null)
                {
                    ViewModel.SelectedPerson = selectedPerson;
                }
            }
        }

        /// <summary>
        /// Called with each new IsBusy value and serialised by refreshLock. Trace: IsBusy goes true
        /// then false 100 ms later; the first call hides the error, waits 300 ms and shows the
        /// indicator, and only then does the second call get the lock, hide the indicator and set
        /// the error text, so the indicator never remains on.
        /// </summary>
        private async Task LoadAsync(bool isRefreshing)
        {
            await refreshLock.WaitAsync();

            try
            {
                if (isRefreshing)
                {
                    _errorTextView.Visibility = ViewStates.Gone;
                    await Task.Delay(300);
                    _swipeRefreshLayout.Refreshing = true;
                    return;
                }

                _swipeRefreshLayout.Refreshing = false;
                // The empty-state text shows only when there is nothing to list and authority is
                // true; null authority counts as false.
                _errorTextView.Visibility = ViewModel.IsEmpty &&
                                            ViewModel.HasClaimsAuthority.GetValueOrDefault(false)
                    ? ViewStates.Visible
                    : ViewStates.Gone;
            }
            finally
            {
                // Released in finally so an exception cannot leave later calls waiting forever.
                refreshLock.Release();
            }
        }

        /// <summary>
        /// A pull refreshes data only with claims authority; otherwise the indicator is stopped at
        /// once, because no refresh command is started here.
        /// </summary>
        private void OnRefresh(object sender, EventArgs e)
        {
            if (ViewModel.HasClaimsAuthority == true)
            {
                ViewModel.RefreshDataCommand.Execute(true);
            }
            else
            {
                _swipeRefreshLayout.Refreshing = false;
            }
        }

        private void OnScrollChanged(object sender, NestedScrollView.ScrollChangeEventArgs e)
        {
            // Nothing to report while the permission message is hidden.
            if (_permissionTextView.Visibility == ViewStates.Gone)
            {
                return;
            }

            var hitRect = new Rect();

            try
            {
                // The Rect first receives the scroll view's bounds, then GetLocalVisibleRect
                // overwrites it and returns true when any part of the permission text is on
                // screen, which runs the seen command on every such scroll event.
                _nestedScrollView.GetHitRect(hitRect);
                if (_permissionTextView.GetLocalVisibleRect(hitRect))
                {
                    ViewModel.ServiceSelectionMessageSeenCommand.Execute(null);
                }
            }
            finally
            {
                // Rect wraps a Java object, so it is disposed in finally to release that reference
                // even if a call throws.
                hitRect?.Dispose();
            }
        }

        /// <summary>
        /// Resolves a pending person id when Members changes; with nothing pending or no match yet
        /// it returns and keeps the id, so a later change can still select that person.
        /// </summary>
        private void MembersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (selectedPersonIdLock)
            {
                if (!selectedPersonId.HasValue)
                {
                    return;
                }

                var policyMemberViewModel = ViewModel.Members.FirstOrDefault(
                    viewMemberModel => viewMemberModel.PersonId == selectedPersonId);

                if (policyMemberViewModel is null)
                {
                    return;
                }

                ViewModel.SelectedPerson = policyMemberViewModel;
                selectedPersonId = null;
            }
        }
    }
}
