/*
 * Runs the communication preferences screen. It shows a recipient spinner, a "subscribe to all
 * marketing topics" switch, and three RecyclerViews for marketing, essential and other topics,
 * each fed from a view model collection. Views are looked up and the spinner adapter is built in
 * OnViewCreated. The three list adapters and the saved scroll and app bar state are set up later,
 * in OnActivityCreated. OnResume and OnPause attach and detach the app bar offset listener, the
 * clickable title span and the collection item-change handlers as a pair. ReleaseAndroidReferences
 * detaches and disposes every view and adapter the fragment holds and nulls its field.
 */
namespace App.Claims
{
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Text.Style;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.Widget;
    using AndroidX.Core.Widget;
    using AndroidX.RecyclerView.Widget;
    using Google.Android.Material.AppBar;
    using Bravavel.Mobile.GarvaRel.Droid;
    using Bravavel.Mobile.GarvaRel.Droid.Helpers;
    using System;
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

    public class CommunicationPreferencesFragment : ViewModelFragment2<CommsPreferencesViewModel>, View.IOnClickListener, AppBarLayout.IOnOffsetChangedListener
    {
        /// <summary>
        /// Bundle keys under which OnSaveInstanceState stores the scroll offset and the app bar
        /// state as ints, and OnActivityCreated reads them back.
        /// </summary>
        private const string BundleKeyScrollPosY = "list.scroll.posY";
        private const string BundleKeyIsCollapsed = "app.bar.state";

        private AppCompatSpinner recipientSpinner;
        private CollapsingToolbarLayout toolbarLayout;
        private AppBarLayout appBarLayout;
        private Toolbar toolbar;
        private MembersSpinnerAdapter<PersonDetails> recipientAdapter;
        private View rootView;
        private RecyclerView marketingRecyclerView;
        private RecyclerView essentialRecyclerView;
        private RecyclerView otherRecyclerView;
        private BindingAdapter<MarketingPreference, RecyclerView.ViewHolder> marketingTemplatedCollectionView;
        private BindingAdapter<CommPrefEssentialSetting, RecyclerView.ViewHolder> essentialTemplatedCollectionView;
        private BindingAdapter<OtherTopicsPreference, CommPrefSummaryView> otherTemplatedCollectionView;
        private Switch marketingTopicsUpdate;
        private TextView viewTitle;
        private TextView viewDescription;
        private Button okButton;
        private NestedScrollView scrollView;
        /// <summary>
        /// Null when the fragment was created without saved state; otherwise the saved vertical
        /// scroll offset, applied again in OnResume.
        /// </summary>
        private int? savedScrollPos;
        /// <summary>
        /// Set by OnOffsetChanged only when the app bar reaches a fully expanded or fully collapsed
        /// position, and persisted as its enum int value.
        /// </summary>
        private CollapseState collapsedState;

        public CommunicationPreferencesFragment()
        {
        }

        public CommunicationPreferencesFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.communication_preferences, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.ScreenName = StringTable.Text066;

            this.toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            this.appBarLayout = view.FindViewById<AppBarLayout>(Resource.Id.appbar);
            this.recipientSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.recipientSpinner);

            // The navigation icon click is routed to OnClick on this fragment, which pops the back
            // stack.
            if (this.toolbar != null)
            {
                this.toolbar.SetNavigationIcon(Resource.Drawable.actionbar_back);
                this.toolbar.SetNavigationContentDescription(Resource.String.ActionbarBack);
                this.toolbar.SetNavigationOnClickListener(this);
            }

            this.toolbarLayout = view.FindViewById<CollapsingToolbarLayout>(Resource.Id.toolbar_layout);

            var root = view.FindViewById<AndroidX.CoordinatorLayout.Widget.CoordinatorLayout>(Resource.Id.group_coordinator_layout);

            if (root != null)
            {
                root.SetFitsSystemWindows(true);
            }

