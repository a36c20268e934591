/*
 * Shows a member-selection screen with a spinner of people, a list of items, cover-status text, a
 * service-selection message and an optional header banner, all driven by bindings to the view
 * model. OnCreateView caches the view references, then ConfigureToolbar wires the adapters and
 * restores a saved person id. OnResume attaches scroll, refresh, toolbar and member-list handlers,
 * and OnPause removes them. A restored id is applied at once if Members is already filled;
 * otherwise it waits in memberToSelectOnMemberlistLoaded under observationLock until OnResume or
 * OnMembersCollectionChanged finds that member. Busy-state updates run one at a time through a
 * single-slot semaphore, and ReleaseAndroidReferences disposes and nulls each view field and the
 * adapter.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Autofac;
using Google.Android.Material.AppBar;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using MessageType = App.Claims.ServiceSelectionMessageType;

namespace App.Claims
{
    internal class PeopleFragment : ViewModelFragment2<ICancellable>
    {
        /// <summary>
        /// Bundle key for the selected person's id. OnSaveInstanceState writes it and
        /// ConfigureToolbar reads it, so both must use the same key or the selection is lost when
        /// the fragment is recreated.
        /// </summary>
        private const string MySelectedPersonIdBundle = "mybupa.extras.selected.personId";

        /// <summary>
        /// The formatter is resolved from the container on first use only. That happens only when a
        /// BeforeCurrentCoveredPeriod message has a next selection date.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateTime = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
        /// <summary>
        /// Guards memberToSelectOnMemberlistLoaded. ConfigureToolbar writes that field, and
        /// OnResume and OnMembersCollectionChanged read and clear it.
        /// </summary>
        private readonly object observationLock = new object();
        /// <summary>
        /// An initial count of one lets only one SetBusyState run at a time. A busy update that is
        /// waiting out its delay therefore finishes before a following not-busy update starts.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        private NestedScrollView nestedScrollView;
        private RecyclerView recyclerView;
        private ItemAdapter2 adapter;
        private Toolbar toolbar;
        private SwipeRefreshLayout swipeRefreshLayout;
        private AppCompatSpinner memberSelectionSpinner;
        private TextView welcomeTextView;
        private TextView detailsMessageTextView;
        private TextView coverNotStartedUnavailableTexView;
        private ImageView coverStatusImageView;
        private TextView coverStatusDescriptionTextView;
        private ImageView detailsMessageImageView;
        private View onrampHeaderView;
        private TextView onrampHeaderTitleTextView;
        private TextView onrampHeaderBodyTextView;
        /// <summary>
        /// Person id to select once Members contains it; null means nothing is pending. It starts
        /// at -1 rather than null, so until it is cleared, lookups search for a member whose
        /// PersonId equals -1.
        /// </summary>
        private long? memberToSelectOnMemberlistLoaded = -1;
        private CollapsingToolbarLayout collapsingToolbar;

        public PeopleFragment()
        {

        }

        /// <summary>
        /// Constructor used by the Xamarin.Android runtime to wrap an existing Java instance; the
        /// handle and ownership go straight to the base.
        /// </summary>
        public PeopleFragment(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        /// <summary>
        /// Stretches the hosting window to full width and height before the base runs. If Window is
        /// null, nothing is resized.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Activity.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            base.OnActivityCreated(savedInstanceState);
        }

        /// <summary>
        /// Inflates without attaching to container, because the fragment manager adds the view. The
        /// lookups below fill the fields that the bindings, handlers and ConfigureToolbar use
        /// later.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_observation_details, container, false);

            collapsingToolbar = view?.FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar);
            memberSelectionSpinner = view?.FindViewById<AppCompatSpinner>(Resource.Id.member_spinner);
            toolbar = view?.FindViewById<Toolbar>(Resource.Id.toolbar);
            swipeRefreshLayout = view?.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            nestedScrollView = view?.FindViewById<NestedScrollView>(Resource.Id.simpleScrollView);
            recyclerView = view?.FindViewById<RecyclerView>(Resource.Id.recyclerview);
            coverNotStartedUnavailableTexView = view?.FindViewById<TextView>(Resource.Id.cover_not_started_unavailable);
            welcomeTextView = view?.FindViewById<TextView>(Resource.Id.fragment_observation_details_welcome);
            detailsMessageTextView = view?.FindViewById<TextView>(Resource.Id.details_message);
            detailsMessageImageView = view?.FindViewById<ImageView>(Resource.Id.details_info);
            coverStatusDescriptionTextView = view?.FindViewById<TextView>(Resource.Id.fragment_observation_details_status_description);
            coverStatusImageView = view?.FindViewById<ImageView>(Resource.Id.fragment_observation_details_status_image);
            onrampHeaderView = view?.FindViewById<View>(Resource.Id.onramp_header_container);
            onrampHeaderTitleTextView = view?.FindViewById<TextView>(Resource.Id.onramp_header_title);
            onrampHeaderBodyTextView = view?.FindViewById<TextView>(Resource.Id.onramp_header_body);

            ScreenName = StringTable.Text025;

            // Must follow the lookups above, because ConfigureToolbar dereferences
            // collapsingToolbar, recyclerView, toolbar, swipeRefreshLayout and
            // memberSelectionSpinner without null checks.
            ConfigureToolbar(savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // These handlers are added here and removed in OnPause, so they fire only while the
            // fragment is resumed.
            nestedScrollView.ScrollChange += OnScroll;
            swipeRefreshLayout.Refresh += OnRefresh;

            // Catches a member list that filled up after ConfigureToolbar stored a pending id but
            // before the CollectionChanged handler below was attached. For example, a pending id
            // of 42 with person 42 now in Members selects that person and clears the pending id.
            lock (observationLock)
            {
                if (memberToSelectOnMemberlistLoaded.HasValue && ViewModel.Members.Any(m => m.PersonId == memberToSelectOnMemberlistLoaded))
                {
                    ViewModel.SelectedPerson = ViewModel.Members.First(m => m.PersonId == memberToSelectOnMemberlistLoaded);
                    memberToSelectOnMemberlistLoaded = null;
                }
            }

            if (toolbar != null)
            {
                toolbar.NavigationClick += OnMenuPressed;
            }

            // Attached after the check above. Changes raised before this point are covered by that
            // check, and later ones by OnMembersCollectionChanged.
            ViewModel.Members.CollectionChanged += OnMembersCollectionChanged;
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            // Removes the same handlers OnResume added, with the same null check on toolbar,
            // before the base pause runs.
            swipeRefreshLayout.Refresh -= OnRefresh;
            if (toolbar != null)
            {
                toolbar.NavigationClick -= OnMenuPressed;
            }

            nestedScrollView.ScrollChange -= OnScroll;

            ViewModel.Members.CollectionChanged -= OnMembersCollectionChanged;

            base.OnPause();
        }

        /// <summary>
        /// Writes the key only when a selected person has an id. Otherwise ConfigureToolbar later
        /// reads the default of -1.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            if (ViewModel.SelectedPerson != null && ViewModel.SelectedPerson.PersonId.HasValue)
            {
                outState.PutLong(MySelectedPersonIdBundle, ViewModel.SelectedPerson.PersonId.Value);
            }

            base.OnSaveInstanceState(outState);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Moves the spinner to the selected person's index in Members. A null person, or one
            // not in Members, gives -1, and the spinner is left where it is.
            AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.SelectedPerson, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    var personIndex = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);

                    if (personIndex > -1)
                    {
                        memberSelectionSpinner.SetSelection(personIndex);
                    }
                }));

            // Opposite direction: each observed ItemSelected-type event re-reads
            // SelectedItemPosition and pushes that member into SelectedPerson. A position of -1
            // clears the selection.
            AddBinding(BindingFactory2.SetBinding(this, () => memberSelectionSpinner.SelectedItemPosition, BindingMode.Default, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(24137))
                .WhenSourceChanges(() =>
                {
                    ViewModel.SelectedPerson = memberSelectionSpinner.SelectedItemPosition > -1 ? ViewModel.Members[memberSelectionSpinner.SelectedItemPosition] : null;
                }));

            // The async lambda is started but not awaited by the binding, so quick busy toggles
            // queue up on the semaphore inside SetBusyState.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.IsBusy, BindingMode.Default, false, false)
                .WhenSourceChanges(async () => await SetBusyState(ViewModel.IsBusy)));

            // The status text and the image below are visible only when
            // ShouldShowHealthSiblingMessaging is true. These two bindings re-evaluate only when
            // IsBusy changes, not when Items or HasClaimsAuthority change.
            AddBinding(BindingFactory.SetBinding(
                this,
                () => ViewModel.IsBusy,
                () => coverStatusDescriptionTextView.Visibility,
                BindingMode.OneWay,
                false,
                false)
                .ConvertSourceToTarget(isBusy => ShouldShowHealthSiblingMessaging(isBusy) ? ViewStates.Visible : ViewStates.Gone));

            AddBinding(BindingFactory.SetBinding(
                this,
                () => ViewModel.IsBusy,
                () => coverStatusImageView.Visibility,
                BindingMode.OneWay,
                false,
                false)
                .ConvertSourceToTarget(isBusy => ShouldShowHealthSiblingMessaging(isBusy) ? ViewStates.Visible : ViewStates.Gone));

            // Only chooses the text: true gives the cover-not-started string, false gives the
            // unavailable string. Visibility is set in SetBusyState and in the authority binding
            // below.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowCoverHasNotStartedYet, () => coverNotStartedUnavailableTexView.Text, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(b =>
                {
                    return GetString(b ? Resource.String.observations_details_observation_count_cover_has_not_started_yet : Resource.String.observations_details_observation_count_unavailable);
                }));

            // The welcome text shows only when HasClaimsAuthority is explicitly false. Both null
            // and true hide it.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.HasClaimsAuthority, () => welcomeTextView.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(visibility =>
                {
                    if (visibility.HasValue && !visibility.Value)
                    {
                        return ViewStates.Visible;
                    }

                    return ViewStates.Gone;
                }));

            // For any value other than true, including null, hides the cover, status and details
            // views. When the value is true, this binding leaves visibility to the other bindings.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.HasClaimsAuthority, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    if (ViewModel.HasClaimsAuthority == true)
                    {
                        return;
                    }

                    coverNotStartedUnavailableTexView.Visibility = ViewStates.Gone;

                    coverStatusDescriptionTextView.Visibility
                    = coverStatusImageView.Visibility
                    = ViewStates.Gone;

                    detailsMessageTextView.Visibility
                    = detailsMessageImageView.Visibility
                    = ViewStates.Gone;
                }));

            // Rebuilds the details text and its clickable spans each time the message type
            // changes.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ServiceSelectionMessageType, BindingMode.Default, MessageType.None, MessageType.None)
                .WhenSourceChanges(() => SetDetailsTextMessage()));

            // None hides the details text and any other type shows it. The icon binding below
            // applies the same rule.
            AddBinding(BindingFactory.SetBinding(
                this,
                () => ViewModel.ServiceSelectionMessageType,
                () => detailsMessageTextView.Visibility,
                BindingMode.OneWay,
                MessageType.None,
                MessageType.None)
                .ConvertSourceToTarget((statusType) =>
                {
                    if (statusType == MessageType.None)
                    {
                        return ViewStates.Gone;
                    }

                    return ViewStates.Visible;
                }));

            AddBinding(BindingFactory.SetBinding(
                this,
                () => ViewModel.ServiceSelectionMessageType,
                () => detailsMessageImageView.Visibility,
                BindingMode.OneWay,
                MessageType.None,
                MessageType.None)
                .ConvertSourceToTarget((statusType) =>
                {
                    if (statusType == MessageType.None)
                    {
                        return ViewStates.Gone;
                    }

                    return ViewStates.Visible;
                }));

            // The footer message is the status description text. Its visibility comes from the
            // IsBusy bindings above.
            AddBinding(BindingFactory.SetBinding(
                this,
                () => ViewModel.FooterMessage,
                () => coverStatusDescriptionTextView.Text,
                BindingMode.OneWay,
                null,
                null));

            // Old spans are cleared first so a previous link cannot survive into new text. The
            // null check then stops work once ReleaseAndroidReferences has nulled the header
            // views.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.HeaderMessage, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    onrampHeaderBodyTextView?.ClearClickableSpans();

                    if (onrampHeaderBodyTextView == null || onrampHeaderTitleTextView == null || onrampHeaderView == null)
                    {
                        return;
                    }

                    onrampHeaderView.Visibility = ViewModel.HeaderMessage == null
                        ? ViewStates.Gone
                        : ViewStates.Visible;

                    if (ViewModel.HeaderMessage != null)
                    {
                        onrampHeaderTitleTextView.Text = ViewModel.HeaderMessage.Title;
                        onrampHeaderBodyTextView.Text = ViewModel.HeaderMessage.Body;

                        // A link is attached only when ClickableLink is non-empty, ClickWeakAction
                        // is non-null and Body contains the link text. Otherwise the body shows as
                        // plain text.
                        if (!string.IsNullOrEmpty(ViewModel.HeaderMessage.ClickableLink))
                        {
                            // Handle Body text not containing clickable link
                            if (ViewModel.HeaderMessage.ClickWeakAction != null)
                            {
                                if (ViewModel.HeaderMessage.Body.Contains(ViewModel.HeaderMessage.ClickableLink))
                                {
                                    // The callback reads HeaderMessage again at click time. If the
                                    // banner was replaced, the current message's action runs; if
                                    // it was cleared, nothing runs.
                                    onrampHeaderBodyTextView.SetClickableText(ViewModel.HeaderMessage.ClickableLink, Resource.Color.blue, () =>
                                    {
                                        if (ViewModel.HeaderMessage != null)
                                        {
                                            ViewModel.HeaderMessage.ClickWeakAction?.Invoke();
                                        }
                                    }, "");
                                }
                            }
                        }
                    }
                }));
        }

        /// <summary>
        /// Each view and the adapter is disposed and then set to null, so later callbacks such as a
        /// queued SetBusyState or the header binding see null and stop.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (nestedScrollView != null)
            {
                nestedScrollView.Dispose();
                nestedScrollView = null;
            }

            if (recyclerView != null)
            {
                // The layout manager is disposed and the adapter detached before the RecyclerView
                // itself is disposed.
                var layoutManger = recyclerView.GetLayoutManager();

                layoutManger?.Dispose();

                recyclerView.SetAdapter(null);
                recyclerView.Dispose();
                recyclerView = null;
            }

            if (adapter != null)
            {
                // The adapter's DataSource is cleared before the adapter is disposed.
                adapter.DataSource = null;
                adapter.Dispose();
                adapter = null;
            }

            if (swipeRefreshLayout != null)
            {
                swipeRefreshLayout.Dispose();
                swipeRefreshLayout = null;
            }

            if (toolbar != null)
            {
                toolbar.Dispose();
                toolbar = null;
            }

            if (collapsingToolbar != null)
            {
                collapsingToolbar.Dispose();
                collapsingToolbar = null;
            }

            if (memberSelectionSpinner != null)
            {
                memberSelectionSpinner.Dispose();
                memberSelectionSpinner = null;
            }

            if (welcomeTextView != null)
            {
                welcomeTextView.Dispose();
                welcomeTextView = null;
            }

            if (detailsMessageTextView != null)
            {
                // Clickable spans are cleared on the two text views that may carry them before
                // disposal.
                detailsMessageTextView.ClearClickableSpans();
                detailsMessageTextView.Dispose();
                detailsMessageTextView = null;
            }

            if (coverNotStartedUnavailableTexView != null)
            {
                coverNotStartedUnavailableTexView.Dispose();
                coverNotStartedUnavailableTexView = null;
            }

            if (coverStatusImageView != null)
            {
                coverStatusImageView.Dispose();
                coverStatusImageView = null;
            }

            if (coverStatusDescriptionTextView != null)
            {
                coverStatusDescriptionTextView.Dispose();
                coverStatusDescriptionTextView = null;
            }

            if (detailsMessageImageView != null)
            {
                detailsMessageImageView.Dispose();
                detailsMessageImageView = null;
            }

            if (onrampHeaderView != null)
            {
                onrampHeaderView.Dispose();
                onrampHeaderView = null;
            }

            if (onrampHeaderTitleTextView != null)
            {
                onrampHeaderTitleTextView.Dispose();
                onrampHeaderTitleTextView = null;
            }

            if (onrampHeaderBodyTextView != null)
            {
                onrampHeaderBodyTextView.ClearClickableSpans();
                onrampHeaderBodyTextView.Dispose();
                onrampHeaderBodyTextView = null;
            }


            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// The toolbar's navigation icon behaves like the system back action for the hosting
        /// activity.
        /// </summary>
        private void OnMenuPressed(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ((Android.App.Activity) Activity)?.OnBackPressed();
        }

        /// <summary>
        /// Spans are cleared first because each case below adds new ones to freshly assigned text.
        /// </summary>
        private void SetDetailsTextMessage()
        {
            detailsMessageTextView.ClearClickableSpans();

            string iHaveAQuestionMessage = GetString(Resource.String.observations_details_i_have_a_question);
            string seeProgramMessage = GetString(Resource.String.observations_details_see_program);

            void SeeProgramClick()
            {
                ViewModel.ShowProductSheetCommand.Execute(null);
            }

            void IHaveAQuestionClick()
            {
                ViewModel.ShowContactUsCommand.Execute(null);
            }

            MessageType statusType = ViewModel.ServiceSelectionMessageType;
            switch (statusType)
            {
                case MessageType.BeforeCurrentCoveredPeriod:
                    var displayTemplate = GetString(Resource.String.observations_details_ServiceSelectionNextPeriodMessage);
                    var nextSelectionDate = ViewModel.ServiceSelectionFeature.NextSelectionDate;
                    // If NextSelectionDate is null, an empty string fills the template's
                    // placeholder instead of a date.
                    var nextSelectionPeriodDate = (nextSelectionDate.HasValue) ? dateTime.Value.FormatDate(nextSelectionDate.Value, DateFormat2.Default) : String.Empty;
                    detailsMessageTextView.Text = string.Format(displayTemplate, nextSelectionPeriodDate);

                    // In each case the link phrases are applied after Text is assigned.
                    detailsMessageTextView.SetClickableText(seeProgramMessage, Resource.Color.blue, SeeProgramClick, "");
                    break;
                case MessageType.FutureUnselected:
                    detailsMessageTextView.Text = GetString(Resource.String.observations_details_ServiceSelectionFutureMessage);

                    detailsMessageTextView.SetClickableText(seeProgramMessage, Resource.Color.blue, SeeProgramClick, "");
                    break;
                case MessageType.FutureSelected:
                    detailsMessageTextView.Text = GetString(Resource.String.observations_details_ServiceSelectionFutureSelectedMessage);
                    detailsMessageTextView.SetClickableText(seeProgramMessage, Resource.Color.blue, SeeProgramClick, "");
                    detailsMessageTextView.SetClickableText(iHaveAQuestionMessage, Resource.Color.blue, IHaveAQuestionClick, "");
                    break;
                case MessageType.FinalPeriodCoveredUnselected:
                    detailsMessageTextView.Text = GetString(Resource.String.observations_details_healthSiblingselectionCurrentMessage);
                    detailsMessageTextView.SetClickableText(seeProgramMessage, Resource.Color.blue, SeeProgramClick, "");
                    detailsMessageTextView.SetClickableText(iHaveAQuestionMessage, Resource.Color.blue, IHaveAQuestionClick, "");
                    break;
                // None, and any type without a case above, clears the text. The visibility binding
                // hides the view for None.
                default:
                    detailsMessageTextView.Text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Besides setting up the toolbar, the list, the refresh indicator and the spinner, this
        /// restores the saved selection. If Members already has entries, the matching person is
        /// selected directly, and a non-matching id is dropped. If Members is empty, the id is
        /// stored as pending.
        /// </summary>
        private void ConfigureToolbar(Bundle savedInstanceState)
        {
            collapsingToolbar.Title = GetString(Resource.String.observations_details_title);

            adapter = new ItemAdapter2(ViewModel);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            recyclerView.SetAdapter(adapter);
            //toolbar
            toolbar.SetNavigationIcon(Resource.Drawable.back);
            toolbar.SetNavigationContentDescription(Resource.String.accessibility_back_content_description);
            //Refresh
            swipeRefreshLayout.SetSize(0);
            // The progress indicator is not scaled and moves between offsets 0 and 100 while
            // appearing.
            swipeRefreshLayout.SetProgressViewOffset(false, 0, 100);
            swipeRefreshLayout.SetColorSchemeResources(Resource.Color.blue);
            //Spinner
            memberSelectionSpinner.Adapter = BindingFactory.GetSpinnerAdapter(ViewModel.Members, GenerateViewForSpinnerHeader, GenerateViewForSpinnerDropDownItem);

            // With no saved state, the pending id keeps its initial value of -1.
            if (savedInstanceState == null)
            {
                return;
            }

            // If the key was never written, this returns -1, and -1 is then stored or searched for
            // like any other id.
            long personId = savedInstanceState.GetLong(MySelectedPersonIdBundle, -1);

            if (ViewModel.Members.Count > 0)
            {
                var person = ViewModel.Members.FirstOrDefault(m => m.PersonId == personId);
                if (person != null)
                {
                    ViewModel.SelectedPerson = person;
                }

                return;
            }

            lock (observationLock)
            {
                memberToSelectOnMemberlistLoaded = personId;
            }
        }

        /// <summary>
        /// Reuses convertView when one is given and otherwise inflates the header layout. The name
        /// is set only if the root view is a TextView; any other root is returned unchanged.
        /// </summary>
        private View GenerateViewForSpinnerHeader(int position, PersonDetails member, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.spinner_header, null);
            }

            if (convertView is TextView textView)
            {
                textView.Text = member.FullName;
            }

            return convertView;
        }

        /// <summary>
        /// Same pattern as the header factory, using the drop-down row layout.
        /// </summary>
        private View GenerateViewForSpinnerDropDownItem(int position, PersonDetails member, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.spinner_drop_down_item, null);
            }

            if (convertView is TextView textView)
            {
                textView.Text = member.FullName;
            }

            return convertView;
        }

        /// <summary>
        /// With claims authority, the refresh command runs. Otherwise the indicator is switched off
        /// at once, because no refresh will run to switch it off.
        /// </summary>
        private void OnRefresh(object sender, EventArgs e)
        {
            if (ViewModel.HasClaimsAuthority == true)
            {
                ViewModel.RefreshDataCommand.Execute(true);
                return;
            }

            swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// The semaphore is held through the 300 ms delay. If busy is followed by not-busy within
        /// 100 ms, the indicator turns on at about 300 ms, then the waiting not-busy call switches
        /// it off right after.
        /// </summary>
        private async Task SetBusyState(bool isBusy)
        {
            await semaphore.WaitAsync();

            try
            {
                // A queued update may run after ReleaseAndroidReferences has nulled the views.
                if (swipeRefreshLayout == null || coverNotStartedUnavailableTexView == null)
                {
                    return;
                }

                if (isBusy)
                {
                    coverNotStartedUnavailableTexView.Visibility = ViewStates.Gone;

                    await Task.Delay(300);

                    // Checked again after the delay, because the views may have been released
                    // while this call was waiting.
                    if (swipeRefreshLayout != null)
                    {
                        swipeRefreshLayout.Refreshing = true;
                    }
                }
                else
                {
                    swipeRefreshLayout.Refreshing = false;

                    // The empty-state text appears only when the view model is empty and
                    // HasClaimsAuthority is true.
                    coverNotStartedUnavailableTexView.Visibility = ViewModel.IsEmpty
                        && ViewModel.HasClaimsAuthority == true
                        ? ViewStates.Visible : ViewStates.Gone;
                }
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Does nothing while the details text is hidden. Otherwise it runs the seen command on
        /// every scroll event in which the text is at least partly on screen, so the command can
        /// run many times.
        /// </summary>
        private void OnScroll(object sender, NestedScrollView.ScrollChangeEventArgs e)
        {
            if (detailsMessageTextView.Visibility == ViewStates.Gone)
            {
                return;
            }

            using (var rect = new Android.Graphics.Rect())
            {
                // Gets view boundaries
                nestedScrollView.GetHitRect(rect);

                // Determines if current view is Visible to the user
                if (detailsMessageTextView.GetLocalVisibleRect(rect))
                {
                    ViewModel.ServiceSelectionMessageSeenCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Applies the pending selection as members arrive. If the id is not yet in Members, it
        /// stays pending and the next change tries again.
        /// </summary>
        private void OnMembersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (observationLock)
            {
                if (!memberToSelectOnMemberlistLoaded.HasValue)
                {
                    return;
                }

                var person = ViewModel.Members.FirstOrDefault(m => m.PersonId == memberToSelectOnMemberlistLoaded);
                if (person != null)
                {
                    ViewModel.SelectedPerson = person;
                    memberToSelectOnMemberlistLoaded = null;
                }
            }
        }

        /// <summary>
        /// True only when not busy, HasClaimsAuthority is true and Items has at least one entry.
        /// For example, not busy with authority but zero items gives false.
        /// </summary>
        private bool ShouldShowHealthSiblingMessaging(bool isBusy)
        {
            if (!isBusy && ViewModel.HasClaimsAuthority == true)
            {
                return ViewModel.Items.Any();
            }

            return false;
        }
    }
}
