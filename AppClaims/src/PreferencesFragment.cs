/*
 * Shows the communication-preferences screen: a member spinner, three recycler lists for
 * marketing, essential and other topics, an all-marketing switch, an opt-out button and a
 * collapsing app bar. OnViewCreated looks up the views and binds the spinner and button.
 * OnActivityCreated, which needs those lookups to have run, attaches the list adapters and
 * restores the app bar state and scroll offset. OnResume and OnPause add and remove the same
 * listeners in pairs. AttachBindings links view-model properties to widgets, OnSaveInstanceState
 * writes the app bar state and scroll offset to the bundle, and ReleaseAndroidReferences detaches
 * and disposes everything and nulls the fields.
 */
using System;
using System.Linq;

using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Widget;

using Color = Android.Graphics.Color;
using AndroidX.Fragment.App;
using TypefaceStyle = Android.Graphics.TypefaceStyle;

using AView = Android.Views.View;
using ALayoutInflater = Android.Views.LayoutInflater;
using AImageView = Android.Widget.ImageView;
using ASwitch = Android.Widget.Switch;
using ATextView = Android.Widget.TextView;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AViewGroup = Android.Views.ViewGroup;
using AStyleSpanStandard = Android.Text.Style.AlignmentSpanStandard;
using ABundle = Android.OS.Bundle;
using AStyleSpan = Android.Text.Style.StyleSpan;
using ASpannableString = Android.Text.SpannableString;
using ASpanTypes = Android.Text.SpanTypes;
using AAlignment = Android.Text.Layout.Alignment;
using APaint = Android.Graphics.Paint;
using ACanvas = Android.Graphics.Canvas;
using ARect = Android.Graphics.Rect;
using AViewStates = Android.Views.ViewStates;
using Android.Runtime;
using Android.Views;
using Android.OS;
using Android.Util;
using System.ComponentModel;
using Google.Android.Material.AppBar;
using AndroidX.CoordinatorLayout.Widget;
using ADialog = Android.App.Dialog;
using Google.Android.Material.FloatingActionButton;
using Android.Content;

namespace App.Claims
{
    /// <summary>
    /// Registers itself as the toolbar's navigation click listener and as the app bar's offset
    /// listener, so OnClick and OnOffsetChanged are driven by those two widgets.
    /// </summary>
    public class PreferencesFragment : BaseFragment<CommsPreferencesViewModel>, AView.IOnClickListener, Google.Android.Material.AppBar.AppBarLayout.IOnOffsetChangedListener
    {
        /// <summary>
        /// Saved to the bundle as an int, so the cast on restore depends on this declaration order:
        /// Collapsed is 0 and Expanded is 1.
        /// </summary>
        private enum AppBarState
        {
            Collapsed,
            Expanded
        }

        /// <summary>
        /// Bundle keys for the two values written in OnSaveInstanceState and read back in
        /// OnActivityCreated.
        /// </summary>
        static readonly string ScrollPositionKey     = "list.scroll.posY";
        static readonly string AppBarStateKey        = "app.bar.state";

        AppCompatSpinner         memberSpinner;
        CollapsingToolbarLayout  collapsingToolbar;
        AppBarLayout             appBar;
        Toolbar                  toolbar;
        RecyclerView             marketingTopicsList;
        RecyclerView             essentialTopicsList;
        RecyclerView             otherTopicsList;
        View                     contentView;
        ASwitch                  allMarketingSwitch;
        ATextView                updateContactsTextView;
        ATextView                authorityMessageTextView;
        AButton                  optOutButton;
        NestedScrollView         scrollView;

        ManagedList<PersonDetails>   membersAdapter;
        BindingRecyclerAdapter<MarketingPreference, RecyclerView.ViewHolder> marketingTopicsAdapter;
        BindingRecyclerAdapter<CommPrefEssentialSetting, RecyclerView.ViewHolder> essentialTopicsAdapter;
        BindingRecyclerAdapter<OtherTopicsPreference, CommPrefSummaryView>            otherTopicsAdapter;

