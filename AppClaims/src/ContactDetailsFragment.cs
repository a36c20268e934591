/*
 * Shows the contact details of one member, chosen from a spinner, and keeps the screen in step
 * with the view model. OnCreateView finds the views and OnActivityCreated sets up the toolbar and
 * the spinner adapter. OnResume attaches click handlers and OnPause detaches the same set.
 * AttachBindings sends each contact property change to a Place method, which puts either a filled
 * card or an empty placeholder into that slot's FrameLayout. Taps go to view-model commands; an
 * email tap opens a dialog, and when it closes a ReadOnlyFlag message is sent and the keyboard is
 * hidden after a short delay.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text.Style;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using System;
using Google.Android.Material.AppBar;

namespace App.Claims
{
    /// <summary>
    /// Displays the contact details of the selected member.
    /// </summary>
    public class ContactDetailsFragment : BaseFragment<ContactSettingsViewModel>
    {
        /// <summary>
        /// Because the field is static, the messenger is resolved from the container the first time
        /// Value is read and then shared by every instance of this fragment. Only
        /// DialogFragment_Dismissed reads it.
        /// </summary>
        private static readonly Lazy<IMessenger> Messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());

        /// <summary>
        /// Most view fields below are found in OnCreateView and are disposed and set to null in
        /// ReleaseAndroidReferences. The layout must contain every id, because the lifecycle
        /// methods and handlers dereference many of these fields without a null check.
        /// </summary>
        private AppCompatSpinner membersDropDownList;
        private CollapsingToolbarLayout collapsingToolbarLayout;
        private AppBarLayout appBarLayout;
        private AndroidX.AppCompat.Widget.Toolbar toolBar;
        /// <summary>
        /// Built in OnActivityCreated from ViewModel.Members. It supplies the spinner rows, so
        /// SelectedItemPosition indexes into the same list that SelectCurrentPerson and
        /// UpdateSelectedPerson use.
        /// </summary>
        private ManagedList<PersonDetails> dropdownAdapter;
        /// <summary>
        /// Only used as the parent passed when spinner rows are inflated. If it is null, the cast
        /// gives null and rows are inflated with no parent.
        /// </summary>
        private View contentView;
        private ImageView emailActionButton;
        private ImageView phoneActionButton;
        private ImageView addressActionButton;
        private FrameLayout postalAddressFrameLayout;
        private FrameLayout homeAddressFrameLayout;
        private FrameLayout altAddressFrameLayout;
        private FrameLayout mobilePhoneFrameLayout;
        private FrameLayout homePhoneFrameLayout;
        private FrameLayout altPhoneFrameLayout;
        private FrameLayout email_frameLayout;
        private FrameLayout alt_email_frameLayout;
        private RelativeLayout updateSignInMobileRelativeLayout;
        /// <summary>
        /// Its Checked state is paired with ViewModel.SmsNotificationsEnabled in AttachBindings.
        /// Tapping updateSignInMobileRelativeLayout also flips it.
        /// </summary>
        private Switch switch_contact_details;
        private ScrollView confirmation_scrollview;
        private TextView contactDetailsHeadingTextView;
        private TextView email_OfflineSubText;
        private TextView noPhoneTextView;
        private TextView authorityTextView;
        /// <summary>
        /// Their visibility is driven by EmailHasChanged and MobilePhoneNumberHasChanged.
        /// </summary>
        private View emailChangedView;
        private View mobileChangedView;
        /// <summary>
        /// The four reveal views share two handlers, one for email and one for mobile. Each handler
        /// checks the sender to tell the contact view from the updated view.
        /// </summary>
        private View contactEmailRevealView;
        private View contactMobileRevealView;
        private View updatedEmailRevealView;
        private View updatedMobileRevealView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactDetailsFragment" /> class.
        /// </summary>
        public ContactDetailsFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactDetailsFragment" /> class.
        /// </summary>
        /// <param name="javaReference">A pointer to the underlying java object.</param>
        /// <param name="transfer">How to transfer the object.</param>
        public ContactDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself; attaching it here as well would add it twice.
            var view = inflater.Inflate(Resource.Layout.view_contact_details, container, false);

            ScreenName = StringTable2.Text058;

            // Each lookup uses ?., so a null inflation result leaves the field null instead of
            // throwing here.
            membersDropDownList = view?.FindViewById<AppCompatSpinner>(Resource.Id.view_contact_details_spinner);
            appBarLayout = view?.FindViewById<AppBarLayout>(Resource.Id.view_contact_details_app_bar_layout);
            toolBar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.view_contact_details_toolbar);
            collapsingToolbarLayout = view?.FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar);
            emailActionButton = view?.FindViewById<ImageView>(Resource.Id.view_contact_details_email_action_imageView);
            phoneActionButton = view?.FindViewById<ImageView>(Resource.Id.view_contact_details_phone_action_imageView);
            addressActionButton = view?.FindViewById<ImageView>(Resource.Id.view_contact_details_mapview_action_imageView);
            postalAddressFrameLayout = view?.FindViewById<FrameLayout>(Resource.Id.postal_address_contact_details_framelayout);
            homeAddressFrameLayout = view?.FindViewById<FrameLayout>(Resource.Id.home_address_contact_details_framelayout);
            altAddressFrameLayout = view?.FindViewById<FrameLayout>(Resource.Id.alt_address_contact_details_framelayout);
            mobilePhoneFrameLayout = view?.FindViewById<FrameLayout>(Resource.Id.mobile_phone_contact_details_framelayout);
            homePhoneFrameLayout = view?.FindViewById<FrameLayout>(Resource.Id.home_phone_contact_details_framelayout);
            altPhoneFrameLayout = view?.FindViewById<FrameLayout>(Resource.Id.alt_phone_contact_details_framelayout);
            updateSignInMobileRelativeLayout = view?.FindViewById<RelativeLayout>(Resource.Id.view_contact_details_update_signin_mobile_imageView);
            switch_contact_details = view?.FindViewById<Switch>(Resource.Id.signin_sms_subscribe_switch_button);
            email_frameLayout = view?.FindViewById<FrameLayout>(Resource.Id.email_contact_details_framelayout);
            alt_email_frameLayout = view?.FindViewById<FrameLayout>(Resource.Id.alt_email_contact_details_framelayout);
            // The built-in content id is searched only inside this fragment's inflated view, not
            // the activity window.
            contentView = view?.FindViewById<View>(Android.Resource.Id.Content);
            confirmation_scrollview = view?.FindViewById<ScrollView>(Resource.Id.confirmation_details_scrollview);

            contactDetailsHeadingTextView = view?.FindViewById<TextView>(Resource.Id.view_contact_details_offline_heading_textview);
            email_OfflineSubText = view?.FindViewById<TextView>(Resource.Id.email_contact_details_offline_label);
            noPhoneTextView = view?.FindViewById<TextView>(Resource.Id.no_phone_contact_details_label);
            authorityTextView = view?.FindViewById<TextView>(Resource.Id.view_authority_to_act_updated_text_view);

            emailChangedView = view?.FindViewById<View>(Resource.Id.updatedEmailView);
            mobileChangedView = view?.FindViewById<View>(Resource.Id.updatedMobileView);
            contactEmailRevealView = view?.FindViewById<View>(Resource.Id.contactEmailRevealView);
            contactMobileRevealView = view?.FindViewById<View>(Resource.Id.contactMobileRevealView);
            updatedEmailRevealView = view?.FindViewById<View>(Resource.Id.updatedEmailRevealView);
            updatedMobileRevealView = view?.FindViewById<View>(Resource.Id.updatedMobileRevealView);

            // The styled text is built once for each created view. Whether authorityTextView is
            // shown is then decided by the ShowAuthorityMessage binding.
            SetHtmlText(authorityTextView);

            return view;
        }

        /// <inheritdoc />
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Only the icon and its accessibility text are set here. The click handler is attached
            // in OnResume and detached in OnPause.
            toolBar?.SetNavigationIcon(Resource.Drawable.ic_toolbar_back);
            toolBar?.SetNavigationContentDescription(Resource.String.accessibility_back_button);

            // The title is set on the collapsing layout rather than the toolbar, so it is the
            // collapsing header that shows it.
            collapsingToolbarLayout.Title = GetString(Resource.String.contact_details_toolbar_title);

            (Activity as Android.App.Activity)?.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            // Two row factories are passed, each with its own layout, and both label the row with
            // person.FullName.
            dropdownAdapter = BindingExtensions.BindItemsObservable(
                ViewModel.Members,
                (index, person, convertView) =>
                {
                    // Android passes a recycled row in convertView when it has one. A new row is
                    // inflated only when none is given, which keeps scrolling from creating a view
                    // per item.
                    if (convertView == null)
                    {
                        convertView = LayoutInflater.Inflate(Resource.Layout.view_search_result_item, contentView as ViewGroup, false);
                    }

                    // If the inflated root is not a TextView, the row is returned without a label.
                    if (convertView is TextView textView)
                    {
                        textView.Text = person.FullName;
                    }

                    return convertView;
                },
                (index, person, convertView) =>
                {
                    if (convertView == null)
                    {
                        convertView = LayoutInflater.Inflate(Resource.Layout.view_search_result_item_back_label, contentView as ViewGroup, false);
                    }

                    if (convertView is TextView textView)
                    {
                        textView.Text = person.FullName;
                    }

                    return convertView;
                });

            // Once the adapter is assigned, the SelectedItemPosition binding can map a spinner
            // position to an entry in ViewModel.Members.
            membersDropDownList.Adapter = dropdownAdapter;
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();

            // Every subscription made here has a matching removal in OnPause. Without that
            // pairing, each pause and resume cycle would add another copy, and one tap would run
            // its handler several times.
            postalAddressFrameLayout.Click += AddressFrameLayout_Click;
            homeAddressFrameLayout.Click += AddressFrameLayout_Click;
            altAddressFrameLayout.Click += AddressFrameLayout_Click;
            mobilePhoneFrameLayout.Click += PhoneFrameLayout_Click;
            homePhoneFrameLayout.Click += PhoneFrameLayout_Click;
            altPhoneFrameLayout.Click += PhoneFrameLayout_Click;
            email_frameLayout.Click += EmailFrameLayout_Click;
            alt_email_frameLayout.Click += EmailFrameLayout_Click;
            updateSignInMobileRelativeLayout.Click += UpdateSignInMobileRelativeLayout_Click;

            toolBar.NavigationClick += ToolBar_NavigationClick;

            // The contact and updated reveal views are wired to the same handler for each kind.
            // The handler passes a flag showing which of the two was tapped.
            contactEmailRevealView.Click += UpdateSignInEmail_Click;
            contactMobileRevealView.Click += UpdateSignInMobile_Click;
            updatedEmailRevealView.Click += UpdateSignInEmail_Click;
            updatedMobileRevealView.Click += UpdateSignInMobile_Click;
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            // This removes exactly the set added in OnResume. base.OnPause runs last, after all
            // detaching is done.
            postalAddressFrameLayout.Click -= AddressFrameLayout_Click;
            homeAddressFrameLayout.Click -= AddressFrameLayout_Click;
            altAddressFrameLayout.Click -= AddressFrameLayout_Click;
            mobilePhoneFrameLayout.Click -= PhoneFrameLayout_Click;
            homePhoneFrameLayout.Click -= PhoneFrameLayout_Click;
            altPhoneFrameLayout.Click -= PhoneFrameLayout_Click;
            email_frameLayout.Click -= EmailFrameLayout_Click;
            alt_email_frameLayout.Click -= EmailFrameLayout_Click;
            updateSignInMobileRelativeLayout.Click -= UpdateSignInMobileRelativeLayout_Click;
            toolBar.NavigationClick -= ToolBar_NavigationClick;
            contactEmailRevealView.Click -= UpdateSignInEmail_Click;
            contactMobileRevealView.Click -= UpdateSignInMobile_Click;
            updatedEmailRevealView.Click -= UpdateSignInEmail_Click;
            updatedMobileRevealView.Click -= UpdateSignInMobile_Click;
            base.OnPause();
        }

        /// <inheritdoc />
        protected override void AttachBindings()
        {
            // When ViewModel.SelectedPerson changes, SelectCurrentPerson moves the spinner to
            // match it.
            RegisterBinding(BindingFactory.Create<PersonDetails>(this, () => ViewModel.SelectedPerson, ListStyle.First, null, null).WhenSourceChanges(SelectCurrentPerson));
            // This runs the other way: the spinner's ItemSelected event pushes the new position
            // into ViewModel.SelectedPerson. A SetSelection call from SelectCurrentPerson can
            // raise this event and write the same person back.
            RegisterBinding(BindingFactory.Create<int>(this, () => membersDropDownList.SelectedItemPosition, ListStyle.First, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(AdapterView.ItemSelected))
                .WhenSourceChanges(UpdateSelectedPerson));

            // Each contact property has its own handler, so a change redraws only that slot. For
            // example, a new HomePhone updates the home phone frame and leaves the mobile and
            // alternate frames as they are.
            RegisterBinding(BindingExtensions.BindProperty<PhoneNumber2>(this, () => ViewModel.HomePhone, ListStyle.First, null, null).WhenSourceChanges(OnHomePhoneChanged));
            RegisterBinding(BindingExtensions.BindProperty<PhoneNumber2>(this, () => ViewModel.MobilePhone, ListStyle.First, null, null).WhenSourceChanges(OnMobilePhoneChanged));
            RegisterBinding(BindingExtensions.BindProperty<PhoneNumber2>(this, () => ViewModel.AlternatePhone, ListStyle.First, null, null).WhenSourceChanges(OnAlternatePhoneChanged));
            RegisterBinding(BindingExtensions.BindProperty<Address3>(this, () => ViewModel.PostalAddress, ListStyle.First, null, null).WhenSourceChanges(OnPostalAddressChanged));
            RegisterBinding(BindingExtensions.BindProperty<Address3>(this, () => ViewModel.ResidentialAddress, ListStyle.First, null, null).WhenSourceChanges(OnResidentialAddressChanged));
            RegisterBinding(BindingExtensions.BindProperty<Address3>(this, () => ViewModel.AlternateAddress, ListStyle.First, null, null).WhenSourceChanges(OnAlternateAddressChanged));
            RegisterBinding(BindingExtensions.BindProperty<string>(this, () => ViewModel.PrimaryEmail, ListStyle.First, null, null).WhenSourceChanges(OnPrimaryEmailChanged));
            RegisterBinding(BindingExtensions.BindProperty<string>(this, () => ViewModel.AlternateEmail, ListStyle.First, null, null).WhenSourceChanges(OnAlternateEmailChanged));

            // Links the view model's SMS flag to the switch's Checked state, with false as the
            // initial values.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, bool>(this, () => ViewModel.SmsNotificationsEnabled, () => switch_contact_details.Checked, ListStyle.Fourth, false, false));
            // Swaps the heading text when the member has no address.
            RegisterBinding(BindingExtensions.BindProperty<bool>(this, () => ViewModel.HasNoAddress, ListStyle.First, false, false).WhenSourceChanges(OnHasNoAddressChanged));

            // All the bool-to-visibility pairs below map true to Visible and false to Gone. Gone,
            // unlike Invisible, also gives up the view's layout space, so a hidden message or
            // action button leaves no gap.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.HasNoPhone, () => noPhoneTextView.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.ShowAuthorityMessage, () => authorityTextView.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.HasEmailAction, () => emailActionButton.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.HasPhoneAction, () => phoneActionButton.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.HasAddressAction, () => addressActionButton.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.MobilePhoneNumberHasChanged, () => mobileChangedView.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.EmailHasChanged, () => emailChangedView.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // Releases the base class's references before this fragment's own view fields are
            // disposed.
            base.ReleaseAndroidReferences();

            toolBar?.Dispose();
            toolBar = null;

            membersDropDownList?.Dispose();
            membersDropDownList = null;

            collapsingToolbarLayout?.Dispose();
            collapsingToolbarLayout = null;

            appBarLayout?.Dispose();
            appBarLayout = null;

            postalAddressFrameLayout?.Dispose();
            postalAddressFrameLayout = null;

            altAddressFrameLayout?.Dispose();
            altAddressFrameLayout = null;

            homeAddressFrameLayout?.Dispose();
            homeAddressFrameLayout = null;

            mobilePhoneFrameLayout?.Dispose();
            mobilePhoneFrameLayout = null;

            homePhoneFrameLayout?.Dispose();
            homePhoneFrameLayout = null;

            altPhoneFrameLayout?.Dispose();
            altPhoneFrameLayout = null;

            updateSignInMobileRelativeLayout?.Dispose();
            updateSignInMobileRelativeLayout = null;

            email_frameLayout?.Dispose();
            email_frameLayout = null;

            alt_email_frameLayout?.Dispose();
            alt_email_frameLayout = null;

            contentView?.Dispose();
            contentView = null;

            switch_contact_details?.Dispose();
            switch_contact_details = null;

            confirmation_scrollview?.Dispose();
            confirmation_scrollview = null;

            // The adapter's Items is cleared before Dispose, which detaches it from the member
            // list it was built from.
            if (dropdownAdapter != null)
            {
                dropdownAdapter.Items = null;
                dropdownAdapter.Dispose();
                dropdownAdapter = null;
            }

            noPhoneTextView?.Dispose();
            noPhoneTextView = null;
            contactDetailsHeadingTextView?.Dispose();
            contactDetailsHeadingTextView = null;
            email_OfflineSubText?.Dispose();
            email_OfflineSubText = null;
            authorityTextView?.Dispose();
            authorityTextView = null;
            emailChangedView?.Dispose();
            emailChangedView = null;
            mobileChangedView?.Dispose();
            mobileChangedView = null;
            contactEmailRevealView?.Dispose();
            contactEmailRevealView = null;
            contactMobileRevealView?.Dispose();
            contactMobileRevealView = null;
            updatedEmailRevealView?.Dispose();
            updatedEmailRevealView = null;
            updatedMobileRevealView?.Dispose();
            updatedMobileRevealView = null;
        }

        private void EmailFrameLayout_Click(object sender, EventArgs e)
        {
            // The event is logged before the dialog is shown.
            ViewModel.LogEmailEvent();
            var transaction = Activity?.SupportFragmentManager.BeginTransaction();
            // Any dialog already shown under the same tag is removed in the same transaction, so
            // tapping twice still leaves only one email dialog.
            var oldFragment = Activity?.SupportFragmentManager.FindFragmentByTag(nameof(EmailDialogFragment));
            if (oldFragment != null)
            {
                transaction?.Remove(oldFragment);
            }

            // Putting the transaction on the back stack lets the back button close the dialog.
            transaction?.AddToBackStack(null);
            // The dialog gets this fragment's ViewModel, so edits made in it land in the same
            // state that the bindings here show.
            var dialogFragment = new EmailDialogFragment(this.ViewModel);
            // This subscription is removed in DialogFragment_Dismissed, so each dialog instance
            // calls back once and is not held by this fragment afterwards.
            dialogFragment.Dismissed += DialogFragment_Dismissed;
            dialogFragment.Show(transaction, nameof(EmailDialogFragment));
        }

        private void DialogFragment_Dismissed(object sender, EventArgs e)
        {
            // The handler is unsubscribed only when the sender is an EmailDialogFragment. The flag
            // is sent either way.
            if (sender is EmailDialogFragment dialogFragment)
            {
                dialogFragment.Dismissed -= DialogFragment_Dismissed;
            }

            // Sends a ReadOnlyFlag, with this fragment and true, to every recipient registered for
            // that message type.
            Messenger.Value.Send(new ReadOnlyFlag(this, true));

            try
            {
                // The keyboard is hidden 100 ms later, after the dismissal has finished. If the
                // fragment view is gone, View is null and nothing is posted; any exception from
                // posting is swallowed.
                View?.PostDelayed(TimerCallback, 100);
            }
            catch (Exception)
            {
                // Suppress errors here.
            }
        }

        private void TimerCallback()
        {
            // Falls back from the fragment's Context to the Activity and then to the application
            // context, so the service lookup still works if the fragment has detached before the
            // delayed callback runs.
            var imm = Context ?? Activity ?? Android.App.Application.Context;
            // JavaCast turns the Java service object into the typed InputMethodManager wrapper. If
            // it gives null, the method returns without doing anything.
            var inputMethodManager = imm.GetSystemService(Android.App.Application.InputMethodService).JavaCast<InputMethodManager>();
            if (inputMethodManager == null)
            {
                return;
            }

            // Uses the fragment view's window token. If the view is gone by now, a null token is
            // passed.
            inputMethodManager.HideSoftInputFromWindow(View?.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Places the phone details in the screen
        /// </summary>
        /// <param name="contactDetailType">Phone type</param>
        /// <param name="numberViewModel">Phone number details</param>
        private void PlacePhoneLayout(Availability2 contactDetailType, PhoneNumber2 numberViewModel)
        {
            // Picks the target frame and labels from the type: mobile by default, home for
            // Limited, alternate for Unavailable. The alternate case sets no empty label;
            // OnAlternatePhoneChanged calls this method only with a non-null number, so the
            // placeholder branch is not reached for it.
            ImageView? iconImage;

            var frameLayout = this.mobilePhoneFrameLayout;
            string phoneType = GetString(Resource.String.mobile_phone_description);
            string emptyLabel = GetString(Resource.String.add_mobile_phone_description);
            switch (contactDetailType)
            {
                case Availability2.Limited:
                    frameLayout = this.homePhoneFrameLayout;
                    phoneType = GetString(Resource.String.home_phone_description);
                    emptyLabel = GetString(Resource.String.add_home_phone_description);
                    break;
                case Availability2.Unavailable:
                    frameLayout = this.altPhoneFrameLayout;
                    phoneType = GetString(Resource.String.alt_number_description);
                    break;
            }

            // The frame's first child is whatever content is shown now. Its Id tells which layout
            // is in place, so a layout is inflated only when the kind of content changes.
            var layout = frameLayout.GetChildAt(0);

            if (numberViewModel != null)
            {
                // For example, if the frame shows the empty placeholder (id emplyAddress) and a
                // number arrives, the ids differ and a card is inflated and swapped in. A later
                // number change finds contactdetails_card_content already there and only relabels
                // it.
                if (layout == null || layout.Id != Resource.Id.contactdetails_card_content)
                {
                    // The frame's parent is passed only so the layout parameters are resolved.
                    // attachToRoot is false, and PlaceAtframe does the actual placing.
                    var itemLayout = LayoutInflater.Inflate(Resource.Layout.card_view_contact_details, frameLayout.Parent as ViewGroup, false);
                    PlaceAtframe(layout, frameLayout, itemLayout);
                }

                AssignContactLabel(frameLayout, Resource.Id.contactdetails_label, phoneType);
                AssignContactLabel(frameLayout, Resource.Id.contactdetails_sub_label, numberViewModel.DisplayFormattedNumber);

                iconImage = frameLayout.FindViewById<ImageView>(Resource.Id.phoneIcon);
                if (iconImage is not null)
                {
                    // The phone icon is shown only for a number whose IsUnknown is true.
                    iconImage.Visibility = numberViewModel.IsUnknown ? ViewStates.Visible : ViewStates.Gone;
                }

                // Only the alternate phone card shows the SMS opt-in text. Mobile and home cards
                // leave it as the layout set it.
                if (contactDetailType == Availability2.Unavailable)
                {
                    TextView? smsOptIn = frameLayout.FindViewById<TextView>(Resource.Id.sms_opt_in_disabled_text);
                    if (smsOptIn != null)
                    {
                        smsOptIn.Visibility = numberViewModel.IsSmsOptIn ? ViewStates.Visible : ViewStates.Gone;
                    }
                }

                return;
            }

            // Phones with no number use the same empty layout as addresses, so the check uses the
            // emplyAddress id.
            if (layout == null || layout.Id != Resource.Id.emplyAddress)
            {
                var itemLayout = LayoutInflater.Inflate(Resource.Layout.view_empty_address, frameLayout.Parent as ViewGroup, false);
                PlaceAtframe(layout, frameLayout, itemLayout);
            }

            AssignContactLabel(frameLayout, Resource.Id.emplyAddressLabel, emptyLabel);
        }

        /// <summary>
        /// Available selects the primary email frame. Any other value, Unavailable included,
        /// selects the alternate frame.
        /// </summary>
        private void PlaceEmailLayout(Availability2 contactDetailType, string email)
        {
            FrameLayout frameLayout;
            string email_Type;

            switch (contactDetailType)
            {
                case Availability2.Available:
                    email_Type = GetString(Resource.String.email_description);
                    frameLayout = email_frameLayout;
                    break;
                default:
                    email_Type = GetString(Resource.String.alternate_email_label);
                    frameLayout = alt_email_frameLayout;
                    break;
            }

            var content = frameLayout.GetChildAt(0);
            // Both null and empty strings show the placeholder. The alternate frame can still show
            // it, because OnAlternateEmailChanged hides that frame only for null.
            if ((!string.IsNullOrEmpty(email)))
            {
                if (content == null || content.Id != Resource.Id.email_contactdetails_card_content)
                {
                    var itemLayout = LayoutInflater.Inflate(Resource.Layout.view_contact_details_email_card, frameLayout.Parent as ViewGroup, false);
                    PlaceAtframe(content, frameLayout, itemLayout);
                }

                AssignContactLabel(frameLayout, Resource.Id.email_contactdetails_label, email_Type);
                AssignContactLabel(frameLayout, Resource.Id.email_contactdetails_sub_label, email);
            }
            else
            {
                if (content == null || content.Id != Resource.Id.emplyAddress)
                {
                    var itemLayout = LayoutInflater.Inflate(Resource.Layout.view_empty_address, frameLayout.Parent as ViewGroup, false);
                    PlaceAtframe(content, frameLayout, itemLayout);
                }

                AssignContactLabel(frameLayout, Resource.Id.emplyAddressLabel, GetString(Resource.String.add_email_description));
            }

            // The offline sub-text depends on the primary email state in the view model, whichever
            // frame is being placed, so both email renders recompute it. When HasNoEmail is true
            // it shows add_email_label in Fire_Brick. Otherwise, an unknown primary email shows
            // the alternate-email label in Navy. In all other cases it is hidden.
            if (ViewModel.HasNoEmail || (ViewModel.PrimaryEmailViewModel != null && ViewModel.PrimaryEmailViewModel.IsUnknown))
            {
                email_OfflineSubText.Visibility = ViewStates.Visible;
                email_OfflineSubText.Text = ViewModel.HasNoEmail ? GetString(Resource.String.add_email_label) : GetString(Resource.String.authority_to_act_alternate_email_same_label);
                // ContextCompat.GetColor resolves the color resource to an ARGB int, using the
                // Activity or, after detach, the application context.
                email_OfflineSubText.SetTextColor(new Color(ContextCompat.GetColor(Activity ?? Android.App.Application.Context, ViewModel.HasNoEmail ? Resource.Color.Fire_Brick : Resource.Color.Navy)));
            }
            else
            {
                email_OfflineSubText.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Updates the current address details in allocated layout spaces.
        /// </summary>
        /// <param name="contactDetailType">Selected address type</param>
        /// <param name="numberViewModel">Address details</param>
        private void PlaceAddressLayout(Availability2 contactDetailType, Address3 numberViewModel)
        {
            ImageView? iconImage;
            // Only the alternate address (Unavailable) is treated as not editable. That choice
            // affects both the type label and the edit icon.
            var isEditable = contactDetailType != Availability2.Unavailable;
            // When no address is given, the label is computed from a new blank Address3, but it is
            // used only in the branch for a non-null address.
            var subLabel = numberViewModel?.GetTypeLabel(contactDetailType, this.ViewModel.HasOnlineAuthority, isEditable) ??
                new Address3().GetTypeLabel(contactDetailType, this.ViewModel.HasOnlineAuthority, isEditable);

            // Picks the frame and empty label: postal by default, home for Limited, alternate for
            // Unavailable. The alternate frame keeps the postal label because it is placed only
            // with a non-null address.
            var frameLayout = postalAddressFrameLayout;
            string addressType = GetString(Resource.String.add_postal_address_description);
            switch (contactDetailType)
            {
                case Availability2.Limited:
                    frameLayout = homeAddressFrameLayout;
                    addressType = GetString(Resource.String.add_residential_address_description);
                    break;
                case Availability2.Unavailable:
                    frameLayout = altAddressFrameLayout;
                    break;
            }

            // This local hides the contentView field inside the method. It holds the frame's
            // current first child, used to decide whether to inflate.
            var contentView = frameLayout.GetChildAt(0);
            if (numberViewModel != null)
            {
                if (contentView == null || contentView.Id != Resource.Id.contactdetails_address_card)
                {
                    var itemLayout = LayoutInflater.Inflate(Resource.Layout.view_contact_details_address, frameLayout.Parent as ViewGroup, false);
                    PlaceAtframe(contentView, frameLayout, itemLayout);
                }

                AssignContactLabel(frameLayout, Resource.Id.contactdetails_address_type, subLabel);

                AssignContactLabel(frameLayout, Resource.Id.contactdetails_address_sub_label, numberViewModel.FormattedAddress);

                iconImage = frameLayout.FindViewById<ImageView>(Resource.Id.view_contact_details_edit_image_view);
                if (iconImage is not null)
                {
                    // The edit icon is shown only when the slot is editable and the address passes
                    // IsValidAddress for the current online authority. For example, an alternate
                    // address never shows it.
                    iconImage.Visibility = isEditable && numberViewModel.IsValidAddress(ViewModel.HasOnlineAuthority) ? ViewStates.Visible : ViewStates.Gone;
                }

                return;
            }

            if (contentView == null || contentView.Id != Resource.Id.emplyAddress)
            {
                var itemLayout = LayoutInflater.Inflate(Resource.Layout.view_empty_address, frameLayout.Parent as ViewGroup, false);
                PlaceAtframe(contentView, frameLayout, itemLayout);
            }

            AssignContactLabel(frameLayout, Resource.Id.emplyAddressLabel, addressType);
        }

        /// <summary>
        /// Searches the frame's view tree for the id. A null frame or a missing TextView makes the
        /// call do nothing, so a layout without that label is skipped without an error.
        /// </summary>
        private static void AssignContactLabel(View? localFrame, int id, string? text)
        {
            var content = localFrame is not null ? localFrame.FindViewById<TextView>(id) : null;
            if (content != null)
            {
                content.Text = text;
            }
        }

        /// <summary>
        /// Despite the name, no HTML is parsed. The text is a SpannableString with a bold prefix,
        /// and the whole text is centred.
        /// </summary>
        private void SetHtmlText(TextView textview)
        {
            if (textview == null)
            {
                return;
            }

            var labelText = GetString(Resource.String.view_authority_to_act_howto);
            // The length of a second string sets how many leading characters of labelText are
            // bold. For example, a 12-character second string bolds positions 0 to 11.
            var textToBold = GetString(Resource.String.view_authority_to_act_howto_hyphen_sameText).Length;

            var alignmentSpanStandard = new AlignmentSpanStandard(Android.Text.Layout.Alignment.AlignCenter);
            var styleSpan = new StyleSpan(TypefaceStyle.Bold);
            var spannableString = new SpannableString(labelText);

            // With ExclusiveExclusive flags, text inserted at either edge of a span later is not
            // included in that span.
            spannableString.SetSpan(styleSpan, 0, textToBold, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(alignmentSpanStandard, 0, labelText.Length, SpanTypes.ExclusiveExclusive);

            textview.TextFormatted = spannableString;
        }

        /// <summary>
        /// Used by all three Place methods. With no current child, the new layout is added to the
        /// empty frame; otherwise ReplaceView swaps it in place of the old child.
        /// </summary>
        private static void PlaceAtframe(View? localFrame, FrameLayout layoutFrame, View itemLayout)
        {
            if (localFrame is null)
            {
                layoutFrame.AddView(itemLayout);
            }
            else
            {
                ViewMarginExtensions.ReplaceView(localFrame, itemLayout);
            }

            // Asks the frame to measure again, because the new content can be a different height
            // from what it replaced.
            layoutFrame.RequestLayout();
        }

        /// <summary>
        /// The tapped frame's id is mapped to the same Availability2 values that PlacePhoneLayout
        /// uses: mobile to Available, home to Limited, alternate to Unavailable. Any other sender
        /// or id is ignored.
        /// </summary>
        private void PhoneFrameLayout_Click(object? sender, EventArgs e)
        {
            if (sender is not FrameLayout layout)
            {
                return;
            }

            switch (layout.Id)
            {
                case Resource.Id.mobile_phone_contact_details_framelayout:
                    this.ViewModel.OnPhoneNavigationCommand.Execute(Availability2.Available);
                    break;
                case Resource.Id.home_phone_contact_details_framelayout:
                    this.ViewModel.OnPhoneNavigationCommand.Execute(Availability2.Limited);
                    break;
                case Resource.Id.alt_phone_contact_details_framelayout:
                    this.ViewModel.OnPhoneNavigationCommand.Execute(Availability2.Unavailable);
                    break;
            }
        }

        /// <summary>
        /// Uses the same mapping as PlaceAddressLayout: postal to Available, home to Limited,
        /// alternate to Unavailable.
        /// </summary>
        private void AddressFrameLayout_Click(object? sender, EventArgs e)
        {
            if (sender is not FrameLayout layout)
            {
                return;
            }

            switch (layout.Id)
            {
                case Resource.Id.postal_address_contact_details_framelayout:
                    this.ViewModel.OnAddressNavigationCommand.Execute(Availability2.Available);
                    break;
                case Resource.Id.home_address_contact_details_framelayout:
                    this.ViewModel.OnAddressNavigationCommand.Execute(Availability2.Limited);
                    break;
                case Resource.Id.alt_address_contact_details_framelayout:
                    this.ViewModel.OnAddressNavigationCommand.Execute(Availability2.Unavailable);
                    break;
            }
        }

        /// <summary>
        /// Makes the whole row a tap target for the switch. The switch's Checked state is paired
        /// with SmsNotificationsEnabled in AttachBindings.
        /// </summary>
        private void UpdateSignInMobileRelativeLayout_Click(object? sender, EventArgs e)
        {
            switch_contact_details.Toggle();
        }

        private void ToolBar_NavigationClick(object? sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar's back arrow does not pop the fragment here; it runs the view model's
            // back command with no parameter.
            this.ViewModel.BackCommand.Execute(null);
        }

        private void UpdateSignInEmail_Click(object? sender, EventArgs e)
        {
            // True when the contact email reveal view was tapped and false for the updated email
            // reveal view, so one command covers both.
            var isContactEmail = sender == contactEmailRevealView;
            this.ViewModel.UpdateSignInEmailCommand.Execute(isContactEmail);
        }

        private void UpdateSignInMobile_Click(object? sender, EventArgs e)
        {
            var isContactMobile = sender == contactMobileRevealView;
            this.ViewModel.UpdateSignInMobileCommand.Execute(isContactMobile);
        }

        private void SelectCurrentPerson()
        {
            // IndexOf gives -1 when the selected person is not in Members, including when it is
            // null. In that case the spinner stays where it is.
            var index = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);
            if (index > -1)
            {
                membersDropDownList.SetSelection(index);
            }
        }

        private void UpdateSelectedPerson()
        {
            // The spinner reports -1 when nothing is selected, and that maps to a null
            // SelectedPerson instead of an out-of-range index.
            ViewModel.SelectedPerson = membersDropDownList.SelectedItemPosition > -1 ? ViewModel.Members[membersDropDownList.SelectedItemPosition] : null;
        }

        private void OnHomePhoneChanged()
        {
            PlacePhoneLayout(Availability2.Limited, ViewModel.HomePhone);
        }

        private void OnMobilePhoneChanged()
        {
            // The sign-in mobile row is shown only while a mobile number exists. Whatever happens,
            // the mobile slot then shows either a card or the add-mobile placeholder.
            updateSignInMobileRelativeLayout.Visibility = ViewModel.MobilePhone != null ? ViewStates.Visible : ViewStates.Gone;
            PlacePhoneLayout(Availability2.Available, ViewModel.MobilePhone);
        }

        private void OnAlternatePhoneChanged()
        {
            // Unlike the home and mobile slots, which show a placeholder when empty, a missing
            // alternate phone hides the whole frame. The layout is redrawn only when there is a
            // number.
            altPhoneFrameLayout.Visibility = ViewModel.AlternatePhone != null ? ViewStates.Visible : ViewStates.Gone;
            if (ViewModel.AlternatePhone != null)
            {
                PlacePhoneLayout(Availability2.Unavailable, ViewModel.AlternatePhone);
            }
        }

        private void OnPostalAddressChanged()
        {
            PlaceAddressLayout(Availability2.Available, ViewModel.PostalAddress);
        }

        private void OnResidentialAddressChanged()
        {
            PlaceAddressLayout(Availability2.Limited, ViewModel.ResidentialAddress);
        }

        private void OnAlternateAddressChanged()
        {
            // A missing alternate address hides its frame instead of showing a placeholder,
            // matching the alternate phone.
            altAddressFrameLayout.Visibility = ViewModel.AlternateAddress != null ? ViewStates.Visible : ViewStates.Gone;
            if (ViewModel.AlternateAddress != null)
            {
                PlaceAddressLayout(Availability2.Unavailable, ViewModel.AlternateAddress);
            }
        }

        private void OnPrimaryEmailChanged()
        {
            PlaceEmailLayout(Availability2.Available, ViewModel.PrimaryEmail);
        }

        private void OnAlternateEmailChanged()
        {
            // Only null hides the alternate email frame. An empty string keeps it visible, and
            // PlaceEmailLayout then shows the add-email placeholder.
            alt_email_frameLayout.Visibility = ViewModel.AlternateEmail != null ? ViewStates.Visible : ViewStates.Gone;
            if (ViewModel.AlternateEmail != null)
            {
                PlaceEmailLayout(Availability2.Unavailable, ViewModel.AlternateEmail);
            }
        }

        private void OnHasNoAddressChanged()
        {
            // Chooses between the normal heading and the no-address heading each time HasNoAddress
            // changes.
            contactDetailsHeadingTextView.Text = ViewModel.HasNoAddress ? GetString(Resource.String.contact_details_no_address_heading) : GetString(Resource.String.contact_details_heading);
        }
    }
}
