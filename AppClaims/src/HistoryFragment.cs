/*
 * Shows the claims history screen: a claims list with member, status and year spinners, a sort
 * button, pull-to-refresh and a collapsing app bar. OnCreateView finds the views, and
 * HandleOnCreateViewInstanceState sets up adapters and then restores saved filters and scroll
 * state. AttachBindings links each spinner position and its view-model property both ways through
 * paired handlers that translate positions through ViewModel.Members, ViewModel.Years or
 * SelectableClaimTypes. OnResume and OnPause add and remove the event handlers and manage the
 * cancellation source used by HandleIsBusyChanged. A member id restored before the members list
 * has loaded is kept in selectedPersonId under a lock until a matching member appears.
 */
#nullable enable annotations
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Bravavel.Mobile.GarvaRel.Droid;
using Google.Android.Material.AppBar;
using static Android.Views.View;
using static Google.Android.Material.AppBar.AppBarLayout;
using color = Android.Graphics.Color;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

public class HistoryFragment : BaseFragment<ClaimsHistoryViewModel>, IOnClickListener, IOnOffsetChangedListener
{
    /// <summary>
    /// Bundle keys written by OnSaveInstanceState and read back by RestoreInstanceState; each value
    /// must use the same key in both.
    /// </summary>
    private const string SavedInstanceStateScrollPosition = "history.scrollPos";
    private const string SavedInstanceStateSelectedMember = "history.selectedMember";
    private const string SavedInstanceStateSelectedStatus = "history.selectedStatus";
    private const string SavedInstanceStateSelectedYear = "history.selectedYear";
    private const string SavedInstanceStateSortOrder = "history.sortOrder";
    /// <summary>
    /// Flags offered by the status spinner, in spinner order: a spinner position indexes this list
    /// and IndexOf maps a flag back, e.g. Paid is position 3.
    /// </summary>
    private static readonly System.Collections.Generic.List<ClaimStatusFlags> SelectableClaimTypes =
        new System.Collections.Generic.List<ClaimStatusFlags>
            {
                ClaimStatusFlags.All,
                ClaimStatusFlags.Combined,
                ClaimStatusFlags.Submitted,
                ClaimStatusFlags.Paid,
                ClaimStatusFlags.Rejected,
                ClaimStatusFlags.Approved,
                ClaimStatusFlags.Pending
            };
    /// <summary>
    /// Spinner labels, paired with SelectableClaimTypes by position; both hold seven entries, so an
    /// entry added to one needs a matching entry at the same index in the other.
    /// </summary>
    private static readonly int[] ClaimTypeStrings = new[]
        {
            Resource.String.claims_latest_filter_claims_all,
            Resource.String.claims_latest_filter_claims_hospital,
            Resource.String.claims_latest_filter_claims_extras,
            Resource.String.claims_latest_filter_dental,
            Resource.String.claims_latest_filter_optical,
            Resource.String.claims_latest_filter_indigenous,
            Resource.String.claims_latest_filter_restorative
        };
    /// <summary>
    /// Guards selectedPersonId, which RestoreInstanceState, OnResume and
    /// HandleMembersCollectionChanged all read or write.
    /// </summary>
    private readonly object isUpdatingAppBarLayoutStateLock = new object();
    private CollapsingToolbarLayout? collapsingToolbarLayout;
    private AppBarLayout? appBarLayout;
    private ClaimAdapter? claimsListAdapter;
    private Toolbar? toolbar;
    private RecyclerView? claimsListView;
    private LinearLayoutManager? linearLayoutManager;
    private AppCompatSpinner? membersSpinner;
    private AppCompatSpinner? periodsSpinner;
    private AppCompatSpinner? statusTypeSpinner;
    private AppCompatImageButton? sortButton;
    private LinearLayout? preStartLayout;
    private SwipeRefreshLayout? swipeToRefresh;
    private TextView? emptyListMessageLabel;
    private TextView? authorisedLabel;
    private View? contentView;
    private ManagedList<PersonDetails>? membersAdapter;
    private ArrayAdapter? statusTypeSpinnerAdapter;
    private ArrayAdapter? periodsSpinnerAdapter;
    /// <summary>
    /// Cancels the delayed busy-indicator update in HandleIsBusyChanged; OnPause cancels it and
    /// OnResume replaces it once cancelled.
    /// </summary>
    private CancellationTokenSource? refreshCancellationToken;
    /// <summary>
    /// Member id from saved state that had no loaded member to match yet; cleared as soon as that
    /// member is found and selected.
    /// </summary>
    private long? selectedPersonId;
    /// <summary>
    /// Backing field of CurrentAppBarState; starts as Collapsed, the zero value.
    /// </summary>
    private AppBarState appBarState;
    /// <summary>
    /// Member last picked through the members spinner.
    /// </summary>
    private PersonDetails? prevSelectedPerson;

