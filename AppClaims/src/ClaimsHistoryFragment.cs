/*
 * Shows a claims history list with member, status and year spinners, a sort toggle,
 * pull-to-refresh and a collapsing app bar, kept in step with a view model. OnCreateView finds the
 * views. SetupBinding then builds the adapters, wires the commands and restores the saved filters,
 * member and scroll position. AttachBindings links view model properties and spinner selections
 * both ways. OnResume and OnPause pair up event subscriptions and the cancellation source that
 * delays the refresh indicator. A saved member id that cannot be matched yet waits under a lock
 * until Members contains it.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.AppBar;
using AndroidX.SwipeRefreshLayout.Widget;
using static Google.Android.Material.AppBar.AppBarLayout;

namespace App.Claims
{
    /// <summary>
    /// Fragment body for the claims history list.
    /// </summary>
    public class ClaimsHistoryFragment : ViewModelFragment2<ClaimsHistoryViewModel>, View.IOnClickListener, IOnOffsetChangedListener
    {
        /// <summary>
        /// Bundle keys written by OnSaveInstanceState and read back by RestoreOnSaveInstanceState,
        /// so each pair must use the same key.
        /// </summary>
        private const string ScrollPositionKey = "history.scrollPos";
        private const string SelectedMemberKey = "history.selectedMember";
        private const string SelectedStatusKey = "history.selectedStatus";
        private const string SelectedYearKey = "history.selectedYear";
        private const string SortOrderKey = "history.sortOrder";
        /// <summary>
        /// Gives the status spinner order. A spinner position converts to a filter by indexing this
        /// list, and a filter converts back with IndexOf, so it must stay parallel to
        /// StatusNameResourceIds.
        /// </summary>
        private static readonly List<ClaimStatusFlags> StatusFilters = new List<ClaimStatusFlags>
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
        /// String resource ids for the status spinner labels, one per entry in StatusFilters and in
        /// the same order; GetStatusNames resolves them with GetString.
        /// </summary>
        private static readonly int[] StatusNameResourceIds = { 2131951825, 2131951827, 2131951829, 2131951828, 2131951826, 2131951830, 2131951831 };
        private CollapsingToolbarLayout collapsingToolbar;
        private AppBarLayout appBar;
        private ClaimsAdapter claimsAdapter;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private RecyclerView claimsList;
        private LinearLayoutManager layoutManager;
        private AppCompatSpinner memberSpinner;
        private AppCompatSpinner yearSpinner;
        private AppCompatSpinner statusSpinner;
        private AppCompatImageButton sortOrderButton;
        private LinearLayout newClaimButton;
        private SwipeRefreshLayout refreshLayout;
        private TextView emptyMessageText;
        private TextView noAuthorityText;
        private View contentView;
        private MembersSpinnerAdapter<PersonDetails> memberAdapter;
        private ArrayAdapter yearAdapter;
        private ArrayAdapter statusAdapter;
        /// <summary>
        /// Cancelled in OnPause so that a HandleIsBusy call still waiting on its delay ends without
        /// touching the refresh indicator; OnResume replaces it once it has been cancelled.
        /// </summary>
        private CancellationTokenSource refreshCancellation;
        /// <summary>
        /// Holds a member id restored while Members was still empty; it is cleared once a matching
        /// member is applied, and it is read and written only under selectedPersonIdLock.
        /// </summary>
        private long? selectedPersonIdToSet;
        private readonly object selectedPersonIdLock = new object();
        private AppBarState appBarState;
        /// <summary>
        /// Last member picked through the spinner, compared against the view model before it is
        /// assigned.
        /// </summary>
        private PersonDetails selectedMember;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimsHistoryFragment"/> class.
        /// </summary>
        public ClaimsHistoryFragment()
        {
        }

        public ClaimsHistoryFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Reacts only to an actual change of state, and then shows or hides the new claim label.
        /// </summary>
        private AppBarState CurrentAppBarState
        {
            get => appBarState;
            set
            {
                if (appBarState != value)
                {
                    appBarState = value;
                    UpdateClaimVisibility();
                }
            }
        }

        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable.Text028;

            // attachToRoot is false because the fragment returns the view and the container
            // attaches it.
            var view = inflater.Inflate(2131558492, container, false);

            memberSpinner = view.FindViewById<AppCompatSpinner>(2131363080);
            statusSpinner = view.FindViewById<AppCompatSpinner>(2131363828);
            yearSpinner = view.FindViewById<AppCompatSpinner>(2131364055);
            sortOrderButton = view.FindViewById<AppCompatImageButton>(2131363241);
            newClaimButton = view.FindViewById<LinearLayout>(2131363159);
            refreshLayout = view.FindViewById<SwipeRefreshLayout>(2131363844);
            emptyMessageText = view.FindViewById<TextView>(2131362846);
            noAuthorityText = view.FindViewById<TextView>(2131363182);
            contentView = view.FindViewById<View>(Android.Resource.Id.Content);
            collapsingToolbar = view.FindViewById<CollapsingToolbarLayout>(2131362318);
            toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(2131362017);
            claimsList = view.FindViewById<RecyclerView>(2131362303);
            appBar = view.FindViewById<AppBarLayout>(2131362018);

            // Asks the coordinator layout to fit system windows, so its content is padded clear of
            // the system bars.
            view.FindViewById<AndroidX.CoordinatorLayout.Widget.CoordinatorLayout>(2131362357).SetFitsSystemWindows(true);

            // SetupBinding needs every view field found above, since it configures them and
            // restores saved state into the view model and the layout manager.
            SetupBinding(savedInstanceState);

            return view;
        }

        /// <inheritdoc />
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Makes the hosting window match the parent in both width and height before the base
            // class continues.
            Activity.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            base.OnActivityCreated(savedInstanceState);
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();

            // Subscribed here and removed in OnPause, so a pending member id can be applied when
            // members arrive while the fragment is in front.
            ViewModel.Members.CollectionChanged += Members_CollectionChanged;

            lock (selectedPersonIdLock)
            {
                // Members may have loaded while the fragment was paused, so the pending id is
                // checked here as well; if it still has no match it stays pending for
                // Members_CollectionChanged.
                if (selectedPersonIdToSet.HasValue)
                {
                    if (ViewModel.Members.Any(person => person.PersonId == selectedPersonIdToSet.Value))
                    {
                        ViewModel.SelectedPerson = ViewModel.Members.First(person => person.PersonId == selectedPersonIdToSet.Value);
                        selectedPersonIdToSet = null;
                    }
                }
            }

            refreshLayout.Refresh += RefreshOnRefreshRequest;

            // OnPause cancels the source, so after each pause a fresh one is created; a source
            // that was never cancelled is kept.
            if (this.refreshCancellation == null || this.refreshCancellation.IsCancellationRequested)
            {
                this.refreshCancellation = new CancellationTokenSource();
            }

            appBar.AddOnOffsetChangedListener(this);
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            ViewModel.Members.CollectionChanged -= Members_CollectionChanged;
            refreshLayout.Refresh -= RefreshOnRefreshRequest;

            appBar.RemoveOnOffsetChangedListener(this);

            // Cancelling makes a HandleIsBusy call waiting on Task.Delay throw
            // OperationCanceledException, which it swallows.
            this.refreshCancellation?.Cancel();
            base.OnPause();
        }

        /// <inheritdoc />
        public void OnClick(View v)
        {
            // Registered as the toolbar's navigation click listener in SetupBinding; a click runs
            // the back command without inspecting the view.
            ViewModel.BackCommand.Execute(null);
        }

        /// <inheritdoc />
        public void OnOffsetChanged(AppBarLayout? appBarLayout, int verticalOffset)
        {
            // The offset is 0 when the bar is fully expanded and grows negative as it collapses.
            // With a TotalScrollRange of 300, an offset of -300 means collapsed, while -150 keeps
            // the previous state.
            if (verticalOffset == 0)
            {
                CurrentAppBarState = AppBarState.Expanded;
            }
            else if (Math.Abs(verticalOffset) >= appBarLayout!.TotalScrollRange)
            {
                CurrentAppBarState = AppBarState.Collapsed;
            }

            UpdateClaimVisibility();
        }

        /// <inheritdoc />
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Each source binding runs its handler when the view model property changes; sort
            // order only flows from model to view.
            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.Order, BindingMode.Default, PaymentChoice.First, PaymentChoice.First)
                    .WhenSourceChanged(UpdateSortOrderIcon));

            // Model-to-spinner half of the year sync; the next binding is the spinner-to-model
            // half, which fires on ItemSelected.
            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.YearFilter, BindingMode.Default, 0, 0)
                    .WhenSourceChanged(UpdateYearSelection));

            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => yearSpinner.SelectedItemPosition, BindingMode.Default, 0, 0)
                    .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(Spinner.ItemSelected))
                    .WhenSourceChanged(UpdateYearViewModelSelection));

            // Member and status follow the same two-binding pattern as the year: a view model
            // change selects the spinner item, and a spinner ItemSelected writes back to the
            // model.
            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.SelectedPerson, BindingMode.Default, null, null)
                    .WhenSourceChanged(UpdateMemberSelection));

            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => memberSpinner.SelectedItemPosition, BindingMode.Default, 0, 0)
                    .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(Spinner.ItemSelected))
                    .WhenSourceChanged(UpdateMemberViewModelSelection));

            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.StatusFilter, BindingMode.Default, default(ClaimStatusFlags), default(ClaimStatusFlags))
                    .WhenSourceChanged(UpdateStatusSelection));

            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => statusSpinner.SelectedItemPosition, BindingMode.Default, 0, 0)
                    .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(Spinner.ItemSelected))
                    .WhenSourceChanged(UpdateStatusViewModelSelection));

            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.IsBusy, BindingMode.Default, false, false)
                    .WhenSourceChanged(HandleIsBusy));

            // The empty-message, authority and year bindings all call the same update with the
            // current values, so a change in any of the three recomputes both texts and the list
            // footer.
            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.ShowEmptyMessage, BindingMode.Default, false, false)
                    .WhenSourceChanged(() => UpdateEmptyAndNoClaimsVisibility(ViewModel.ShowEmptyMessage, ViewModel.HasClaimsAuthority, ViewModel.YearFilter)));

            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.HasClaimsAuthority, BindingMode.Default, false, false)
                    .WhenSourceChanged(() => UpdateEmptyAndNoClaimsVisibility(ViewModel.ShowEmptyMessage, ViewModel.HasClaimsAuthority, ViewModel.YearFilter)));

            this.RegisterBinding(
                BindingFactory2.CreateSourceBinding(this, () => ViewModel.YearFilter, BindingMode.Default, 0, 0)
                    .WhenSourceChanged(() => UpdateEmptyAndNoClaimsVisibility(ViewModel.ShowEmptyMessage, ViewModel.HasClaimsAuthority, ViewModel.YearFilter)));

            // One-way binding that makes the new claim button invisible rather than gone for
            // pre-start members, so it keeps its layout space.
            this.RegisterBinding(
                BindingFactory2.CreateBinding(this, () => ViewModel.IsPreStartMember, () => newClaimButton.Visibility, BindingMode.OneWay, false, false)
                    .WithConverter(isPreStartMember => isPreStartMember ? ViewStates.Invisible : ViewStates.Visible));
        }

        /// <inheritdoc />
        public override void OnSaveInstanceState(Bundle outState)
        {
            // layoutManager is null after ReleaseAndroidReferences, so the scroll position is
            // saved only while the list is set up.
            if (layoutManager != null)
            {
                var scrollPos = this.layoutManager.OnSaveInstanceState();
                outState.PutParcelable(ScrollPositionKey, scrollPos);
            }

            var selectedPerson = ViewModel.SelectedPerson;
            // The member key is written only when the selected member has an id; on restore a
            // missing key reads as -1 and is ignored.
            if (selectedPerson?.PersonId != null)
            {
                outState.PutLong(SelectedMemberKey, ViewModel.SelectedPerson!.PersonId!.Value);
            }

            // Enum values are stored as ints and cast back to their enum types on restore.
            outState.PutInt(SelectedStatusKey, (int)ViewModel.StatusFilter);
            outState.PutInt(SelectedYearKey, ViewModel.YearFilter);
            outState.PutInt(SortOrderKey, (int)ViewModel.Order);
            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // The adapter and layout manager are detached before the list is disposed, so the list
            // holds no references to objects disposed just below.
            if (claimsList != null)
            {
                this.claimsList.SetAdapter(null);
                this.claimsList.SetLayoutManager(null);
                this.claimsList.Dispose();
                this.claimsList = null;
            }

            if (this.claimsAdapter != null)
            {
                this.claimsAdapter.DataSource = null;
                this.claimsAdapter.Dispose();
                this.claimsAdapter = null;
            }

            if (this.layoutManager != null)
            {
                this.layoutManager.Dispose();
                this.layoutManager = null;
            }

            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }

            if (this.memberSpinner != null)
            {
                this.memberSpinner.Adapter = null;
                this.memberSpinner.Dispose();
                this.memberSpinner = null;
            }

            if (this.memberAdapter != null)
            {
                // Clears the adapter's selection callback before disposal, so the callback no
                // longer points back into the fragment.
                this.memberAdapter.ItemSelected = null;
                this.memberAdapter.Dispose();
                this.memberAdapter = null;
            }

            if (this.yearSpinner != null)
            {
                this.yearSpinner.Adapter = null;
                this.yearSpinner.Dispose();
                this.yearSpinner = null;
            }

            if (this.yearAdapter != null)
            {
                this.yearAdapter.Dispose();
                this.yearAdapter = null;
            }

            if (this.statusSpinner != null)
            {
                this.statusSpinner.Adapter = null;
                this.statusSpinner.Dispose();
                this.statusSpinner = null;
            }

            if (this.statusAdapter != null)
            {
                this.statusAdapter.Dispose();
                this.statusAdapter = null;
            }

            if (this.sortOrderButton != null)
            {
                this.sortOrderButton.Dispose();
                this.sortOrderButton = null;
            }

            if (this.newClaimButton != null)
            {
                this.newClaimButton.Dispose();
                this.newClaimButton = null;
            }

            if (this.refreshLayout != null)
            {
                this.refreshLayout.Dispose();
                this.refreshLayout = null;
            }

            if (this.emptyMessageText != null)
            {
                this.emptyMessageText.Dispose();
                this.emptyMessageText = null;
            }

            if (this.noAuthorityText != null)
            {
                this.noAuthorityText.Dispose();
                this.noAuthorityText = null;
            }

            if (this.contentView != null)
            {
                this.contentView.Dispose();
                this.contentView = null;
            }

            if (this.appBar != null)
            {
                // The listener is removed here too, covering a release that happens without a
                // matching OnPause.
                this.appBar.RemoveOnOffsetChangedListener(this);
                this.appBar.Dispose();
                this.appBar = null;
            }

            base.ReleaseAndroidReferences();
        }

        private void SetupBinding(Bundle savedInstanceState)
        {
            this.collapsingToolbar.Title = GetString(2131952023);

            this.toolbar.SetNavigationIcon(2131231066);
            this.toolbar.SetNavigationOnClickListener(this);
            this.toolbar.SetNavigationContentDescription(2131951714);
            // Resolves a color resource through ContextCompat to use as the list divider color.
            var dividerColor = new Color(ContextCompat.GetColor(this.Activity, 2131100727));

            // The adapter reads ViewModel.Claims directly, and ClaimClicked looks up the tapped
            // claim by position in that same collection.
            claimsAdapter = new ClaimsAdapter(ViewModel.Claims, ViewModel.DateFormatter)
            {
                ItemSelectedAction = this.ClaimClicked,
            };

            layoutManager = new LinearLayoutManager(this.Activity);
            this.claimsList.SetLayoutManager(layoutManager);
            this.claimsList.AddItemDecoration(new LineItemDecoration(
                dividerColor,
                DisplayExtensions.DpToPixels(1),
                DisplayExtensions.DpToPixels(75),
                0,
                PopDirection.Up));
            this.claimsList.SetAdapter(claimsAdapter);

            // Without scaling, the refresh indicator starts at offset 0 and settles at 100 pixels.
            this.refreshLayout.SetProgressViewOffset(false, 0, 100);

            this.refreshLayout.SetSize(SwipeRefreshLayout.Large);
            this.refreshLayout.SetColorSchemeResources(2131099733);

            // Member spinner adapter over ViewModel.Members, using one callback for the closed
            // item and another for the drop-down rows.
            memberAdapter = BindingFactory.CreateSpinnerAdapter(ViewModel.Members, this.GetMemberDisplayItem, this.GetMemberDropDownItem);
            this.memberSpinner.Adapter = memberAdapter;

            // Labels come from StatusNameResourceIds in StatusFilters order, so spinner position i
            // stands for StatusFilters[i].
            statusAdapter = new ArrayAdapter(this.Activity, 2131558465, this.GetStatusNames());
            this.statusAdapter.SetDropDownViewResource(2131558456);
            this.statusSpinner.Adapter = this.statusAdapter;

            // The year spinner lists ViewModel.Years in order, so position i stands for Years[i].
            yearAdapter = new ArrayAdapter(this.Activity, 2131558465, ViewModel.Years);
            this.yearAdapter.SetDropDownViewResource(2131558456);
            this.yearSpinner.Adapter = yearAdapter;

            var labelText = GetString(2131952022);
            var hintText = GetString(2131951763);
            // The accessibility description joins the label and the hint with a period, for
            // example "label. hint".
            this.newClaimButton.ContentDescription = labelText + ". " + hintText;

            BindingFactory2.BindCommand(this.newClaimButton, nameof(this.newClaimButton.Click), ViewModel.NewClaimCommand);

            BindingFactory2.BindCommand(this.sortOrderButton, nameof(this.sortOrderButton.Click), ViewModel.ToggleOrderCommand);

            // Runs last because restoring the scroll position uses the layout manager created
            // above.
            this.RestoreOnSaveInstanceState(savedInstanceState);
        }

        private void RestoreOnSaveInstanceState(Bundle? savedState)
        {
            if (savedState == null)
            {
                return;
            }

            // Only a positive id counts; -1 is the default returned when no member was saved.
            var selectedPersonId = savedState.GetLong(SelectedMemberKey, -1);
            if (selectedPersonId > 0)
            {
                PersonDetails? selectedPerson;
                // When members are already loaded, a match is selected at once and an unknown id
                // is dropped. Otherwise the id waits in selectedPersonIdToSet for OnResume or
                // Members_CollectionChanged.
                if (ViewModel.Members.Count > 0)
                {
                    selectedPerson = ViewModel.Members.FirstOrDefault(person => person.PersonId == selectedPersonId);
                    if (selectedPerson != null)
                    {
                        ViewModel.SelectedPerson = selectedPerson;
                    }
                }
                else
                {
                    lock (selectedPersonIdLock)
                    {
                        selectedPersonIdToSet = selectedPersonId;
                    }
                }
            }

            var selectedStatus = savedState.GetInt(SelectedStatusKey, -1);
            // A status of 0 is accepted, while the year below must be positive to be applied.
            if (selectedStatus >= 0)
            {
                ViewModel.StatusFilter = (ClaimStatusFlags)selectedStatus;
            }

            var selectedYear = savedState.GetInt(SelectedYearKey, -1);
            // A missing or non-positive year leaves the view model's current year unchanged.
            if (selectedYear > 0)
            {
                ViewModel.YearFilter = selectedYear;
            }

            var order = savedState.GetInt(SortOrderKey, -1);
            if (order >= 0)
            {
                ViewModel.Order = (PaymentChoice)order;
            }

            // The scroll state is applied only when it was saved and is still a parcelable.
            var scrollPosition = savedState.GetParcelable(ScrollPositionKey) as IParcelable;
            if (scrollPosition == null)
            {
                return;
            }

            this.layoutManager?.OnRestoreInstanceState(scrollPosition);
        }

        private void UpdateEmptyAndNoClaimsVisibility(bool showEmptyMessage, bool hasClaimsAuthority, int year)
        {
            // The values are captured when the call is made, and the view changes are posted to
            // the UI thread.
            void Update()
            {
                if (hasClaimsAuthority)
                {
                    this.emptyMessageText.Visibility = showEmptyMessage ? ViewStates.Visible : ViewStates.Gone;
                    this.noAuthorityText.Visibility = ViewStates.Gone;

                    // Requires Years to be non-empty, since Enumerable.Min throws on an empty
                    // sequence. The footer shows only for the earliest year: with Years {2024,
                    // 2023, 2022}, a filter of 2022 shows it.
                    this.claimsAdapter.ShowFooter = year == Enumerable.Min(this.ViewModel.Years);
                }
                else
                {
                    // Without claims authority only the no-authority text is shown, and the footer
                    // is hidden whatever the year.
                    this.noAuthorityText.Visibility = ViewStates.Visible;
                    this.emptyMessageText.Visibility = ViewStates.Gone;
                    this.claimsAdapter.ShowFooter = false;
                }
            }

            this.Activity.RunOnUiThread(Update);
        }

        private void UpdateClaimVisibility()
        {
            // Relies on the new claim button's second child being its TextView label, which is
            // shown only while the app bar is expanded.
            var label = (TextView)this.newClaimButton.GetChildAt(1);
            label!.Visibility = this.CurrentAppBarState == AppBarState.Expanded ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Reuses convertView when one is supplied and otherwise inflates a row; the name is set
        /// only if the row's root is a TextView.
        /// </summary>
        private View GetMemberDisplayItem(int position, PersonDetails person, View? convertView)
        {
            var view = convertView;
            if (convertView == null)
            {
                view = this.LayoutInflater.Inflate(2131558457, (ViewGroup)this.contentView, false);
            }

            if (view is TextView textView)
            {
                textView.Text = person.FullName;
            }

            return view!;
        }

        /// <summary>
        /// Same as GetMemberDisplayItem but inflates the drop-down row layout, the one also set as
        /// the drop-down view for the status and year spinners.
        /// </summary>
        private View GetMemberDropDownItem(int position, PersonDetails person, View? convertView)
        {
            var view = convertView;
            if (convertView == null)
            {
                view = this.LayoutInflater.Inflate(2131558456, (ViewGroup)this.contentView, false);
            }

            if (view is TextView textView)
            {
                textView.Text = person.FullName;
            }

            return view!;
        }

        private void RefreshOnRefreshRequest(object sender, EventArgs e)
        {
            // Without authority a pull does nothing but clear the indicator that the gesture just
            // started.
            if (ViewModel.HasClaimsAuthority)
            {
                ViewModel.RefreshCommand.Execute(null);
            }
            else
            {
                refreshLayout.Refreshing = false;
            }
        }

        /// <summary>
        /// Applies the pending member id once a matching member appears, then clears it; any other
        /// change leaves the id waiting.
        /// </summary>
        private void Members_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            lock (this.selectedPersonIdLock)
            {
                if (!this.selectedPersonIdToSet.HasValue)
                {
                    return;
                }

                var selectedPerson = this.ViewModel.Members.FirstOrDefault(person => person.PersonId == selectedPersonIdToSet.Value);
                if (selectedPerson == null)
                {
                    return;
                }

                this.ViewModel.SelectedPerson = selectedPerson;
                this.selectedPersonIdToSet = null;
            }
        }

        private void ClaimClicked(int previousPosition, View previousView, int itemPosition, View view)
        {
            // ElementAtOrDefault gives null for an out-of-range position, and that null is passed
            // to the command as it is.
            var claim = ViewModel.Claims.ElementAtOrDefault(itemPosition);
            ViewModel.ClaimSelectedCommand.Execute(claim);
        }

        private string[] GetStatusNames()
        {
            return
                (from stringId in StatusNameResourceIds
                 select GetString(stringId))
                .ToArray();
        }

        /// <summary>
        /// Derived from the app bar offset in OnOffsetChanged; Collapsed is the default value, so
        /// the field starts collapsed.
        /// </summary>
        private enum AppBarState
        {
            Collapsed = 0,
            Expanded,
        }

        private void UpdateSortOrderIcon()
        {
            // First and Third each have their own icon, and any other order uses the default icon.
            switch (ViewModel.Order)
            {
                case PaymentChoice.First:
                    this.sortOrderButton.SetImageResource(2131231193);
                    break;
                case PaymentChoice.Third:
                    this.sortOrderButton.SetImageResource(2131231117);
                    break;
                default:
                    this.sortOrderButton.SetImageResource(2131231192);
                    break;
            }

            this.sortOrderButton.Invalidate();
        }

        private void UpdateYearSelection()
        {
            // A year that is not in Years leaves the spinner where it is.
            var index = ViewModel.Years.IndexOf(ViewModel.YearFilter);
            if (index > -1)
            {
                this.yearSpinner.SetSelection(index);
            }
        }

        private void UpdateYearViewModelSelection()
        {
            // With no selection (position -1), the year falls back to the current calendar year.
            ViewModel.YearFilter = this.yearSpinner.SelectedItemPosition > -1
                ? ViewModel.Years[this.yearSpinner.SelectedItemPosition]
                : DateTime.Today.Year;
        }

        private void UpdateMemberSelection()
        {
            // IndexOf uses the collection's equality, so a null or unmatched person leaves the
            // spinner unchanged.
            var index = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);
            if (index > -1)
            {
                this.memberSpinner.SetSelection(index);
            }
        }

        private void UpdateMemberViewModelSelection()
        {
            if (memberSpinner.SelectedItemPosition > -1)
            {
                // An empty or null Members list returns before indexing, so the stale position is
                // never used.
                if (this.ViewModel.Members != null && this.ViewModel.Members.Count > 0)
                {
                    this.selectedMember = this.ViewModel.Members[this.memberSpinner.SelectedItemPosition];
                }
                else
                {
                    return;
                }

                // Assigns only when the spinner's member differs from the one the view model
                // already holds.
                if (this.ViewModel.SelectedPerson != this.selectedMember)
                {
                    this.ViewModel.SelectedPerson = this.selectedMember;
                }
            }
        }

        private void UpdateStatusSelection()
        {
            var index = StatusFilters.IndexOf(ViewModel.StatusFilter);
            if (index > -1)
            {
                this.statusSpinner.SetSelection(index);
            }
        }

        private void UpdateStatusViewModelSelection()
        {
            // A position maps through StatusFilters, and when nothing is selected -1 is cast to
            // the flags type.
            ViewModel.StatusFilter = (ClaimStatusFlags)(this.statusSpinner.SelectedItemPosition > -1
                ? (int)StatusFilters[this.statusSpinner.SelectedItemPosition]
                : -1);
        }

        /// <summary>
        /// While busy, it waits 600 ms before updating the indicator, and when not busy it updates
        /// at once. Because UpdateRefreshState reads IsBusy again, a load that ends after 400 ms
        /// never shows the spinner.
        /// </summary>
        private async void HandleIsBusy()
        {
            try
            {
                if (ViewModel.IsBusy)
                {
                    if (this.refreshCancellation == null)
                    {
                        this.refreshCancellation = new CancellationTokenSource();
                    }

                    // A cancellation from OnPause, during or after the wait, throws and skips the
                    // UI update.
                    await Task.Delay(600, this.refreshCancellation.Token);

                    var token = this.refreshCancellation.Token;
                    token.ThrowIfCancellationRequested();
                }

                // UpdateRefreshState is posted to the UI thread because the continuation after the
                // delay may run on another thread.
                this.Activity.RunOnUiThread(this.UpdateRefreshState);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void UpdateRefreshState()
        {
            this.refreshLayout.Refreshing = this.ViewModel.IsBusy;
        }
    }
}