            this.marketingRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.marketingRecyclerView);
            this.essentialRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.essentialRecyclerView);
            this.otherRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.otherRecyclerView);

            this.marketingTopicsUpdate = view.FindViewById<Switch>(Resource.Id.marketingTopicsUpdate);

            this.okButton = view.FindViewById<Button>(Resource.Id.okButton);
            if (this.okButton != null)
            {
                // The OK button runs the view model's OptOutOfClaimsData command; its
                // accessibility text is built as "Ok, <selectable text>." from two string
                // resources.
                BindingFactory2.SetSearchCommand(this.okButton, this.ViewModel.OptOutOfClaimsData);
                this.okButton.ContentDescription = this.GetString(Resource.String.Ok) + AccessibilityHelper.Comma + this.GetString(Resource.String.RecentClaimsRecipientIconSelectable) + AccessibilityHelper.FullStop;
            }

            this.viewTitle = view.FindViewById<TextView>(Resource.Id.label);

            // Used only as the parent passed to Inflate for the spinner item views, with
            // attachToRoot false, so the item is never added to it.
            this.rootView = view.FindViewById<View>(Android.Resource.Id.Content);
            this.scrollView = view.FindViewById<NestedScrollView>(Resource.Id.scrollView);

            // Two view factories for the spinner, one inflating the item layout and the other the
            // selected-item layout. Each reuses convertView when the spinner passes one, and sets
            // the person's FullName only when the inflated root is a TextView.
            this.recipientAdapter = BindingFactory.CreateSpinnerAdapter<PersonDetails>(this.ViewModel.Members, (position, value, convertView) =>
            {
                if (convertView == null)
                {
                    convertView = this.LayoutInflater.Inflate(Resource.Layout.view_recents_claims_spinner_item, (ViewGroup)this.rootView, false);
                }

                if (convertView is TextView textView)
                {
                    textView.Text = value.FullName;
                }

                return convertView;
            }, (position, value, convertView) =>
            {
                if (convertView == null)
                {
                    convertView = this.LayoutInflater.Inflate(Resource.Layout.view_recents_claims_spinner_item_selected, (ViewGroup)this.rootView, false);
                }

                if (convertView is TextView textView)
                {
                    textView.Text = value.FullName;
                }

                return convertView;
            });

            this.recipientSpinner.Adapter = this.recipientAdapter;

            this.viewDescription = view.FindViewById<TextView>(Resource.Id.description);

            // Applies the bold and centred styling to the description text; FormatMessage returns
            // early if the view was not found.
            this.FormatMessage(this.viewDescription);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The list adapters are built here rather than in OnViewCreated, after the view and
            // the Activity are both available; each pairs a creator that inflates a row with a
            // binder that fills it.
            this.marketingTemplatedCollectionView = BindingFactory.CreateRecyclerAdapter<MarketingPreference, RecyclerView.ViewHolder>(
                this.ViewModel.MarketingTopics, this.MarketingBinder, this.MarketingCreator, null);
            this.marketingRecyclerView.HasFixedSize = false;
            this.marketingRecyclerView.SetAdapter(this.marketingTemplatedCollectionView);
            this.marketingRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));

            // One decoration instance is shared by all three lists: a 1dp line in the separator
            // colour, inset 16dp on each side.
            var divider = new LineItemDecoration(
                new Android.Graphics.Color(
                    AndroidX.Core.Content.ContextCompat.GetColor(this.Activity as AndroidX.AppCompat.App.AppCompatActivity, Resource.Color.separator_color)),
                   DisplayExtensions.DpToPixels(1f),
                   DisplayExtensions.DpToPixels(16f),
                   DisplayExtensions.DpToPixels(16f),
                    PopDirection.Up);

            this.marketingRecyclerView.AddItemDecoration(divider);

            this.essentialTemplatedCollectionView = BindingFactory.CreateRecyclerAdapter<CommPrefEssentialSetting, RecyclerView.ViewHolder>(
               this.ViewModel.EssentialTopics, this.EssentialBinder, this.EssentialCreator, null);
            this.essentialRecyclerView.HasFixedSize = false;
            this.essentialRecyclerView.SetAdapter(this.essentialTemplatedCollectionView);
            this.essentialRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));

            this.essentialRecyclerView.AddItemDecoration(divider);

            this.otherTemplatedCollectionView = BindingFactory.CreateRecyclerAdapter<OtherTopicsPreference, CommPrefSummaryView>(
               this.ViewModel.OtherTopics, this.OtherBinder, this.OtherCreator, null);
            this.otherRecyclerView.HasFixedSize = false;
            this.otherRecyclerView.SetAdapter(this.otherTemplatedCollectionView);
            this.otherRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));

            this.otherRecyclerView.AddItemDecoration(divider);

            // Forces the hosting window to fill the screen in both dimensions.
            this.Activity.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            // With no bundle this stays null, so OnResume skips scrolling; with a bundle that
            // lacks the key it becomes 0.
            this.savedScrollPos = savedInstanceState?.GetInt(BundleKeyScrollPosY, 0);
            // No bundle gives Expanded. A bundle without the key yields 0, which casts to
            // Collapsed. Only the Expanded case is applied to the app bar here, without animation.
            this.collapsedState = (CollapseState)(savedInstanceState?.GetInt(BundleKeyIsCollapsed, 0) ?? (int)CollapseState.Expanded);
            if (this.collapsedState == CollapseState.Expanded)
            {
                this.appBarLayout.SetExpanded(true, false);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // savedScrollPos is not cleared after use, so every resume scrolls back to the same
            // restored offset.
            if (this.savedScrollPos != null)
            {
                this.scrollView?.ScrollTo(0, (int)this.savedScrollPos);
            }

            // Registered on resume and removed in OnPause, so the offset listener, the clickable
            // span and both item-change handlers are only active while the fragment is resumed.
            this.appBarLayout.AddOnOffsetChangedListener(this);

            // Makes the title text clickable in grey; tapping it runs
            // FormatCommunicationTextText_OnClick, which executes GoToUpdateContactsCommand.
            TextSpanExtensions.SetClickableText(this.viewTitle, this.GetString(Resource.String.CommunicationText1), Resource.Color.grey_body, this.FormatCommunicationTextText_OnClick, string.Empty);
            this.ViewModel.OtherTopics.ItemPropertyChanged += this.MembersChanged;
            this.ViewModel.MarketingTopics.ItemPropertyChanged += this.MarketingTopicsChanged;
        }

        public override void OnPause()
        {
            // Undoes every registration made in OnResume before the base class pauses.
            this.appBarLayout.RemoveOnOffsetChangedListener(this);
            this.ViewModel.MarketingTopics.ItemPropertyChanged -= this.MarketingTopicsChanged;
            TextSpanExtensions.ClearClickableSpans(this.viewTitle);
            this.ViewModel.OtherTopics.ItemPropertyChanged -= this.MembersChanged;
            base.OnPause();
        }

        public void OnClick(View view)
        {
            // Used by the toolbar navigation icon; pops this fragment immediately, and does
            // nothing if there is no Activity.
            this.Activity?.SupportFragmentManager?.PopBackStackImmediate();
        }

        public void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset)
        {
            // An offset of 0 means fully expanded, and a magnitude of at least TotalScrollRange
            // means fully collapsed. With a range of 300, -300 collapses and shows the title,
            // while -150 changes nothing, so the state keeps its last extreme.
            if (verticalOffset == 0)
            {
                // Expanded
                this.collapsedState = CollapseState.Expanded;
                this.toolbarLayout.Title = string.Empty;
            }
            else if (Math.Abs(verticalOffset) >= appBarLayout.TotalScrollRange)
            {
                this.collapsedState = CollapseState.Collapsed;

                // Collapsed 
                this.toolbarLayout.Title = this.GetString(Resource.String.communication_preferences_title);
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Stores the live scroll offset and the last recorded app bar state for
            // OnActivityCreated to restore.
            outState.PutInt(BundleKeyScrollPosY, this.scrollView.ScrollY);
            outState.PutInt(BundleKeyIsCollapsed, (int)this.collapsedState);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Two-way binding between the switch and IsSubscribedToAllMarketingTopics; view-side
            // changes are picked up through the switch's CheckedChange event.
            this.RegisterBinding(BindingFactory2.CreateBinding<bool, bool>(this, () => this.ViewModel.IsSubscribedToAllMarketingTopics, () => this.marketingTopicsUpdate.Checked, BindingMode.TwoWay, false, false).Event<CompoundButton.CheckedChangeEventArgs>("CheckedChange"));
            // When the view model's SelectedPerson changes, the spinner is moved to that person's
            // index.
            this.RegisterBinding(BindingFactory2.CreatePropertyBinding<PersonDetails>(this, () => this.ViewModel.SelectedPerson, BindingMode.Default, null, null).WhenChanged(this.RecipientSpinnerSelectionChanged));
            // When the spinner raises ItemSelected, the person at the new position is written back
            // to SelectedPerson. The two bindings therefore form a round trip that writes back the
            // same person.
            this.RegisterBinding(BindingFactory2.CreatePropertyBinding<int>(this, () => this.recipientSpinner.SelectedItemPosition, BindingMode.Default, 0, 0).SourceEvent<AdapterView.ItemSelectedEventArgs>("ItemSelected").WhenChanged(this.RecipientSpinnerIndexChanged));
            // Shows the description only while ShowAuthorityMessage is true, collapsing it to Gone
            // otherwise.
            this.RegisterBinding(BindingFactory2.CreateBinding<bool, ViewStates>(this, () => this.ViewModel.ShowAuthorityMessage, () => this.viewDescription.Visibility, BindingMode.OneWay, false, false).ConvertSourceToTarget((b) =>
            {
                if (b)
                {
                    return ViewStates.Visible;
                }
                else
                {
                    return ViewStates.Gone;
                }
            }));
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // Each RecyclerView is detached from its adapter before it is disposed. The adapters
            // then get their DataSource cleared before disposal. Fields are nulled so later
            // null-conditional calls see nothing to act on.
            if (this.marketingRecyclerView != null)
            {
                this.marketingRecyclerView.SetAdapter(null);
                this.marketingRecyclerView.Dispose();
                this.marketingRecyclerView = null;
            }

            if (this.essentialRecyclerView != null)
            {
                this.essentialRecyclerView.SetAdapter(null);
                this.essentialRecyclerView.Dispose();
                this.essentialRecyclerView = null;
            }

            if (this.otherRecyclerView != null)
            {
                this.otherRecyclerView.SetAdapter(null);
                this.otherRecyclerView.Dispose();
                this.otherRecyclerView = null;
            }

            if (this.marketingTemplatedCollectionView != null)
            {
                this.marketingTemplatedCollectionView.DataSource = null;
                this.marketingTemplatedCollectionView.Dispose();
                this.marketingTemplatedCollectionView = null;
            }

            if (this.essentialTemplatedCollectionView != null)
            {
                this.essentialTemplatedCollectionView.DataSource = null;
                this.essentialTemplatedCollectionView.Dispose();
                this.essentialTemplatedCollectionView = null;
            }

            if (this.otherTemplatedCollectionView != null)
            {
                this.otherTemplatedCollectionView.DataSource = null;
                this.otherTemplatedCollectionView.Dispose();
                this.otherTemplatedCollectionView = null;
            }

            this.marketingTopicsUpdate?.Dispose();
            this.marketingTopicsUpdate = null;

            this.toolbar?.Dispose();
            this.toolbar = null;

            this.recipientSpinner?.Dispose();
            this.recipientSpinner = null;

            this.toolbarLayout?.Dispose();
            this.toolbarLayout = null;

            this.appBarLayout?.Dispose();
            this.appBarLayout = null;

            this.rootView?.Dispose();
            this.rootView = null;

            this.okButton?.Dispose();
            this.okButton = null;

            if (this.recipientAdapter != null)
            {
                // Clearing ViewFactory drops the two lambdas from OnViewCreated, which capture
                // this fragment.
                this.recipientAdapter.ViewFactory = null;
                this.recipientAdapter.Dispose();
                this.recipientAdapter = null;
            }

            this.scrollView?.Dispose();
            this.scrollView = null;

            this.viewTitle?.Dispose();
            this.viewTitle = null;

            this.viewDescription?.Dispose();
            this.viewDescription = null;
        }

        /// <summary>
        /// Applies bold to the first subText.Length characters of the main message and centres the
        /// whole message. This relies on the authorised-contacts text being no longer than the main
        /// message, otherwise SetSpan throws. For example, a 20-character subText bolds characters
        /// 0 to 19 of mainText.
        /// </summary>
        private void FormatMessage(TextView view)
        {
            if (view == null)
            {
                return;
            }

            var mainText = this.GetString(Resource.String.CommunicationPreferencesMessage);
            var subText = this.GetString(Resource.String.authorised_contacts);
            var alignmentSpan = new AlignmentSpanStandard(Layout.Alignment.AlignCenter);
            var styleSpan = new StyleSpan(TypefaceStyle.Bold);
            var styledText = new SpannableString(mainText);
            styledText.SetSpan(styleSpan, 0, subText.Length, SpanTypes.ExclusiveExclusive);
            styledText.SetSpan(alignmentSpan, 0, mainText.Length, SpanTypes.ExclusiveExclusive);

            view.TextFormatted = styledText;
        }

        /// <summary>
        /// Every marketing row is wrapped in an ItemViewHolder2 whose Tapped callback toggles that
        /// row's subscription.
        /// </summary>
        private RecyclerView.ViewHolder MarketingCreator(ViewGroup parent, int position)
        {
            var inflater = LayoutInflater.From(parent.Context);
            return new ItemViewHolder2(inflater?.Inflate(Resource.Layout.marketing_topic_cell, parent, false))
            {
                Tapped = this.CommunicationPreferencesViewOnMarketingClicked,
            };
        }

        /// <summary>
        /// The checkmark is shown or hidden through Alpha, 1 or 0, so the row layout keeps the same
        /// space whether subscribed or not.
        /// </summary>
        private void MarketingBinder(RecyclerView.ViewHolder holder, MarketingPreference value, int position)
        {
            if (!(holder is ItemViewHolder2 genericHolder))
            {
                return;
            }

            genericHolder.FindViewByIdCached<TextView>(Resource.Id.title).Text = value.Title;
            genericHolder.FindViewByIdCached<TextView>(Resource.Id.description).Text = value.Description;
            genericHolder.FindViewByIdCached<ImageView>(Resource.Id.checkMarkImageView).Alpha = value.IsSubscribed ? 1F : 0F;
        }

        /// <summary>
        /// Flips IsSubscribed on the view model item at the tapped position and updates the tapped
        /// row's checkmark directly. If the item raises a property change while the fragment is
        /// resumed, MarketingTopicsChanged also rebinds that row.
        /// </summary>
        private void CommunicationPreferencesViewOnMarketingClicked(int position, View itemView)
        {
            var topic = this.ViewModel.MarketingTopics[position];
            var newStatus = !topic.IsSubscribed;
            this.ViewModel.MarketingTopics[position].IsSubscribed = newStatus;
            var checkMarkImageView = itemView.FindViewById<ImageView>(Resource.Id.checkMarkImageView);
            if (checkMarkImageView != null)
            {
                checkMarkImageView.Alpha = newStatus ? 1F : 0F;
            }
        }

        private RecyclerView.ViewHolder EssentialCreator(ViewGroup parent, int position)
        {
            var inflater = LayoutInflater.From(parent.Context);

            return new ItemViewHolder2(inflater?.Inflate(Resource.Layout.essential_or_other_topic_cell, parent, false))
            {
                Tapped = this.OnEssentialTopicClicked,
            };
        }

        /// <summary>
        /// Rows whose Value is null hide the value field, with Invisible so it keeps its space, and
        /// show the unsubscribed label instead. Nothing is bound unless all three text views are
        /// found.
        /// </summary>
        private void EssentialBinder(RecyclerView.ViewHolder holder, CommPrefEssentialSetting value, int position)
        {
            if (!(holder is ItemViewHolder2 genericHolder))
            {
                return;
            }

            var titleField = genericHolder.FindViewByIdCached<TextView>(Resource.Id.title);
            var valueField = genericHolder.FindViewByIdCached<TextView>(Resource.Id.value);
            var unsubscribedText = genericHolder.FindViewByIdCached<TextView>(Resource.Id.unsubscribed);
            if (titleField != null && valueField != null && unsubscribedText != null)
            {
                valueField.Visibility = value.Value != null ? ViewStates.Visible : ViewStates.Invisible;
                unsubscribedText.Visibility = value.Value != null ? ViewStates.Invisible : ViewStates.Visible;
                titleField.Text = value.Title;
                valueField.Text = value.Value.ToString();
            }
        }

        /// <summary>
        /// Essential rows do not toggle in place; they pass the tapped topic to
        /// GoToEssentialTopicCommand.
        /// </summary>
        private void OnEssentialTopicClicked(int position, View view)
        {
            var topic = this.ViewModel.EssentialTopics[position];
            this.ViewModel.GoToEssentialTopicCommand.Execute(topic);
        }

        /// <summary>
        /// Other-topic rows reuse the essential row layout but are wrapped in CommPrefSummaryView,
        /// which is bound by setting its Option.
        /// </summary>
        private CommPrefSummaryView OtherCreator(ViewGroup parent, int position)
        {
            var inflater = LayoutInflater.From(parent.Context);

            return new CommPrefSummaryView(inflater?.Inflate(Resource.Layout.essential_or_other_topic_cell, parent, false))
            {
                ClickAction = this.OnOtherTopicInvoked,
            };
        }

        private void OtherBinder(CommPrefSummaryView holder, OtherTopicsPreference value, int position)
        {
            holder.Option = value;
        }

        /// <summary>
        /// Passes the tapped other topic to GoToOtherTopicCommand.
        /// </summary>
        private void OnOtherTopicInvoked(int position, View view)
        {
            var topic = this.ViewModel.OtherTopics[position];
            this.ViewModel.GoToOtherTopicCommand.Execute(topic);
        }

        /// <summary>
        /// Refreshes only the marketing row whose item raised the property change, using the index
        /// carried in the event.
        /// </summary>
        private void MarketingTopicsChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            this.marketingTemplatedCollectionView.NotifyItemChanged(e.ItemIndex);
        }

        /// <summary>
        /// Any property change on any other-topic item redraws that whole list. The
        /// null-conditional covers the adapter having already been released.
        /// </summary>
        private void MembersChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            this.otherTemplatedCollectionView?.NotifyDataSetChanged();
        }

        private void FormatCommunicationTextText_OnClick()
        {
            this.ViewModel.GoToUpdateContactsCommand.Execute(null);
        }

        /// <summary>
        /// IndexOf returns -1 when SelectedPerson is null or not in Members, and in that case the
        /// spinner keeps its current selection.
        /// </summary>
        private void RecipientSpinnerSelectionChanged()
        {
            var index = this.ViewModel.Members.IndexOf(this.ViewModel.SelectedPerson);

            if (index > -1)
            {
                this.recipientSpinner.SetSelection(index);
            }
        }

        /// <summary>
        /// ElementAtOrDefault yields null for a position outside Members, including the spinner's
        /// -1 "no selection" position, so SelectedPerson becomes null rather than throwing.
        /// </summary>
        private void RecipientSpinnerIndexChanged()
        {
            this.ViewModel.SelectedPerson = this.ViewModel.Members.ElementAtOrDefault(this.recipientSpinner.SelectedItemPosition);
        }

        /// <summary>
        /// Persisted through the bundle as ints, with Collapsed as 0 and Expanded as 1.
        /// </summary>
        private enum CollapseState
        {
            Collapsed,
            Expanded,
        }
    }
}
