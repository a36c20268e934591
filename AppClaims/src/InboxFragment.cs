/*
 * Shows one member's inbox of statement documents, with a member spinner, a filter spinner, a
 * sort-order button, pull-to-refresh and an empty-list message, all bound to InboxViewModel.
 * OnCreateView finds the views and restores saved state, OnActivityCreated sets up the toolbar,
 * list and spinner adapters, and AttachBindings links each spinner and the sort button to view
 * model properties in both directions. The scroll position, selected member id, filter and sort
 * order go into the bundle and come back on recreation. A saved member id that cannot be matched
 * yet is kept in _selectedPersonId under a lock and applied in OnResume once the members are
 * loaded. Event handlers are attached in OnResume and removed in OnPause, and
 * ReleaseAndroidReferences detaches and disposes the views.
 */
using System;
using System.Collections.Generic;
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
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Bravavel.Mobile.MyBravavel.Core.Localization;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Inbox;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

public class InboxFragment : BaseFragment<InboxViewModel>
{
    /// <summary>
    /// Bundle keys written by OnSaveInstanceState and read by OnRestoreInstanceState, so both
    /// methods must use the same keys.
    /// </summary>
    private const string ScrollPosKey = "inbox.scrollPos";
    private const string SelectedMemberKey = "inbox.selectedMember";
    private const string SelectedStatusKey = "inbox.selectedStatus";
    private const string SortOrderKey = "inbox.sortOrder";

    /// <summary>
    /// InboxFilters and InboxFilterItems are parallel lists that map status spinner positions to
    /// filters and labels. For example, position 2 is InboxFilter.RateReviews with the
    /// rate-and-review title, so reordering one list without the other would show the wrong label
    /// for a filter.
    /// </summary>
    private static readonly List<InboxFilter> InboxFilters = new() { InboxFilter.AllCommunications, InboxFilter.TaxStatements, InboxFilter.RateReviews, InboxFilter.Other };
    private static readonly int[] InboxFilterItems =
    {
        Resource.String.inbox_dashboard_common_alldocument,
        Resource.String.inbox_dashboard_tax_statements_title,
        Resource.String.inbox_dashboard_rate_and_review_title,
        Resource.String.inbox_dashboard_other_communications_title,
    };

    /// <summary>
    /// Guards _selectedPersonId, which OnRestoreInstanceState writes and OnResume reads and clears.
    /// </summary>
    private readonly object _lockObject = new();

    private BindingRecyclerAdapter<StatementDocument, ChoiceViewHolder> _adapter;
    private AppCompatSpinner _coverageSpinner;
    private Toolbar _header;
    private SwipeRefreshLayout _refreshLayout;
    private RecyclerView _recyclerView;
    private AppCompatSpinner _statusSpinner;
    private AppCompatImageButton _toggleSortOrderButton;
    private TextView _emptyMessageLabel;
    private LinearLayoutManager _layoutManager;

    /// <summary>
    /// Member id restored from the bundle while ViewModel.Members was still empty. It stays set
    /// until OnResume finds that id among the members.
    /// </summary>
    private long? _selectedPersonId;

    /// <summary>
    /// Created in OnResume when it is missing or already cancelled, and cancelled in OnPause, so
    /// each resume starts with a live token.
    /// </summary>
    private CancellationTokenSource _cts;

    public InboxFragment()
    {
    }