        /// <summary>
        /// Null means there is no offset to restore. It is set in OnActivityCreated and read in
        /// OnResume.
        /// </summary>
        int? savedScrollPosition = null;
        /// <summary>
        /// Updated by OnOffsetChanged only when the bar is fully expanded or fully collapsed, and
        /// saved in OnSaveInstanceState.
        /// </summary>
        AppBarState appBarState = AppBarState.Collapsed;

        public PreferencesFragment() { }
        public PreferencesFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        #region - Android events -

        public override View OnCreateView(ALayoutInflater inflater, AViewGroup container, ABundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.SettingsCommPrefsFragment , container, false);
        }

        public override void OnViewCreated(AView rootView, ABundle savedInstanceState)
        {
            base.OnViewCreated(rootView, savedInstanceState);

            ScreenName = StringTable2.Text065;

            appBar = rootView.FindViewById<AppBarLayout>(Resource.Id.appbar);
            memberSpinner = rootView.FindViewById<AppCompatSpinner>(Resource.Id.member_spinner);
            toolbar = rootView.FindViewById<Toolbar>(Resource.Id.app_toolbar);

            // Clicking the navigation icon calls OnClick on this fragment, which pops the back
            // stack.
            toolbar?.SetNavigationIcon(Resource.Drawable.ic_back);
            toolbar?.SetNavigationContentDescription(2131951708);
            toolbar?.SetNavigationOnClickListener(this);

            collapsingToolbar = rootView.FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar);

            AView view = rootView.FindViewById<CoordinatorLayout>(Resource.Id.coordinator_layout);
            // Makes the coordinator layout apply the system window insets.
            view?.SetFitsSystemWindows(true);

            marketingTopicsList = rootView.FindViewById<RecyclerView>(Resource.Id.marketing_recycler_view);

            allMarketingSwitch = rootView.FindViewById<ASwitch>(Resource.Id.all_marketing_switch);            
            essentialTopicsList = rootView.FindViewById<RecyclerView>(Resource.Id.essential_recycler_view);
            optOutButton = rootView.FindViewById<AButton>(Resource.Id.opt_out_claims_button);
            otherTopicsList = rootView.FindViewById<RecyclerView>(Resource.Id.other_recycler_view);

            // The command binding sends button clicks to ViewModel.OptOutOfClaimsData. The
            // accessibility description joins two string resources.
            if (optOutButton is not null) {
                BindingFactory.SetCommand(optOutButton, ViewModel.OptOutOfClaimsData);
                optOutButton.ContentDescription = $"{GetString(2131952029)}. {GetString(2131952027)}.;";
            }
            
            updateContactsTextView            = rootView.FindViewById<ATextView>(Resource.Id.marketing_topics_header_description);
            authorityMessageTextView            = rootView.FindViewById<ATextView>(Resource.Id.authority_text);
            contentView            = rootView.FindViewById<View>(Android.Resource.Id.Content);
            // GetMemberView draws the closed spinner and GetMemberDropDownView draws each
            // open-list row, both fed from ViewModel.Members.
            membersAdapter            = BindingExtensions.BindItemsObservable<PersonDetails>(ViewModel.Members,          GetMemberView, GetMemberDropDownView);
            memberSpinner.Adapter = membersAdapter;

            // Runs once per view creation. Whether the text is shown is set separately by the
            // ShowAuthorityMessage binding.
            FormatAuthorityMessage(authorityMessageTextView);

            // Needed by OnResume to restore the offset and by OnSaveInstanceState to read ScrollY.
            scrollView            = rootView.FindViewById<NestedScrollView>(Resource.Id.nested_scroll);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Each list gets its own layout manager, because a layout manager can belong to only
            // one RecyclerView.
            marketingTopicsList.SetLayoutManager(new LinearLayoutManager(Activity));
            // Fixed size is off because row heights depend on each item's text.
            marketingTopicsList.HasFixedSize = false;

            essentialTopicsList.SetLayoutManager(new LinearLayoutManager(Activity));
            essentialTopicsList.HasFixedSize = false;

            otherTopicsList.SetLayoutManager(new LinearLayoutManager(Activity));
            otherTopicsList.HasFixedSize = false;