    /// <summary>
    /// Initializes a new instance of the <see cref="HistoryFragment"/> class.
    /// </summary>
    public HistoryFragment()
    {
    }

    /// <summary>
    /// Constructor used when a managed wrapper is created for an existing Java object.
    /// </summary>
    public HistoryFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    private enum AppBarState
    {
        Collapsed = 0,
        Expanded = 1,
    }

    /// <summary>
    /// Setting a different value refreshes the pre-start message; setting the current value does
    /// nothing.
    /// </summary>
    private AppBarState CurrentAppBarState
    {
        get
        {
            return appBarState;
        }

        set
        {
            if (appBarState == value)
            {
                return;
            }

            appBarState = value;
            UpdatePreStartMessageVisibility();
        }
    }

    /// <inheritdoc />
    public override View OnCreateView(LayoutInflater layoutInflater, ViewGroup? viewGroup, Bundle? savedInstanceState)
    {
        ScreenName = StringTable2.Text028;
        // Inflated without attaching to the parent; the returned view is handed back to the host.
        View view = layoutInflater.Inflate(
            Resource.Layout.claims_layout,
            viewGroup,
            /* attachToRoot: */ false)!;

        collapsingToolbarLayout = view.FindViewById<CollapsingToolbarLayout>(Resource.Id.CollapsingToolBar);
        appBarLayout = view.FindViewById<AppBarLayout>(Resource.Id.ClaimsAppBar);
        toolbar = view.FindViewById<Toolbar>(Resource.Id.MyClaimsDetailToolbar);
        claimsListView = view.FindViewById<RecyclerView>(Resource.Id.myClaimsList);
        membersSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.MembersSpinner);
        statusTypeSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.ClaimTypeSpinner);
        periodsSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.PeriodsSpinner);
        sortButton = view.FindViewById<AppCompatImageButton>(Resource.Id.SortButton);
        preStartLayout = view.FindViewById<LinearLayout>(Resource.Id.pre_start_layout);
        swipeToRefresh = view.FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeRefreshLayout);
        emptyListMessageLabel = view.FindViewById<TextView>(Resource.Id.EmptyListMessage);
        authorisedLabel = view.FindViewById<TextView>(Resource.Id.AuthorisedMenu);
        contentView = view.FindViewById<View>(Android.Resource.Id.Content);
        view.FindViewById<AndroidX.CoordinatorLayout.Widget.CoordinatorLayout>(Resource.Id.CoordinatorContainer)!.SetFitsSystemWindows(true);
        // Must run after the FindViewById calls above, because it dereferences those fields with
        // the null-forgiving operator.
        HandleOnCreateViewInstanceState(savedInstanceState);

        return view;
    }

    /// <inheritdoc />
    public override void OnActivityCreated(Bundle? savedInstanceState)
    {
        // Makes the host window fill the screen before the base handling runs.
        Activity!.Window!.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        base.OnActivityCreated(savedInstanceState);
    }

    /// <inheritdoc />
    public override void OnResume()
    {
        base.OnResume();
        // Subscribed here and removed in OnPause, so the handler only runs while the fragment is
        // resumed.
        ViewModel.Members.CollectionChanged += HandleMembersCollectionChanged;
        lock (isUpdatingAppBarLayoutStateLock)
        {
            // Force a reselection of the member that was restored before the members were loaded.
            if (selectedPersonId.HasValue)
            {
                // If no member matches yet, the id stays pending and
                // HandleMembersCollectionChanged selects it when the list changes.
                if (ViewModel.Members.Any(m => m.PersonId == selectedPersonId.Value))
                {
                    ViewModel.SelectedPerson = ViewModel.Members.First(m => m.PersonId == selectedPersonId.Value);
                    selectedPersonId = null;
                }
            }
        }

        swipeToRefresh!.Refresh += OnRefresh;

        // A source cancelled by OnPause can't be reused, so each resume after a pause gets a fresh
        // one.
        if (refreshCancellationToken is null || refreshCancellationToken.IsCancellationRequested)
        {
            refreshCancellationToken = new CancellationTokenSource();
        }

        // Removed again in OnPause and in ReleaseAndroidReferences.
        appBarLayout!.AddOnOffsetChangedListener(/* listener: */ this);
    }

    /// <inheritdoc />
    public override void OnPause()
    {
        ViewModel.Members.CollectionChanged -= HandleMembersCollectionChanged;
        swipeToRefresh!.Refresh -= OnRefresh;
        appBarLayout!.RemoveOnOffsetChangedListener(/* listener: */ this);
        // Cancels a pending HandleIsBusyChanged delay so it ends before touching the refresh
        // indicator.
        refreshCancellationToken?.Cancel();
        base.OnPause();
    }

    /// <inheritdoc />
    public void OnClick(View v)
    {
        // The toolbar's navigation button is the only view that registers this listener, so any
        // click here means back.
        ViewModel.BackCommand.Execute(null);
    }

    /// <inheritdoc />
    public void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset)
    {
        // Offset 0 means fully expanded; an absolute offset of at least TotalScrollRange means
        // fully collapsed, e.g. -300 with a range of 300. Offsets in between keep the previous
        // state.
        if (verticalOffset == 0)
        {
            CurrentAppBarState = AppBarState.Expanded;
        }
        else if (Math.Abs(verticalOffset) >= appBarLayout.TotalScrollRange)
        {
            CurrentAppBarState = AppBarState.Collapsed;
        }

        // Runs on every offset change, even though the setter already refreshes the message when
        // the state changes.
        UpdatePreStartMessageVisibility();
    }

    /// <inheritdoc />
    protected override void AttachBindings()
    {
        base.AttachBindings();

        // Each binding runs its handler when the watched value changes; the three spinner bindings
        // re-read SelectedItemPosition on the item-selected event named through StringTable3, so
        // spinner and view model update each other.
        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.Order, ListStyle.First, PaymentChoice.First, PaymentChoice.First)
                .WhenChanged(HandleSortOrderChanged));

        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.YearFilter, ListStyle.First, 0, 0)
                .WhenChanged(HandleViewModelYearFilterChanged));

        this.RegisterBinding(
            BindingFactory.Create(this, () => periodsSpinner!.SelectedItemPosition, ListStyle.First, 0, 0)
                .UpdateOn<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(3594))
                .WhenChanged(HandlePeriodsSelectionChanged));

        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.SelectedPerson, ListStyle.First, null, null)
                .WhenChanged(HandleViewModelSelectedPersonChanged));

        this.RegisterBinding(
            BindingFactory.Create(this, () => membersSpinner!.SelectedItemPosition, ListStyle.First, 0, 0)
                .UpdateOn<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(3594))
                .WhenChanged(HandlePersonSelectionChanged));

        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.StatusFilter, ListStyle.First, default(ClaimStatusFlags), default(ClaimStatusFlags))
                .WhenChanged(HandleStatusFilterChanged));

        this.RegisterBinding(
            BindingFactory.Create(this, () => statusTypeSpinner!.SelectedItemPosition, ListStyle.First, 0, 0)
                .UpdateOn<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(3594))
                .WhenChanged(HandleStatusFilterSelectionChanged));

        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.IsBusy, ListStyle.First, false, false)
                .WhenChanged(HandleIsBusyChanged));

        // These three bindings share one handler, so the empty and authorised labels and the list
        // footer are recomputed when ShowEmptyMessage, HasClaimsAuthority or YearFilter changes.
        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.ShowEmptyMessage, ListStyle.First, false, false)
                .WhenChanged(() => HandleListEmptyFlagChanged(ViewModel.ShowEmptyMessage, ViewModel.HasClaimsAuthority, ViewModel.YearFilter)));

        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.HasClaimsAuthority, ListStyle.First, false, false)
                .WhenChanged(() => HandleListEmptyFlagChanged(ViewModel.ShowEmptyMessage, ViewModel.HasClaimsAuthority, ViewModel.YearFilter)));

        this.RegisterBinding(
            BindingFactory.Create(this, () => ViewModel.YearFilter, ListStyle.First, 0, 0)
                .WhenChanged(() => HandleListEmptyFlagChanged(ViewModel.ShowEmptyMessage, ViewModel.HasClaimsAuthority, ViewModel.YearFilter)));

        // The pre-start layout follows IsPreStartMember; Invisible keeps its space in the layout,
        // unlike Gone.
        this.RegisterBinding(
            BindingFactory.CreateWithTarget(
                    this,
                    () => ViewModel.IsPreStartMember,
                    () => preStartLayout!.Visibility,
                    ListStyle.Third,
                    false,
                    false)
                .WithConverter(v => v ? ViewStates.Visible : ViewStates.Invisible));
    }

    /// <inheritdoc />
    public override void OnSaveInstanceState(Bundle outState)
    {
        // Scroll state is saved only once the layout manager has been created.
        if (linearLayoutManager != null)
        {
            IParcelable? parcelable = linearLayoutManager.OnSaveInstanceState();
            outState.PutParcelable(SavedInstanceStateScrollPosition, parcelable);
        }

        // No member key is written without a selected person id; RestoreInstanceState then reads
        // the default -1 and skips the member.
        if (ViewModel.SelectedPerson is { PersonId: not null })
        {
            outState.PutLong(SavedInstanceStateSelectedMember, ViewModel.SelectedPerson.PersonId.Value);
        }

        // Enums are stored as ints and cast back to the same types in RestoreInstanceState.
        outState.PutInt(SavedInstanceStateSelectedStatus, (int)ViewModel.StatusFilter);
        outState.PutInt(SavedInstanceStateSelectedYear, ViewModel.YearFilter);
        outState.PutInt(SavedInstanceStateSortOrder, (int)ViewModel.Order);
        base.OnSaveInstanceState(outState);
    }

    /// <inheritdoc />
    protected override void ReleaseAndroidReferences()
    {
        // The adapter and layout manager are detached before the list is disposed; each field is
        // nulled after Dispose so a repeated call skips it.
        if (claimsListView is not null)
        {
            claimsListView.SetAdapter(null);
            claimsListView.SetLayoutManager(null);
            claimsListView.Dispose();
            claimsListView = null;
        }

        if (claimsListAdapter is not null)
        {
            claimsListAdapter.DataSource = null;
            claimsListAdapter.Dispose();
            claimsListAdapter = null;
        }

        if (linearLayoutManager is not null)
        {
            linearLayoutManager.Dispose();
            linearLayoutManager = null;
        }

        if (toolbar is not null)
        {
            toolbar.Dispose();
            toolbar = null;
        }

        // Each spinner's adapter is cleared before the spinner is disposed, and the adapter is
        // disposed after it.
        if (membersSpinner is not null)
        {
            membersSpinner.Adapter = null;
            membersSpinner.Dispose();
            membersSpinner = null;
        }

        if (membersAdapter is not null)
        {
            // Clears the callback before disposal so the adapter holds no delegate into this
            // fragment.
            membersAdapter.ItemSelected = null;
            membersAdapter.Dispose();
            membersAdapter = null;
        }

        if (statusTypeSpinner is not null)
        {
            statusTypeSpinner.Adapter = null;
            statusTypeSpinner.Dispose();
            statusTypeSpinner = null;
        }

        if (statusTypeSpinnerAdapter is not null)
        {
            statusTypeSpinnerAdapter.Dispose();
            statusTypeSpinnerAdapter = null;
        }

        if (periodsSpinner is not null)
        {
            periodsSpinner.Adapter = null;
            periodsSpinner.Dispose();
            periodsSpinner = null;
        }

        if (periodsSpinnerAdapter is not null)
        {
            periodsSpinnerAdapter.Dispose();
            periodsSpinnerAdapter = null;
        }

        if (sortButton is not null)
        {
            sortButton.Dispose();
            sortButton = null;
        }

        if (preStartLayout is not null)
        {
            preStartLayout.Dispose();
            preStartLayout = null;
        }

        if (swipeToRefresh is not null)
        {
            swipeToRefresh.Dispose();
            swipeToRefresh = null;
        }

        if (emptyListMessageLabel is not null)
        {
            emptyListMessageLabel.Dispose();
            emptyListMessageLabel = null;
        }

        if (authorisedLabel is not null)
        {
            authorisedLabel.Dispose();
            authorisedLabel = null;
        }

        if (contentView is not null)
        {
            contentView.Dispose();
            contentView = null;
        }

        if (appBarLayout is not null)
        {
            // The offset listener is removed before the app bar is disposed.
            appBarLayout.RemoveOnOffsetChangedListener(/* listener: */ this);
            appBarLayout.Dispose();
            appBarLayout = null;
        }

        base.ReleaseAndroidReferences();
    }

    private void HandleOnCreateViewInstanceState(Bundle? savedInstanceState)
    {
        // This fragment is the navigation click listener, so the back icon runs OnClick.
        collapsingToolbarLayout!.Title = GetString(Resource.String.claims_title);
        toolbar!.SetNavigationIcon(Resource.Drawable.back_white_big);
        toolbar.SetNavigationOnClickListener(/* listener: */ this);
        toolbar.SetNavigationContentDescription(Resource.String.accessibility_back_button);
        // Colour passed to the item decoration that draws the spacing between claim rows.
        color backgroundColor = new color(ContextCompat.GetColor(Activity, Resource.Color.bravavel_top_navigation_background));

        // Inflate RecyclerView
        linearLayoutManager = new LinearLayoutManager(Activity);
        // The adapter shows ViewModel.Claims; HandleClaimsAdapterItemClick maps a clicked position
        // back into that same collection.
        claimsListAdapter = new ClaimAdapter(ViewModel.Claims, ViewModel.DateFormatter)
        {
            ItemClick = this.HandleClaimsAdapterItemClick,
        };

        claimsListView!.SetLayoutManager(linearLayoutManager);
        claimsListView.AddItemDecoration(
           new ItemSpacingDecoration(
                backgroundColor,
                1f.ToPixels(),
                75f.ToPixels(),
                0f,
                AnimationTarget.Enter));

        claimsListView.SetAdapter(claimsListAdapter);
        // Indicator appears between 0 and 100 pixels from the top, at large size.
        swipeToRefresh!.SetProgressViewOffset(false, 0, 100);
        swipeToRefresh.SetSize(SwipeRefreshLayout.Large);
        swipeToRefresh.SetColorSchemeResources(Resource.Color.bravavel_action_orange);

        // Setup MembersSpinner
        membersAdapter = ViewModel.Members.BindItemsObservable(FetchGroupView, FetchChildView);
        membersSpinner!.Adapter = membersAdapter;

        // Setup ClaimType Spinner
        statusTypeSpinnerAdapter = new ArrayAdapter(Activity!, Resource.Layout.spinner_named_item, GetSpinnerItemsForClaimTypes());
        statusTypeSpinnerAdapter.SetDropDownViewResource(Resource.Layout.simple_layout_dropdown);
        statusTypeSpinner!.Adapter = statusTypeSpinnerAdapter;

        // Setup Periods Spinner
        periodsSpinnerAdapter = new ArrayAdapter(Activity!, Resource.Layout.spinner_named_item, ViewModel.Years);
        periodsSpinnerAdapter.SetDropDownViewResource(Resource.Layout.simple_layout_dropdown);
        periodsSpinner!.Adapter = periodsSpinnerAdapter;

        // Spoken description joins the two message texts with ". ".
        preStartLayout!.ContentDescription = $"{GetString(Resource.String.home_view_pre_start_message)}. {GetString(Resource.String.home_view_start_my_enrolment)}";
        BindingFactory.BindCommand(preStartLayout, ViewModel.NewClaimCommand);
        BindingFactory.BindCommand(sortButton!, ViewModel.ToggleOrderCommand);

        // Runs last, after the layout manager and adapters exist, so the saved scroll state has a
        // layout manager to restore into.
        RestoreInstanceState(savedInstanceState);
    }

    private void RestoreInstanceState(Bundle? savedInstanceState)
    {
        if (savedInstanceState is null)
        {
            return;
        }

        // A missing key yields -1; only positive ids are used.
        long selectedMemberId = savedInstanceState.GetLong(SavedInstanceStateSelectedMember, -1);

        if (selectedMemberId > 0)
        {
            // With members loaded but none matching, nothing is selected; with none loaded, the id
            // is parked for OnResume or HandleMembersCollectionChanged.
            if (ViewModel.Members.Count > 0)
            {
                PersonDetails? currentMember = ViewModel.Members.FirstOrDefault(m => m.PersonId == selectedMemberId);
                if (currentMember is not null)
                {
                    ViewModel.SelectedPerson = currentMember;
                }
            }
            else
            {
                // Save this value to select it once the collection is updated with the list of family
                // members.
                lock (isUpdatingAppBarLayoutStateLock)
                {
                    selectedPersonId = selectedMemberId;
                }
            }
        }

        int selectedStatus = savedInstanceState.GetInt(SavedInstanceStateSelectedStatus, -1);
        // Status 0 is accepted, while the year below must be positive; the missing-key default -1
        // is skipped in both.
        if (selectedStatus >= 0)
        {
            ViewModel.StatusFilter = (ClaimStatusFlags)selectedStatus;
        }

        int selectedYear = savedInstanceState.GetInt(SavedInstanceStateSelectedYear, -1);
        if (selectedYear > 0)
        {
            ViewModel.YearFilter = selectedYear;
        }

        int selectedOrder = savedInstanceState.GetInt(SavedInstanceStateSortOrder, -1);
        if (selectedOrder >= 0)
        {
            ViewModel.Order = (PaymentChoice)selectedOrder;
        }

        // Applied only when a saved scroll state exists and the layout manager has been created.
        if (savedInstanceState.GetParcelable(SavedInstanceStateScrollPosition) is IParcelable parcelableRestore
            && linearLayoutManager is not null)
        {
            linearLayoutManager.OnRestoreInstanceState(parcelableRestore);
        }
    }

    private void HandleListEmptyFlagChanged(bool showEmptyMessage, bool hasClaimsAuthority, int yearFilter)
    {
        // The three values are captured when the handler is called, then applied on the UI thread.
        Activity!.RunOnUiThread(() =>
        {
            // Without claims authority the authorised label replaces the empty message and no
            // footer is shown, whatever showEmptyMessage says.
            if (!hasClaimsAuthority)
            {
                authorisedLabel!.Visibility = ViewStates.Visible;
                emptyListMessageLabel!.Visibility = ViewStates.Gone;
                claimsListAdapter!.HasFooter = false;
                return;
            }

            emptyListMessageLabel!.Visibility = showEmptyMessage ? ViewStates.Visible : ViewStates.Gone;
            authorisedLabel!.Visibility = ViewStates.Gone;
            // The footer appears only for the earliest year, e.g. Years {2024, 2023, 2022} with
            // filter 2022.
            claimsListAdapter!.HasFooter = ViewModel.Years.Min() == yearFilter;
        });
    }

    private void UpdatePreStartMessageVisibility()
    {
        // Takes the message as the layout's second child; it shows unless the app bar is
        // collapsed.
        TextView message = (TextView)preStartLayout!.GetChildAt(1)!;
        message.Visibility = CurrentAppBarState != AppBarState.Collapsed ? ViewStates.Visible : ViewStates.Gone;
    }

    private View FetchGroupView(int groupPosition, PersonDetails member, View? convertView)
    {
        // A recycled view is reused; a new one is inflated with contentView as parent for layout
        // parameters but not attached.
        if (convertView is null)
        {
            convertView = LayoutInflater.Inflate(
                Resource.Layout.dropdown_listitem_firstlevel,
                (ViewGroup)contentView!,
                /* attachToRoot: */ false);
        }

        // The name is set only when the row view is a TextView.
        if (convertView is TextView header)
        {
            header.Text = member.FullName;
        }

        return convertView!;
    }

    private View FetchChildView(int groupPosition, PersonDetails member, View? convertView)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.Inflate(
                Resource.Layout.simple_layout_dropdown,
                (ViewGroup)contentView!,
                /* attachToRoot: */ false);
        }

        if (convertView is TextView header)
        {
            header.Text = member.FullName;
        }

        return convertView!;
    }

    /// <summary>
    /// Runs on any change to the members list; once a member with the parked id appears it is
    /// selected and the id cleared, so later changes return early.
    /// </summary>
    private void HandleMembersCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        lock (isUpdatingAppBarLayoutStateLock)
        {
            if (!selectedPersonId.HasValue)
            {
                return;
            }

            PersonDetails? member = ViewModel.Members.FirstOrDefault(m => m.PersonId == selectedPersonId.Value);
            if (member is null)
            {
                return;
            }

            ViewModel.SelectedPerson = member;
            selectedPersonId = null;
        }
    }

    /// <summary>
    /// Handles the event that an item within the recycler view is clicked. This handles all claim type.
    /// </summary>
    /// <param name="viewType">The view type within the recycler view.</param>
    /// <param name="view">The view clicked.</param>
    /// <param name="position">The position of the row where the view clicked resides.</param>
    /// <param name="innerView">The inner view clicked.</param>
    private void HandleClaimsAdapterItemClick(int viewType, View view, int position, View innerView)
    {
        // ElementAtOrDefault gives null for an out-of-range position, and that null is passed to
        // the command as is.
        var claim = ViewModel.Claims.ElementAtOrDefault(position);
        ViewModel.ClaimSelectedCommand.Execute(claim);
    }

    private string[] GetSpinnerItemsForClaimTypes()
    {
        // Resolves each label resource in order, keeping the pairing with SelectableClaimTypes.
        return ClaimTypeStrings.Select(GetString).ToArray();
    }

    /// <summary>
    /// First and Third have their own icons; any other value shows the up arrow.
    /// </summary>
    private void HandleSortOrderChanged()
    {
        PaymentChoice direction = ViewModel.Order;

        switch (direction)
        {
            case PaymentChoice.First:
                sortButton!.SetImageResource(Resource.Drawable.down_arrow);
                break;
            case PaymentChoice.Third:
                sortButton!.SetImageResource(Resource.Drawable.sort_descend_black);
                break;
            default:
                sortButton!.SetImageResource(Resource.Drawable.up_arrow);
                break;
        }

        // Forces a redraw with the new icon.
        sortButton!.Invalidate();
    }

    private void HandlePeriodsSelectionChanged()
    {
        // Despite its name the variable holds a year: the position indexes ViewModel.Years, and
        // with no selection (-1) the current year is used.
        int selectedYearIndex = periodsSpinner!.SelectedItemPosition > -1 ? ViewModel.Years[periodsSpinner.SelectedItemPosition] : DateTime.Today.Year;
        ViewModel.YearFilter = selectedYearIndex;
    }

    private void HandleViewModelYearFilterChanged()
    {
        // Reverse of HandlePeriodsSelectionChanged; a year not in Years leaves the spinner where
        // it is.
        int selectedIndex = ViewModel.Years.IndexOf(ViewModel.YearFilter);
        if (selectedIndex > -1)
        {
            periodsSpinner!.SetSelection(selectedIndex);
        }
    }

    private void HandlePersonSelectionChanged()
    {
        // Ignores the spinner while no members are loaded.
        if (membersSpinner!.SelectedItemPosition > -1 && ViewModel.Members is { Count: > 0 })
        {
            prevSelectedPerson = ViewModel.Members[membersSpinner!.SelectedItemPosition];
            // Assigns only when the instance differs, so reselecting the current member does not
            // set the property again.
            if (!ReferenceEquals(ViewModel.SelectedPerson, prevSelectedPerson))
            {
                ViewModel.SelectedPerson = prevSelectedPerson;
            }
        }
    }

    private void HandleViewModelSelectedPersonChanged()
    {
        // Reverse of HandlePersonSelectionChanged; a person not in Members leaves the spinner
        // unchanged.
        int selectedIndex = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);
        if (selectedIndex > -1)
        {
            membersSpinner!.SetSelection(selectedIndex);
        }
    }

    private void HandleStatusFilterChanged()
    {
        // Reverse of HandleStatusFilterSelectionChanged; a flag not in SelectableClaimTypes leaves
        // the spinner unchanged.
        int item = SelectableClaimTypes.IndexOf(ViewModel.StatusFilter);
        if (item > -1)
        {
            statusTypeSpinner!.SetSelection(item);
        }
    }

    private void HandleStatusFilterSelectionChanged()
    {
        // Maps the position through SelectableClaimTypes; with no selection, -1 is cast to
        // ClaimStatusFlags and assigned.
        ViewModel.StatusFilter = (ClaimStatusFlags)(statusTypeSpinner!.SelectedItemPosition > -1
            ? (int)SelectableClaimTypes[statusTypeSpinner!.SelectedItemPosition] : -1);
    }

    /// <summary>
    /// Waits 600 ms before showing the busy indicator, and reads IsBusy again when it runs, so work
    /// finishing within 600 ms ends with Refreshing false and no indicator shown. Going not busy
    /// skips the wait and hides it at once.
    /// </summary>
    private async void HandleIsBusyChanged()
    {
        try
        {
            if (ViewModel.IsBusy)
            {
                if (refreshCancellationToken is null)
                {
                    refreshCancellationToken = new CancellationTokenSource();
                }

                await Task.Delay(TimeSpan.FromMilliseconds(600), refreshCancellationToken.Token);
                // Also covers a cancellation that arrives just as the delay completes;
                // cancellation ends the handler silently.
                refreshCancellationToken.Token.ThrowIfCancellationRequested();
            }

            Activity!.RunOnUiThread(
                () => swipeToRefresh!.Refreshing = ViewModel.IsBusy);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void OnRefresh(object? sender, EventArgs e)
    {
        // Without claims authority no refresh runs and the indicator started by the pull gesture
        // is turned off at once.
        if (ViewModel.HasClaimsAuthority)
        {
            ViewModel.RefreshCommand.Execute(null);
        }
        else
        {
            swipeToRefresh!.Refreshing = false;
        }
    }
}
