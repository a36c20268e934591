/*
 * Shows an inbox of statement documents for one chosen member, with a member spinner, a
 * type-filter spinner, a sort-order button, pull-to-refresh and an empty-state message.
 * OnCreateView finds the views and restores saved state, OnActivityCreated builds the toolbar,
 * list and spinner adapters, and AttachBindings keeps the spinners, button, refresh indicator and
 * empty message in step with the ViewModel in both directions. The selected member, filter, order
 * and list position go into the saved bundle. A saved member that cannot be matched yet is parked
 * in a locked field and applied in OnResume. OnResume and OnPause pair the event subscriptions,
 * and ReleaseAndroidReferences detaches adapters and disposes the views.
 */
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.CoordinatorLayout.Widget;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Inbox;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
using System;
using System.Collections.Generic;

namespace App.Claims
{
    public class InboxFragment : ViewModelFragment2<InboxViewModel>
    {
        private const string ScrollPositionKey = "inbox.scrollPos";
        private const string SelectedMemberIdKey = "inbox.selectedMember";
        private const string SelectedStatusKey = "inbox.selectedStatus";
        private const string SortOrderKey = "inbox.sortOrder";

        private BindingAdapter<StatementDocument, ItemViewHolder2> inboxAdapter;
        private AppCompatSpinner memberSelector;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private SwipeRefreshLayout refreshLayout;
        private RecyclerView inboxListRecyclerView;
        private AppCompatSpinner filterSelector;
        private AppCompatImageButton toggleOrderButton;
        private TextView emptyMessageView;
        private LinearLayoutManager linearLayoutManager;
        /// <summary>
        /// Member id read from saved state before the member list was loaded; OnResume applies it
        /// once a matching member exists and clears it only on that match.
        /// </summary>
        private long? restorePersonId;
        /// <summary>
        /// Replaced in OnResume when missing or already cancelled, and cancelled in OnPause, so
        /// each resume gets a live token source.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Guards restorePersonId, which RestoreState writes and OnResume reads and clears.
        /// </summary>
        private readonly object RestoreLock = new object();

        public InboxFragment()
        {
        }

        public InboxFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable.Text084;

            var view = inflater.Inflate(Resource.Layout.fragment_inbox_tablet, container, false);

            // A null view ends setup here and leaves every view field unassigned.
            if (view == null)
            {
                return null;
            }