            // Each adapter draws from a view-model collection, using its Create callback to build
            // holders and its Bind callback to fill them.
            marketingTopicsAdapter            = BindingExtensions.BindRecyclerView<MarketingPreference, RecyclerView.ViewHolder>(ViewModel.MarketingTopics,   BindMarketingTopic, CreateMarketingTopicViewHolder, null);
            essentialTopicsAdapter            = BindingExtensions.BindRecyclerView<CommPrefEssentialSetting, RecyclerView.ViewHolder>(ViewModel.EssentialTopics,  BindEssentialTopic, CreateEssentialTopicViewHolder, null);
            otherTopicsAdapter            = BindingExtensions.BindRecyclerView<OtherTopicsPreference, CommPrefSummaryView>(ViewModel.OtherTopics,         BindOtherTopic, CreateOtherTopicViewHolder, null);            
            marketingTopicsList.SetAdapter(marketingTopicsAdapter);
            essentialTopicsList.SetAdapter(essentialTopicsAdapter);
            otherTopicsList.SetAdapter(otherTopicsAdapter);

            // ----- Dividers

            AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration itemDecor = null;
            // One decoration instance is shared by all three lists: a 1dp divider with 16dp values
            // on each side, converted to pixels for the current density.
            itemDecor = new ItemSpacingDecoration(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity as AndroidX.AppCompat.App.AppCompatActivity, 2131100724)), DensityExtensions.ToPixels(1f), DensityExtensions.ToPixels(16f), DensityExtensions.ToPixels(16f), AnimationTarget.Enter);

            marketingTopicsList.AddItemDecoration(itemDecor);
            essentialTopicsList.AddItemDecoration(itemDecor);
            otherTopicsList.AddItemDecoration(itemDecor);

            // On first creation the bundle is null, so no offset is restored. With a bundle,
            // GetInt gives the stored ScrollY, or 0 if the key is missing.
            savedScrollPosition = savedInstanceState?.GetInt(ScrollPositionKey) ?? null;
            // A first creation starts Expanded. On re-creation the stored int is cast back: 1
            // gives Expanded, and a missing key gives 0, which is Collapsed.
            appBarState = savedInstanceState is null ? AppBarState.Expanded : (AppBarState)savedInstanceState.GetInt(AppBarStateKey);

            if (appBarState == AppBarState.Expanded) {
                // Expands without animation, so a restored screen appears already open. The
                // Collapsed state is not applied here.
                appBar.SetExpanded(true, false);
            }

            // Stretches the hosting window to full width and height.
            Activity.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        }

        public override void OnResume()
        {
            base.OnResume();

            // The value is never cleared after use, so every resume of this view instance scrolls
            // back to the same offset.
            if( savedScrollPosition.HasValue ) {
                scrollView?.ScrollTo(0, savedScrollPosition.Value);
            }

            // Added here and removed in OnPause. Adding it again without removing it would deliver
            // each offset change twice.
            appBar.AddOnOffsetChangedListener(this);

            // Colours part of the update-contacts text and makes it clickable, calling
            // OnUpdateContactsClicked. The clickable spans are stripped again in OnPause.
            SpannableTextExtensions.ApplyColorResourceToText(updateContactsTextView, GetString(2131952076), 2131099733, OnUpdateContactsClicked);                        
            
            // Subscribed while resumed and unsubscribed in OnPause, so item changes refresh rows
            // only while the fragment is in the foreground.
            ViewModel.MarketingTopics.ItemPropertyChanged += OnMarketingTopicChanged;
            ViewModel.OtherTopics.ItemPropertyChanged     += OnOtherTopicChanged;
        }

        public override void OnPause()
        {
            // Undoes each OnResume registration before base.OnPause runs.
            appBar.RemoveOnOffsetChangedListener ( this );
            SpannableTextExtensions.RemoveClickableSpans(updateContactsTextView);

            ViewModel.MarketingTopics.ItemPropertyChanged -= OnMarketingTopicChanged;
            ViewModel.OtherTopics.ItemPropertyChanged -= OnOtherTopicChanged;

            base.OnPause();            
        }

        #endregion

        #region - IOnClickListener Interface methods -

        public void OnClick(View view)
        {
            // Activity is null-checked, so a click arriving after detach does nothing.
            Activity?.SupportFragmentManager?.PopBackStackImmediate();
        }

        #endregion

        #region - OnOffsetChangedListener Interface methods -

        /// <summary>
        /// An offset of 0 means fully expanded, so the title is cleared. When |offset| reaches
        /// TotalScrollRange the bar is fully collapsed and gets a title. For example, with a range
        /// of 300, an offset of -300 sets Collapsed and -150 leaves the state and title unchanged.
        /// </summary>
        public void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset)
        {            
            if (verticalOffset == 0)
            {
                appBarState = AppBarState.Expanded;
                collapsingToolbar.Title = string.Empty;
            }
            else if (Math.Abs(verticalOffset) >= appBarLayout.TotalScrollRange)
            {
                appBarState = AppBarState.Collapsed;                
                collapsingToolbar.Title = GetString(2131953435);
            }
        }

        #endregion

        public override void OnSaveInstanceState(ABundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt ( AppBarStateKey, (int)appBarState );
            // scrollView is not null-checked here, unlike in OnResume.
            outState.PutInt ( ScrollPositionKey, scrollView.ScrollY );
        }

        protected override void AttachBindings()
        {
            // Bindings are passed to RegisterBinding, so the base class holds them.
            base.AttachBindings();
            
            // Ties IsSubscribedToAllMarketingTopics to the switch's Checked state. Changes the
            // user makes are picked up through the switch's CheckedChange event.
            this.RegisterBinding(this.SetBinding(
                                () => ViewModel.IsSubscribedToAllMarketingTopics,
                                () => allMarketingSwitch.Checked,
                                ListStyle.Fourth, false, false)
                                .ObserveTargetEvent<Android.Widget.CompoundButton.CheckedChangeEventArgs>("CheckedChange") );

            // When SelectedPerson changes, the spinner moves to that person's index in Members. An
            // index of -1, when the person is not in the list, leaves the spinner as it was.
            this.RegisterBinding(this.SetSourceBinding( () => ViewModel.SelectedPerson, ListStyle.First, null, null ).WhenSourceChanges(() => {
                    int index = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);
                    if (index > -1) {
                        memberSpinner.SetSelection(index);
                    }
                }));
            
            // True shows the message. False sets Gone, which also removes the space it takes up.
            this.RegisterBinding(this.SetBinding(() => ViewModel.ShowAuthorityMessage, () => authorityMessageTextView.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(x => x ? ViewStates.Visible : ViewStates.Gone));
            
            // A spinner selection writes the matching member into SelectedPerson.
            // ElementAtOrDefault gives null for a position outside Members, for example -1 when
            // nothing is selected.
            this.RegisterBinding(this.SetSourceBinding( () => memberSpinner.SelectedItemPosition, ListStyle.First, 0, 0).ObserveSourceEvent<Android.Widget.AdapterView.ItemSelectedEventArgs>("ItemSelected")
                .WhenSourceChanges( () => {
                    ViewModel.SelectedPerson = ViewModel.Members.ElementAtOrDefault(memberSpinner.SelectedItemPosition);
                }));
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each list's adapter is detached before the list is disposed. Each adapter's
            // DataSource is nulled before disposal to cut its link to the view-model collection.
            // Every field is then nulled, so a second call skips the work.
            base.ReleaseAndroidReferences();

            if (marketingTopicsList is not null) {
                marketingTopicsList.SetAdapter(null);
                marketingTopicsList.Dispose();
                marketingTopicsList = null;
            }

            if (essentialTopicsList is not null) {
                essentialTopicsList.SetAdapter(null);
                essentialTopicsList.Dispose();
                essentialTopicsList = null;
            }

            if (otherTopicsList is not null) {
                otherTopicsList.SetAdapter(null);
                otherTopicsList.Dispose();
                otherTopicsList = null;
            }

            if (marketingTopicsAdapter is not null) {
                marketingTopicsAdapter.DataSource = null;
                marketingTopicsAdapter.Dispose();
                marketingTopicsAdapter = null;
            }

            if (essentialTopicsAdapter is not null) {
                essentialTopicsAdapter.DataSource = null;
                essentialTopicsAdapter.Dispose();
                essentialTopicsAdapter = null;
            }

            if (otherTopicsAdapter is not null) {
                otherTopicsAdapter.DataSource = null;
                otherTopicsAdapter.Dispose();
                otherTopicsAdapter = null;
            }

            // The null-conditional calls cover views that were never found or were already
            // released.
            allMarketingSwitch?.Dispose();
            allMarketingSwitch = null;

            toolbar?.Dispose();
            toolbar = null;

            memberSpinner?.Dispose();
            memberSpinner = null;

            collapsingToolbar?.Dispose();
            collapsingToolbar = null;

            appBar?.Dispose();
            appBar = null;

            contentView?.Dispose();
            contentView = null;

            optOutButton?.Dispose();
            optOutButton = null;

            if (membersAdapter is not null) {
                membersAdapter.DataSource = null;
                membersAdapter.Dispose();
                membersAdapter = null;
            }

            scrollView?.Dispose();
            scrollView = null;

            updateContactsTextView?.Dispose();
            updateContactsTextView = null;

            authorityMessageTextView?.Dispose();
            authorityMessageTextView = null;
        }

        /// <summary>
        /// Builds rows from the marketing item layout. Each holder sends its clicks to
        /// OnMarketingTopicClicked.
        /// </summary>
        RecyclerView.ViewHolder CreateMarketingTopicViewHolder(AViewGroup parent, int viewType)
        {
            var layoutInflator  = ALayoutInflater.From(parent.Context);
            var view            = layoutInflator?.Inflate(Resource.Layout.MarketingCommunicationItem, parent, false);
            return new ChoiceViewHolder(view) { ClickAction = OnMarketingTopicClicked };
        }

        void BindMarketingTopic(RecyclerView.ViewHolder holder, MarketingPreference item, int position)
        {
            // Holders of any other type are left unbound.
            if (holder is not ChoiceViewHolder myViewHolder)
                return;

            ATextView titleTextView         = myViewHolder.GetView<ATextView>(Resource.Id.item_title);
            titleTextView.Text              = item.Title;

            ATextView descriptionTextView   = myViewHolder.GetView<ATextView>(Resource.Id.item_description);
            descriptionTextView.Text        = item.Description;

            AImageView checkImageView       = myViewHolder.GetView<AImageView>(Resource.Id.selected_image);
            // Alpha is used instead of visibility, so the check image keeps its layout space
            // whether the topic is on or off.
            checkImageView.Alpha            = item.IsSubscribed ? 1 : 0;
        }

        /// <summary>
        /// Flips the topic's subscription in the view model and updates the row's check image
        /// directly. For example, false becomes true and the alpha is set to 1.
        /// </summary>
        void OnMarketingTopicClicked(int position, AView itemView )
        {
            var topicData                       = ViewModel.MarketingTopics[position];
            bool isSubscribed                     = !topicData.IsSubscribed;

            ViewModel.MarketingTopics[position].IsSubscribed = isSubscribed;

            AImageView checkView                = itemView.FindViewById<AImageView>(Resource.Id.selected_image);
            if (checkView is not null)
            {
                checkView.Alpha                 = isSubscribed ? 1 : 0;
            }
        }

        /// <summary>
        /// Essential rows do not toggle in place. A click only forwards the item to the view-model
        /// command.
        /// </summary>
        RecyclerView.ViewHolder CreateEssentialTopicViewHolder(AViewGroup parent, int viewType)
        {            
            var layoutInflator  = ALayoutInflater.From(parent.Context);
            var view            = layoutInflator?.Inflate(Resource.Layout.EssentialCommunicationItem, parent, false);
            return new ChoiceViewHolder(view) { ClickAction = OnEssentialTopicClicked };
        }

        void BindEssentialTopic(RecyclerView.ViewHolder holder, CommPrefEssentialSetting item, int position)
        {
            if (holder is not ChoiceViewHolder myViewHolder)
                return;

            ATextView titleTextView     = myViewHolder.GetView<ATextView>(Resource.Id.item_title);
            ATextView valueTextView     = myViewHolder.GetView<ATextView>(Resource.Id.no_preference_set_error);
            ATextView switchTextView    = myViewHolder.GetView<ATextView>(Resource.Id.item_method_selected);
            
            // Binds only when all three text views exist in the layout.
            if (titleTextView is not null && valueTextView is not null && switchTextView is not null) {
                // A null Value shows the no-preference text and hides the method text. Invisible
                // is used here rather than Gone, so both views keep their space.
                valueTextView.Visibility = item.Value == null ? AViewStates.Visible : AViewStates.Invisible;

                switchTextView.Visibility = item.Value == null ? AViewStates.Invisible : AViewStates.Visible;

                titleTextView.Text          = item.Title;
                switchTextView.Text         = item.Value.ToString();
            }
        }

        void OnEssentialTopicClicked(int position, AView itemView)
        {
            var topicData = ViewModel.EssentialTopics[position];
            // Passes the item at the clicked position to GoToEssentialTopicCommand.
            ViewModel.GoToEssentialTopicCommand.Execute(topicData);
        }

        /// <summary>
        /// Reuses the essential item layout, but wraps it in CommPrefSummaryView, which is bound
        /// through its Option property.
        /// </summary>
        CommPrefSummaryView CreateOtherTopicViewHolder(AViewGroup parent, int viewType) {
            var layoutInflator  = ALayoutInflater.From(parent.Context);
            var view            = layoutInflator?.Inflate(Resource.Layout.EssentialCommunicationItem, parent, false);
            return new CommPrefSummaryView(view) { ClickAction = OnOtherTopicClicked };            
        }

        void BindOtherTopic(CommPrefSummaryView holder, OtherTopicsPreference item, int position)
        {
            holder.Option = item;
        }

        void OnOtherTopicClicked(int position, AView itemView)
        {
            OtherTopicsPreference topic = ViewModel.OtherTopics[position];
            ViewModel.GoToOtherTopicCommand.Execute(topic);
        }

        void OnMarketingTopicChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            // Rebinds only the row given by e.ItemIndex.
            marketingTopicsAdapter.NotifyItemChanged(e.ItemIndex);
        }

        void OnOtherTopicChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            // Refreshes the whole list for any item property change. The adapter is null-checked
            // in case it has already been released.
            otherTopicsAdapter?.NotifyDataSetChanged();
        }

        AView GetMemberView(int position, PersonDetails person, AView convertView)
        {
            // Reuses convertView when the spinner passes one in. Otherwise it inflates a row,
            // using contentView only for layout parameters, since attachToRoot is false.
            convertView ??= LayoutInflater.Inflate(Resource.Layout.BravavelDropDownItemBlueText, contentView as ViewGroup, false);
            if (convertView is ATextView myView)
                myView.Text = person.FullName;

            return convertView;
        }

        AView GetMemberDropDownView(int position, PersonDetails person, AView convertView)
        {
            // Same as GetMemberView, but uses the layout for rows in the open drop-down list.
            convertView ??= LayoutInflater.Inflate(Resource.Layout.BravavelDropDownItem, contentView as ViewGroup, false);
            if (convertView is ATextView myView)
                myView.Text = person.FullName;

            return convertView;
        }
        

        void OnUpdateContactsClicked()
        {
            // Runs when the clickable span added in OnResume is tapped, and executes the command
            // with no parameter.
            ViewModel.GoToUpdateContactsCommand.Execute(null);
        }

        /// <summary>
        /// Centres the whole message and bolds its first boundIndex characters, where boundIndex is
        /// the length of a separate string resource. For example, if that string is 12 characters
        /// long, characters 0 to 11 are bold. ExclusiveExclusive keeps both spans from growing when
        /// text is inserted at their edges.
        /// </summary>
        void FormatAuthorityMessage(ATextView textView)
        {
            if (textView is null)
                return;

            int boundIndex                                  = GetString(2131951707).Length;
            string message                                  = GetString(2131952034);            

            var alignment                                   = new AStyleSpanStandard(AAlignment.AlignCenter);
            var boldFaceStyle                               = new AStyleSpan(TypefaceStyle.Bold);

            var ssb                                         = new ASpannableString(message);
            ssb.SetSpan(alignment          , 0, message.Length, ASpanTypes.ExclusiveExclusive);
            ssb.SetSpan(boldFaceStyle      , 0, boundIndex , ASpanTypes.ExclusiveExclusive);
            textView.TextFormatted                      = ssb;
        }
    }
}