    /// <summary>
    /// Constructor the Android runtime uses to wrap an existing Java instance of the fragment.
    /// </summary>
    public InboxFragment(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        ScreenName = StringTable2.Text083;
        var rootView = inflater.Inflate(Resource.Layout.MyBravavelLibrarySnippet, container, false);
        if (rootView is null)
        {
            return null;
        }

        _coverageSpinner = rootView.FindViewById<AppCompatSpinner>(Resource.Id.other_people_spinner);
        _header = rootView.FindViewById<Toolbar>(Resource.Id.header);
        _toggleSortOrderButton = rootView.FindViewById<AppCompatImageButton>(Resource.Id.sortButton);
        _statusSpinner = rootView.FindViewById<AppCompatSpinner>(Resource.Id.statusSpinner);
        _recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerView);
        _emptyMessageLabel = rootView.FindViewById<TextView>(Resource.Id.emptyMessageLabel);
        _refreshLayout = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.refreshLayout);
        if (rootView.FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout) is { } coordinatorLayout)
        {
            coordinatorLayout.FitsSystemWindows = true;
        }

        // Restoring here pushes the saved filter, order and member into the view model before
        // OnActivityCreated binds the adapters.
        OnRestoreInstanceState(savedInstanceState);
        return rootView;
    }

    public override void OnActivityCreated(Bundle savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);
        // The toolbar becomes the support action bar only when the host is a
        // PermissionAwareActivity. ReleaseAndroidReferences clears it again under the same check.
        if (Activity is PermissionAwareActivity baseActivity)
        {
            baseActivity.SetSupportActionBar(_header);
        }

        _header.Title = GetString(Resource.String.messages_header);
        _header.SetNavigationContentDescription(ContentDescriptionIds.BackContentDescription);
        _header.SetNavigationIcon(Resource.Drawable.ic_arrow_left);

        // The adapter follows ViewModel.InboxItems. OnCreateInboxItem builds each row holder and
        // OnBindInboxItem fills it.
        _adapter = BindingExtensions.BindRecyclerView<StatementDocument, ChoiceViewHolder>(
            ViewModel.InboxItems,
            OnBindInboxItem,
            OnCreateInboxItem,
            null);

        // Falls back from the fragment context to the activity and then to the application
        // context, so a context is still available while the fragment is detached.
        _layoutManager = new LinearLayoutManager(Context ?? Activity ?? Application.Context);
        _recyclerView?.SetLayoutManager(_layoutManager);
        _recyclerView?.SetAdapter(_adapter);

        var dividerColour = new Color(ContextCompat.GetColor(Context ?? Activity ?? Application.Context, Resource.Color.gray6));
        // Both insets fall back to 0 when Context or its Resources is null.
        var (dividerInsetStart, dividerInsetEnd) = (
            Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.list_divider_horizontal_padding)
            ?? 0,
            Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.list_divider_extra_spacing)
            ?? 0);
        _recyclerView?.AddItemDecoration(
            new ItemSpacingDecoration(dividerColour, dividerInsetStart, dividerInsetEnd, 0f, AnimationTarget.Enter));

        // The progress circle is placed between offsets 0 and 100 pixels, without scaling.
        _refreshLayout.SetProgressViewOffset(false, 0, 100);
        _refreshLayout?.SetSize(SwipeRefreshLayout.Large);
        _refreshLayout?.SetColorSchemeResources(Resource.Color.secondary);

        var personAdapter = BindingExtensions.BindItemsObservable<PersonDetails>(
            ViewModel.Members,
            OnBindPersonItem,
            OnBindPersonHeader);
        _coverageSpinner.Adapter = personAdapter;

        // Labels are resolved from InboxFilterItems in order, so spinner position i always shows
        // the label for InboxFilters[i].
        var sortAdapter = new ArrayAdapter<string>(
            Context ?? Activity ?? Application.Context,
            Resource.Layout.inbox_sort_list_header_item,
            InboxFilterItems.Select(GetString).ToArray());
        sortAdapter.SetDropDownViewResource(Resource.Layout.inbox_sort_list_item);
        _statusSpinner.Adapter = sortAdapter;

        BindingFactory.BindCommandForContentDescription(_toggleSortOrderButton, $"{TextId.inbox_sort_toggle}^", ViewModel.ToggleOrderCommand);
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        if (_layoutManager is not null)
        {
            var scrollPosition = _layoutManager.OnSaveInstanceState();
            outState.PutParcelable(ScrollPosKey, scrollPosition);
        }

        // A member id is written only when the selected person has one. On restore, the -1 default
        // means no member was saved.
        if (ViewModel.SelectedPerson?.PersonId is { } personId)
        {
            outState.PutLong(SelectedMemberKey, ViewModel.SelectedPerson.PersonId.Value);
        }
        // Filter and order are stored as ints and cast back to their enums on restore. A missing
        // key reads as -1 and is skipped.
        outState.PutInt(SelectedStatusKey, (int)ViewModel.InboxFilter);
        outState.PutInt(SortOrderKey, (int)ViewModel.Order);
        base.OnSaveInstanceState(outState);
    }

    public override void OnResume()
    {
        base.OnResume();

        lock (_lockObject)
        {
            // Applies the pending member id only once Members contains it. Otherwise the id stays
            // pending for a later resume.
            if (_selectedPersonId is not null && ViewModel.Members.Any(p => p.PersonId == _selectedPersonId))
            {
                ViewModel.SelectedPerson = ViewModel.Members.First(p => p.PersonId == _selectedPersonId);
                _selectedPersonId = null;
            }
        }

        // Handlers added here are removed in OnPause, so repeated resume and pause cycles never
        // attach the same handler twice.
        _refreshLayout.Refresh += this.OnRefresh;
        if (_cts is null || _cts.IsCancellationRequested)
        {
            _cts = new CancellationTokenSource();
        }

        _header.NavigationClick += OnNavigateBack;
    }

    public override void OnPause()
    {
        _refreshLayout.Refresh -= this.OnRefresh;
        _cts?.Cancel();
        _header.NavigationClick -= OnNavigateBack;
        base.OnPause();
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();

        // View model to spinner. When SelectedPerson is not in Members, IndexOf returns -1 and the
        // spinner is left unchanged.
        RegisterBinding(BindingFactory.CreateBinding<PersonDetails>(this, () => ViewModel.SelectedPerson, ListStyle.First, null, null)
            .BindAction(() =>
            {
                var index = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);
                if (index > -1)
                {
                    _coverageSpinner.SetSelection(index);
                }
            }));

        // Spinner to view model. A selection event sets SelectedPerson to the member at that
        // position, or to null when the position is -1.
        RegisterBinding(BindingFactory.CreateBinding<int>(this, () => _coverageSpinner.SelectedItemPosition, ListStyle.First, 0, 0)
            .ObserveEvent<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(14391))
            .BindAction(() => ViewModel.SelectedPerson = _coverageSpinner.SelectedItemPosition > -1 ? ViewModel.Members[_coverageSpinner.SelectedItemPosition] : null));

        // When a load starts, the indicator waits 600 ms and then reads IsBusy again. A load that
        // ends within 600 ms therefore never shows the refresh spinner, while a change to not busy
        // hides it at once.
        RegisterBinding(BindingFactory.CreateBinding<bool>(this, () => ViewModel.IsBusy, ListStyle.First, false, false)
            .BindAction(async () =>
            {
                if (ViewModel.IsBusy)
                {
                    await Task.Delay(600);
                }

                // The view change is posted to the UI thread through the activity, and it is
                // skipped when the fragment has no activity.
                Activity?.RunOnUiThread(() => _refreshLayout.Refreshing = ViewModel.IsBusy);
            }));

        RegisterBinding(BindingFactory.CreateBinding<Severity>(this, () => ViewModel.Order, ListStyle.First, Severity.First, Severity.First)
            .BindAction(() =>
            {
                // Severity.First shows the unsorted icon and Severity.Third the descending icon.
                // Every other value shows the ascending icon.
                switch (ViewModel.Order)
                {
                    case Severity.First:
                        _toggleSortOrderButton.SetImageResource(Resource.Drawable.ic_unsorted);
                        break;
                    case Severity.Third:
                        _toggleSortOrderButton.SetImageResource(Resource.Drawable.ic_descending);
                        break;
                    default:
                        _toggleSortOrderButton.SetImageResource(Resource.Drawable.ic_ascending);
                        break;
                }

                // Forces the button to redraw with its new icon.
                _toggleSortOrderButton.Invalidate();
            }));

        RegisterBinding(BindingFactory.CreateBinding<InboxFilter>(this, () => ViewModel.InboxFilter, ListStyle.First, InboxFilter.AllCommunications, InboxFilter.AllCommunications)
            .BindAction(() =>
            {
                // Filter to spinner. A filter missing from InboxFilters gives -1 and leaves the
                // spinner unchanged.
                var index = InboxFilters.IndexOf(ViewModel.InboxFilter);
                if (index > -1)
                {
                    _statusSpinner.SetSelection(index);
                }
            }));

        // Spinner to filter. A position of -1 falls back to AllCommunications.
        RegisterBinding(BindingFactory.CreateBinding<int>(this, () => _statusSpinner.SelectedItemPosition, ListStyle.First, 0, 0)
            .ObserveEvent<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(14391))
            .BindAction(() => ViewModel.InboxFilter = _statusSpinner.SelectedItemPosition > -1 ? InboxFilters[_statusSpinner.SelectedItemPosition] : InboxFilter.AllCommunications));

        // Gone rather than Invisible, so a hidden label takes no layout space.
        RegisterBinding(BindingFactory.CreatePropertyBinding<bool, ViewStates>(this, () => ViewModel.ShowEmptyMessage, () => _emptyMessageLabel.Visibility, ListStyle.Third, false, false)
            .WithConverter(show => show ? ViewStates.Visible : ViewStates.Gone));
    }

    protected override void ReleaseAndroidReferences()
    {
        if (Activity is PermissionAwareActivity baseActivity)
        {
            baseActivity.SetSupportActionBar(null);
        }

        // Adapters and layout managers are detached from their views before either one is
        // disposed, and each field is set to null so a later call skips it.
        if (_recyclerView is not null)
        {
            _recyclerView.SetAdapter(null);
            _recyclerView.SetLayoutManager(null);
            _recyclerView.Dispose();
            _recyclerView = null;
        }

        if (_adapter is not null)
        {
            _adapter.Dispose();
            _adapter = null;
        }

        if (_layoutManager is not null)
        {
            _layoutManager.Dispose();
            _layoutManager = null;
        }

        if (_header is not null)
        {
            _header.Dispose();
            _header = null;
        }

        if (_coverageSpinner is not null)
        {
            _coverageSpinner.Adapter = null;
            _coverageSpinner.Dispose();
            _coverageSpinner = null;
        }

        if (_statusSpinner is not null)
        {
            _statusSpinner.Adapter = null;
            _statusSpinner.Dispose();
            _statusSpinner = null;
        }

        if (_toggleSortOrderButton is not null)
        {
            _toggleSortOrderButton.Dispose();
            _toggleSortOrderButton = null;
        }

        if (_refreshLayout is not null)
        {
            _refreshLayout.Dispose();
            _refreshLayout = null;
        }

        if (_emptyMessageLabel is not null)
        {
            _emptyMessageLabel.Dispose();
            _emptyMessageLabel = null;
        }

        base.ReleaseAndroidReferences();
    }

    /// <summary>
    /// Runs from OnCreateView, so a null bundle on first creation restores nothing.
    /// </summary>
    private void OnRestoreInstanceState(Bundle savedInstanceState)
    {
        if (savedInstanceState is null)
        {
            return;
        }

        // Ids of 0 or less, including the -1 default, are treated as no saved member.
        var selectedPersonId = savedInstanceState.GetLong(SelectedMemberKey, -1);

        PersonDetails selectedPerson = null;
        if (selectedPersonId > 0)
        {
            // When members are already loaded the person is matched now. When no match is found,
            // the selection is left as it is.
            if (ViewModel.Members.Count > 0)
            {
                selectedPerson = ViewModel.Members.FirstOrDefault(p => p.PersonId == selectedPersonId);
            }
            else
            {
                // With no members loaded yet, the id is kept for OnResume to apply.
                lock (_lockObject)
                {
                    _selectedPersonId = selectedPersonId;
                }
            }
        }

        if (selectedPerson is not null)
        {
            ViewModel.SelectedPerson = selectedPerson;
        }

        var selectedStatus = savedInstanceState.GetInt(SelectedStatusKey, -1);
        if (selectedStatus >= 0)
        {
            ViewModel.InboxFilter = (InboxFilter)selectedStatus;
        }
        
        var sortOrder = savedInstanceState.GetInt(SortOrderKey, -1);
        if (sortOrder >= 0)
        {
            ViewModel.Order = (Severity)sortOrder;
        }

        // Only a value that is an IParcelable is passed to the layout manager, and nothing happens
        // if the layout manager does not exist yet.
        if (savedInstanceState.GetParcelable(ScrollPosKey) is IParcelable scrollPosition)
        {
            _layoutManager?.OnRestoreInstanceState(scrollPosition);
        }
    }

    private void OnNavigateBack(object sender, Toolbar.NavigationClickEventArgs e)
    {
        ViewModel.BackCommand.Execute(null);
    }

    private void OnRefresh(object sender, EventArgs e)
    {
        ViewModel.RefreshCommand.Execute(null);
    }

    /// <summary>
    /// Reuses convertView when one is given. The dropdown row is inflated against the fragment's
    /// root view for layout parameters but is not attached to it.
    /// </summary>
    private View OnBindPersonItem(int position, PersonDetails person, View convertView)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.Inflate(Resource.Layout.member_selection_dropdown_item, (ViewGroup)View, false);
        }

        if (convertView is TextView textView)
        {
            textView.Text = person.FullName;
        }

        return convertView;
    }

    /// <summary>
    /// Builds the view for the selected member. With a null parent the row's root layout parameters
    /// are not applied.
    /// </summary>
    private View OnBindPersonHeader(int position, PersonDetails person, View convertView)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.Inflate(Resource.Layout.member_selection_header_item, null);
        }

        if (convertView is TextView textView)
        {
            textView.Text = person.FullName;
        }

        return convertView;
    }

    /// <summary>
    /// Click is wired once when the holder is created, so a recycled holder never gains a second
    /// handler.
    /// </summary>
    private ChoiceViewHolder OnCreateInboxItem(ViewGroup parent, int _)
    {
        var viewHolder = new ChoiceViewHolder(LayoutInflater.Inflate(Resource.Layout.InboxListItem, parent, false));
        viewHolder.Click += OnItemClick;
        return viewHolder;
    }

    /// <summary>
    /// Fills a row with a title, a relative received date or blank text, and a subtitle. A null
    /// type leaves the subtitle blank, TaxStatement and RateReview show their own titles, and any
    /// other type shows the other-communications title.
    /// </summary>
    private void OnBindInboxItem(RecyclerView.ViewHolder item, StatementDocument inboxItem, int _)
    {
        if (item is not ChoiceViewHolder inboxItemViewHolder)
        {
            return;
        }

        var titleLabel = inboxItemViewHolder.FindViewById<TextView>(Resource.Id.titleLabel);
        var subtitleLabel = inboxItemViewHolder.FindViewById<TextView>(Resource.Id.subTitleLabel);
        var dateLabel = inboxItemViewHolder.FindViewById<TextView>(Resource.Id.dateLabel);

        titleLabel.Text = inboxItem.DocumentStatementDescription;

        if (inboxItem.ReceivedDate.HasValue)
        {
            dateLabel.Text = DateTimeExtensions.ToRelativeDateText(inboxItem.ReceivedDate.Value);
        }
        else
        {
            dateLabel.Text = string.Empty;
        }

        if (inboxItem.Type is null)
        {
            subtitleLabel.Text = string.Empty;
            return;
        }

        if (inboxItem.Type is not DocumentType.TaxStatement)
        {
            subtitleLabel.Text = inboxItem.Type == DocumentType.RateReview
                ? GetString(Resource.String.inbox_dashboard_rate_and_review_title)
                : GetString(Resource.String.inbox_dashboard_other_communications_title);
            return;
        }

        subtitleLabel.Text = GetString(Resource.String.inbox_dashboard_tax_statements_title);
    }

    /// <summary>
    /// The position refers to ViewModel.InboxItems, the same collection the adapter is bound to, so
    /// it points at the row that was tapped.
    /// </summary>
    private void OnItemClick(int position, View view)
    {
        var item = ViewModel.InboxItems.ElementAt(position);
        ViewModel.InboxItemSelectedCommand.Execute(item);
    }
}