            memberSelector = view.FindViewById<AppCompatSpinner>(Resource.Id.inbox_member_selector);
            filterSelector = view.FindViewById<AppCompatSpinner>(Resource.Id.inbox_filter_selector);
            toggleOrderButton = view.FindViewById<AppCompatImageButton>(Resource.Id.fragment_inbox_list_toggle_order);
            inboxListRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.inbox_list_recycler_view);
            emptyMessageView = view.FindViewById<TextView>(Resource.Id.empty_message);
            toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.inbox_list_toolbar);
            refreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);

            var coordinatorView = view.FindViewById<CoordinatorLayout>(Resource.Id.fragment_inbox_coordinator);
            coordinatorView?.SetFitsSystemWindows(true);

            // Runs before OnActivityCreated creates the layout manager, so the list-position step
            // inside skips itself when that field is still null.
            RestoreState(savedInstanceState);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The toolbar becomes the action bar only when the host is a PermissionAwareActivity;
            // the title, icon and description below are set on the toolbar either way.
            if (Activity is PermissionAwareActivity activity)
            {
                activity.SetSupportActionBar(toolbar);
            }

            toolbar.Title = GetString(Resource.String.inbox_title);

            toolbar.SetNavigationIcon(Resource.Drawable.btn_back);
            toolbar.SetNavigationContentDescription(Resource.String.content_description_back_btn);

            inboxAdapter = BindingFactory.CreateAdapter<StatementDocument, ItemViewHolder2>(
                ViewModel.InboxItems,
                (viewHolder, item, position) =>
                {
                    // Binds one row: missing dates and types show empty text, and any type other
                    // than rate review or tax statement is labelled as other.
                    if (viewHolder == null)
                    {
                        return;
                    }

                    var viewDocument = viewHolder.FindView<TextView>(Resource.Id.row_title);
                    var viewReceived = viewHolder.FindView<TextView>(Resource.Id.row_received);
                    var viewType = viewHolder.FindView<TextView>(Resource.Id.row_type);

                    viewDocument.Text = item.DocumentStatementDescription;
                    if (item.ReceivedDate.HasValue)
                    {
                        viewReceived.Text = DateTimeExtensions.ToRelativeDateText(item.ReceivedDate.Value);
                    }
                    else
                    {
                        viewReceived.Text = string.Empty;
                    }

                    if (item.Type != null)
                    {
                        switch (item.Type.Value)
                        {
                            case DocumentType.RateReview:
                                viewType.Text = GetString(Resource.String.inbox_rate_review);
                                break;
                            case DocumentType.TaxStatement:
                                viewType.Text = GetString(Resource.String.inbox_tax_statement);
                                break;
                            default:
                                viewType.Text = GetString(Resource.String.inbox_other);
                                break;
                        }
                    }
                    else
                    {
                        viewType.Text = string.Empty;
                    }
                },
                (itemView, _) =>
                {
                    // The click handler receives the row's position and looks the document up in
                    // InboxItems by that index, so the adapter and the list must hold the same
                    // order.
                    var itemViewHolder = new ItemViewHolder2(LayoutInflater.Inflate(Resource.Layout.row_inbox_tablet, itemView, false));
                    itemViewHolder.ClickAction += (selectedPosition, view) =>
                    {
                        var selectedItem = ViewModel.InboxItems.ElementAt(selectedPosition);
                        ViewModel.InboxItemSelectedCommand.Execute(selectedItem);
                    };

                    return itemViewHolder;
                },
                null);

            // Falls back from the fragment context to the activity and then the application
            // context, so a detached fragment still gets a usable context.
            linearLayoutManager = new LinearLayoutManager(Context ?? Activity ?? Android.App.Application.Context);

            if (inboxListRecyclerView != null)
            {
                inboxListRecyclerView.SetLayoutManager(linearLayoutManager);
                inboxListRecyclerView.SetAdapter(inboxAdapter);
            }
            
            var borderColor = new Color(ContextCompat.GetColor(Context ?? Activity ?? Android.App.Application.Context, Resource.Color.colorRowDivider));
            // When Context is null both sizes fall back to 0, giving a zero-width divider with no
            // padding.
            var borderWidth = Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.dimen_row_divider_size) ?? default;
            var borderPaddings = Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.dimen_16) ?? default;
            
            inboxListRecyclerView?.AddItemDecoration(new LineItemDecoration(borderColor, borderWidth, borderPaddings, 0, PopDirection.Up));
            
            refreshLayout.SetProgressViewOffset(false, 0, 100);
            refreshLayout?.SetSize(SwipeRefreshLayout.Large);
            refreshLayout?.SetColorSchemeResources(Resource.Color.colorPrimary);

            // Spinner views are reused when Android passes one back and inflated only when it is
            // null; the closed view is inflated against the fragment root, the dropdown row with
            // no parent.
            var memberAdapter = BindingFactory.CreateAdapter<PersonDetails>(
                ViewModel.Members,
                (position, item, view) =>
                {
                    if (view == null)
                    {
                        view = LayoutInflater.Inflate(Resource.Layout.spinner_item_person, (ViewGroup)View, false);
                    }

                    if (view is TextView label)
                        label.Text = item.FullName;

                    return view;
                },
                (position, item, view) =>
                {
                    if (view == null)
                    {
                        view = LayoutInflater.Inflate(Resource.Layout.spinner_dropdown_person, null);
                    }

                    if (view is TextView label)
                        label.Text = item.FullName;

                    return view;
                });
            memberSelector.Adapter = memberAdapter;

            // The labels come from InboxTypeLabels in the same order as InboxItemTypes, so a
            // spinner position indexes both lists alike.
            var filterAdapter = new ArrayAdapter(Context ?? Activity ?? Android.App.Application.Context, Resource.Layout.spinner_item_filter, AllInboxItemTypes());
            filterSelector.Adapter = filterAdapter;
            filterAdapter.SetDropDownViewResource(Resource.Layout.spinner_dropdown_person);

            BindingFactory2.SetCommand(toggleOrderButton, ResourceStrings.GetString(21382), ViewModel.ToggleOrderCommand);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            if (linearLayoutManager != null)
            {
                // Saves the scroll position only when the layout manager exists.
                var listState = linearLayoutManager.OnSaveInstanceState();
                outState.PutParcelable(ResourceStrings.GetString(23700), listState);
            }

            var selectedMember = ViewModel.SelectedPerson;
            // A member is saved only when one is selected and has an id; otherwise the key is
            // absent and RestoreState reads -1.
            if (selectedMember?.PersonId != null)
            {
                outState.PutLong(ResourceStrings.GetString(23716), ViewModel.SelectedPerson.PersonId.Value);
            }

            // Filter and order are saved as their integer values and cast back on restore.
            outState.PutInt(ResourceStrings.GetString(23737), (int)ViewModel.InboxFilter);
            outState.PutInt(ResourceStrings.GetString(23762), (int)ViewModel.Order);

            base.OnSaveInstanceState(outState);
        }

        private void RestoreState(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                return;
            }

            // A missing key yields -1, and only ids above 0 are restored.
            var personId = savedInstanceState.GetLong(ResourceStrings.GetString(23814), -1);

            if (personId > 0)
            {
                // With members already loaded the match is applied at once; an id that matches
                // nobody is dropped. With none loaded the id is parked for OnResume.
                if (ViewModel.Members.Count > 0)
                {
                    var person = ViewModel.Members.FirstOrDefault(_ => _.PersonId == personId);

                    if (person != null)
                    {
                        ViewModel.SelectedPerson = person;
                    }
                }
                else
                {
                    lock (RestoreLock)
                    {
                        restorePersonId = personId;
                    }
                }
            }

            var status = savedInstanceState.GetInt(ResourceStrings.GetString(23835), -1);

            // Missing keys give -1, so only stored values of 0 or more are cast back, for example
            // a stored 2 becomes the enum member whose value is 2.
            if (status >= 0)
            {
                ViewModel.InboxFilter = (InboxFilter)status;
            }

            var orderStatus = savedInstanceState.GetInt(ResourceStrings.GetString(23852), -1);

            if (orderStatus >= 0)
            {
                ViewModel.Order = (InboxOrder)orderStatus;
            }

            if (savedInstanceState.GetParcelable(ResourceStrings.GetString(23868)) is IParcelable listState)
            {
                linearLayoutManager?.OnRestoreInstanceState(listState);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // The parked id is applied only once Members contains it; otherwise it stays set and
            // is tried again on the next resume.
            lock (RestoreLock)
            {
                if (restorePersonId != null)
                {
                    var personId = restorePersonId;
                    if (ViewModel.Members.Any(_ => _.PersonId == personId))
                    {
                        ViewModel.SelectedPerson = ViewModel.Members.First(_ => _.PersonId == personId);
                        restorePersonId = null;
                    }
                }
            }

            // Subscribed here and unsubscribed in OnPause, so the handlers are attached only while
            // the fragment is resumed and never twice.
            refreshLayout.Refresh += HandleRefresh;

            if (cancellationTokenSource == null || cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource = new CancellationTokenSource();
            }
            
            toolbar.NavigationClick += view_NavigationClick;
        }

        public override void OnPause()
        {
            refreshLayout.Refresh -= HandleRefresh;
            cancellationTokenSource?.Cancel();
            toolbar.NavigationClick -= view_NavigationClick;

            base.OnPause();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Moves the member spinner to the selected person; a person not in Members gives index
            // -1 and the spinner is left where it is.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.SelectedPerson, BindingMode.Default, null, null).WhenSourceChanges(() =>
            {
                var index = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);
                if (index > -1)
                {
                    memberSelector.SetSelection(index);
                }
            }));

            // Reverse direction: a spinner selection sets SelectedPerson from Members at the same
            // index, and position -1 clears it to null.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => memberSelector.SelectedItemPosition, BindingMode.Default, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(23778))
                .WhenSourceChanges(() =>
                {
                    ViewModel.SelectedPerson = memberSelector.SelectedItemPosition > -1 ? ViewModel.Members[memberSelector.SelectedItemPosition] : null;
                }));

            // Drives the refresh spinner from IsBusy; only the change to not busy is delayed.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsBusy, BindingMode.Default, false, false).WhenSourceChanges(async () =>
            {
                if (!ViewModel.IsBusy)
                {
                    // Yield so the ViewModel completely finishes it's work 
                    // and we don't show the swipe refresh layout for less time than needed
                    await Task.Delay(600);
                }

                // The assignment is posted to the UI thread, since the callback may resume off it
                // after the await; a null Activity skips the update.
                Activity?.RunOnUiThread(() =>
                {
                    refreshLayout.Refreshing = ViewModel.IsBusy;
                });
            }));

            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.Order, BindingMode.Default, InboxOrder.LatestDocument, InboxOrder.LatestDocument).WhenSourceChanges(() =>
            {
                // Picks the sort icon for the current order; any value other than the two named
                // cases shows the date-ascending icon.
                switch (ViewModel.Order)
                {
                    case InboxOrder.LatestDocument:
                        toggleOrderButton.SetImageResource(Resource.Drawable.sort_by_date_descending);
                        break;
                    case InboxOrder.AZDocument:
                        toggleOrderButton.SetImageResource(Resource.Drawable.sort_by_alphabet_ascending);
                        break;
                    default:
                        toggleOrderButton.SetImageResource(Resource.Drawable.sort_by_date_ascending);
                        break;
                }

                toggleOrderButton.Invalidate();
            }));

            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.InboxFilter, BindingMode.Default, InboxFilter.AllCommunications, InboxFilter.AllCommunications).WhenSourceChanges(() =>
            {
                // Moves the filter spinner to the matching position in InboxItemTypes, for example
                // TaxStatements gives position 1; a filter not in the list leaves the spinner
                // unchanged.
                var index = InboxItemTypes.IndexOf(ViewModel.InboxFilter);
                if (index > -1)
                {
                    filterSelector.SetSelection(index);
                }
            }));

            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => filterSelector.SelectedItemPosition, BindingMode.Default, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(23778))
                .WhenSourceChanges(() =>
                {
                    // A spinner position maps back through InboxItemTypes, so position 2 sets
                    // RateReviews; position -1 sets the enum default.
                    ViewModel.InboxFilter = filterSelector.SelectedItemPosition > -1 ? InboxItemTypes[filterSelector.SelectedItemPosition] : default;
                }));

            // One-way: true shows the empty message, false removes it from the layout with Gone.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ShowEmptyMessage, () => emptyMessageView.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(isVisible => isVisible ? ViewStates.Visible : ViewStates.Gone));
        }

        protected override void ReleaseAndroidReferences()
        {
            // Releases the toolbar as the action bar before the toolbar is disposed below.
            if (Activity is PermissionAwareActivity activity)
            {
                activity.SetSupportActionBar(null);
            }

            // Adapters and layout manager are detached before the views and adapters are disposed,
            // and each field is set to null so later null-conditional calls skip it.
            inboxListRecyclerView?.SetAdapter(null);
            inboxListRecyclerView?.SetLayoutManager(null);
            inboxListRecyclerView?.Dispose();
            inboxListRecyclerView = null;
            inboxAdapter?.Dispose();
            inboxAdapter = null;
            linearLayoutManager?.Dispose();
            linearLayoutManager = null;
            toolbar?.Dispose();
            toolbar = null;
            
            if (memberSelector != null)
            {
                memberSelector.Adapter = null;
            }
            memberSelector?.Dispose();
            memberSelector = null;
            if (filterSelector != null)
            {
                filterSelector.Adapter = null;
            }
            filterSelector?.Dispose();
            filterSelector = null;
            toggleOrderButton?.Dispose();
            toggleOrderButton = null;
            refreshLayout?.Dispose();
            refreshLayout = null;
            emptyMessageView?.Dispose();
            emptyMessageView = null;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Filter values in spinner order; InboxTypeLabels must keep the same length and order,
        /// because a spinner position is used as an index into both.
        /// </summary>
        private static readonly List<InboxFilter> InboxItemTypes = new List<InboxFilter>
        {
            InboxFilter.AllCommunications,
            InboxFilter.TaxStatements,
            InboxFilter.RateReviews,
            InboxFilter.Other
        };
        private static readonly int[] InboxTypeLabels = { Resource.String.all_communications, Resource.String.inbox_tax_statement, Resource.String.inbox_rate_review, Resource.String.inbox_other };

        /// <summary>
        /// Resolves each label resource id to text in the current locale, in InboxItemTypes order.
        /// </summary>
        private string[] AllInboxItemTypes() => InboxTypeLabels.Select(GetString).ToArray();

        /// <summary>
        /// Wired to the swipe gesture only between OnResume and OnPause.
        /// </summary>
        private void HandleRefresh(object sender, EventArgs eventArgs)
            => ViewModel.RefreshCommand.Execute(null);

        private void view_NavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
            => ViewModel.BackCommand.Execute(null);
    }
}
