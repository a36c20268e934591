/*
 * Shows and edits a member's contact details (phones, addresses, emails and the SMS-notification
 * switch) on a screen bound to a ContactSettingsViewModel. OnCreateView finds the child views, and
 * OnActivityCreated fills the member spinner. AttachBindings then keeps each contact slot in step
 * with the view model by inflating or swapping a template inside that slot's FrameLayout. Click
 * handlers are attached in OnResume and removed in OnPause, and they forward taps to view model
 * commands or open ContactEditDialog. ReleaseAndroidReferences disposes the cached Java peers and
 * clears the fields once the view is gone.
 */
using System;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Autofac;
using Bravavel.Mobile.Android.Code;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Google.Android.Material.AppBar;
using Java.Lang;
using Object = Java.Lang.Object;
namespace App.Claims
{
    public class ContactDetailsFragment : ViewModelFragment2<ContactSettingsViewModel>
    {
        /// <summary>
        /// Resolved from the container only on first access, and shared by every instance of this
        /// fragment because the field is static.
        /// </summary>
        static readonly Lazy<ISharedMessenger> messenger = new Lazy<ISharedMessenger>(() =>
            ContainerSetup.Container.Resolve<ISharedMessenger>());

        AppCompatSpinner memberSpinner;
        CollapsingToolbarLayout collapsingToolbarLayout;
        AppBarLayout appbarLayout;
        AndroidX.AppCompat.Widget.Toolbar toolbar;
        /// <summary>
        /// Holds the spinner's adapter so ReleaseAndroidReferences can clear its DataSource before
        /// disposing it.
        /// </summary>
        MembersSpinnerAdapter<PersonDetails> adapter;
        /// <summary>
        /// Used only as the parent passed to inflation of the spinner item views, which are
        /// inflated with attachToRoot false.
        /// </summary>
        View rootView;

        ImageView primaryEmailActionImage;
        ImageView primaryPhoneActionImage;
        ImageView primaryAddressActionImage;
        FrameLayout postalAddressLayout;
        FrameLayout residentialAddressLayout;
        FrameLayout alternateAddressLayout;
        FrameLayout mobilePhoneLayout;
        FrameLayout homePhoneLayout;
        FrameLayout alternatePhoneLayout;
        RelativeLayout smsNotificationLayout;
        Switch smsNotificationToggle;
        FrameLayout primaryEmailLayout;
        FrameLayout alternateEmailLayout;

        ScrollView mainScrollView;
        TextView noAddressText;
        TextView noPhoneText;
        TextView noEmailText;
        TextView unauthorityMessage;

        /// <summary>
        /// The update-sign-in panels below are shown by the changed-email and changed-mobile
        /// bindings. Their confirm and dismiss views share one click handler per panel.
        /// </summary>
        View updateSignInEmailView;
        View updateSignInMobileView;
        View signInEmailConfirmView;
        View signInMobileConfirmView;
        View updateSignInEmailDismissView;
        View updateSignInMobileDismissView;

        public ContactDetailsFragment()
        {
        }

        public ContactDetailsFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #region Override

        /// <summary>
        /// Only finds and caches views here. Adapters, titles and bindings that need the view model
        /// are set up later, so every field stays null if inflation yields no view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.MyDetailsScreen, container, false);

            ScreenName = StringTable.Text059;

            memberSpinner = view?.FindViewById<AppCompatSpinner>(Resource.Id.SpinnerToolbar);
            appbarLayout = view?.FindViewById<AppBarLayout>(Resource.Id.AppBarLayout);
            toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            collapsingToolbarLayout = view?.FindViewById<CollapsingToolbarLayout>(Resource.Id.CollapsingToolbarLayout);

            primaryPhoneActionImage = view?.FindViewById<ImageView>(Resource.Id.ActionImage);
            primaryEmailActionImage = view?.FindViewById<ImageView>(Resource.Id.EmailActionImage);
            primaryAddressActionImage = view?.FindViewById<ImageView>(Resource.Id.AddressActionImage);

            postalAddressLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutPostalAddress);
            residentialAddressLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutResidentialAddress);
            alternateAddressLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutAlternateAddress);

            mobilePhoneLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutMobilePhone);
            homePhoneLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutHomePhone);
            alternatePhoneLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutAlternatePhone);

            smsNotificationLayout = view?.FindViewById<RelativeLayout>(Resource.Id.LayoutSmsNotifications);
            smsNotificationToggle = view?.FindViewById<Switch>(Resource.Id.ToggleSms);

            primaryEmailLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutPrimaryEmail);
            alternateEmailLayout = view?.FindViewById<FrameLayout>(Resource.Id.LayoutAlternateEmail);

            rootView = view?.FindViewById<View>(Android.Resource.Id.Content);
            mainScrollView = view?.FindViewById<ScrollView>(Resource.Id.MainScrollView);
            noAddressText = view?.FindViewById<TextView>(Resource.Id.NoAddressText);
            noPhoneText = view?.FindViewById<TextView>(Resource.Id.NoPhoneText);
            noEmailText = view?.FindViewById<TextView>(Resource.Id.NoEmailText);
            unauthorityMessage = view?.FindViewById<TextView>(Resource.Id.UnauthorityText);

            updateSignInEmailView = view?.FindViewById<View>(Resource.Id.UpdateSignInEmail);
            updateSignInMobileView = view?.FindViewById<View>(Resource.Id.UpdateSignInMobile);
            signInEmailConfirmView = view?.FindViewById<View>(Resource.Id.ButtonSignInEmailConfirm);
            signInMobileConfirmView = view?.FindViewById<View>(Resource.Id.ButtonSignInMobileConfirm);
            updateSignInEmailDismissView = view?.FindViewById<View>(Resource.Id.UpdateSignInEmailDismiss);
            updateSignInMobileDismissView = view?.FindViewById<View>(Resource.Id.UpdateSignInMobileDismiss);

            // The formatted unauthority text is built once here. The ShowAuthorityMessage binding
            // controls only whether it is visible.
            SetUnauthorityTextStyle(unauthorityMessage);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            toolbar?.SetNavigationIcon(Resource.Drawable.icon_close);
            toolbar?.SetNavigationContentDescription(Resource.String.Common_BackButtonDescription);
            collapsingToolbarLayout.Title = GetString(Resource.String.MyDetails_Window_Title);

            var window = Activity as Android.App.Activity;
            // -1 is the Android MATCH_PARENT value, so the hosting window is stretched to the full
            // screen in both directions.
            window?.Window?.SetLayout(-1, -1);

            // The first callback builds the view for the selected item and the second builds the
            // list item. Each reuses a recycled view when one is passed, and writes the member's
            // FullName only when the view is a TextView.
            adapter = BindingFactory.GetSpinnerAdapter<PersonDetails>(ViewModel.Members, (position, item, view) =>
            {
                if (view == null)
                    view = base.LayoutInflater.Inflate(Resource.Layout.MembersListSelectedItem, rootView, false);

                if (view is TextView tView) 
                    tView.Text = item.FullName;
                
                return view;
            }, (position, item, view) =>
            {
                if (view == null)
                    view = LayoutInflater.Inflate(Resource.Layout.MembersListItem, rootView, false);

                if (view is TextView tView) 
                    tView.Text = item.FullName;

                return view;
            });

            memberSpinner.Adapter = adapter;
        }

        /// <summary>
        /// Every handler added here has a matching removal in OnPause, so a repeated pause/resume
        /// cycle never leaves a handler attached twice. Keep both lists in step when adding a view.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            primaryEmailLayout.Click += PrimaryEmailClick;
            toolbar.NavigationClick += ToolbarOnNavigationClick;
            mobilePhoneLayout.Click += PrimaryPhoneClick;
            postalAddressLayout.Click += PrimaryAddressClick;
            homePhoneLayout.Click += PrimaryPhoneClick;
            residentialAddressLayout.Click += PrimaryAddressClick;
            alternatePhoneLayout.Click += PrimaryPhoneClick;
            alternateAddressLayout.Click += PrimaryAddressClick;
            alternateEmailLayout.Click += PrimaryEmailClick;
            smsNotificationLayout.Click += ToggleSmsNotificationOption;
            signInEmailConfirmView.Click += SignInEmailOnClick;
            signInMobileConfirmView.Click += SignInMobileOnClick;
            // The dismiss views use the same handlers as the confirm views. The handlers tell them
            // apart by sender.
            updateSignInEmailDismissView.Click += SignInEmailOnClick;
            updateSignInMobileDismissView.Click += SignInMobileOnClick;
        }

        public override void OnPause()
        {
            postalAddressLayout.Click -= PrimaryAddressClick;
            homePhoneLayout.Click -= PrimaryPhoneClick;
            toolbar.NavigationClick -= ToolbarOnNavigationClick;
            smsNotificationLayout.Click -= ToggleSmsNotificationOption;
            mobilePhoneLayout.Click -= PrimaryPhoneClick;
            residentialAddressLayout.Click -= PrimaryAddressClick;
            alternatePhoneLayout.Click -= PrimaryPhoneClick;
            alternateAddressLayout.Click -= PrimaryAddressClick;
            alternateEmailLayout.Click -= PrimaryEmailClick;
            primaryEmailLayout.Click -= PrimaryEmailClick;
            signInEmailConfirmView.Click -= SignInEmailOnClick;
            signInMobileConfirmView.Click -= SignInMobileOnClick;
            updateSignInEmailDismissView.Click -= SignInEmailOnClick;
            updateSignInMobileDismissView.Click -= SignInMobileOnClick;
            // Handlers are removed before base.OnPause runs, so no click reaches the view model
            // after the fragment starts pausing.
            base.OnPause();
        }

        protected override void AttachBindings()
        {
            // View model to spinner: selects the row matching SelectedPerson. A person not in
            // Members gives IndexOf -1, and the spinner is left unchanged.
            RegisterBinding(BindingFactory2.SetBinding(this, () => ViewModel.SelectedPerson, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    var index = ViewModel.Members.IndexOf(ViewModel.SelectedPerson);

                    if (index > -1)
                        memberSpinner.SetSelection(index);
                }));

            // Spinner to view model: fires on the item-selected event and writes the member at
            // that position back. A position of -1 sets SelectedPerson to null. Together with the
            // binding above, a selection made from code comes back here with the same member.
            RegisterBinding(BindingFactory2.SetBinding(this, () => memberSpinner.SelectedItemPosition, BindingMode.Default, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(16413))
                .WhenSourceChanges(() =>
                    ViewModel.SelectedPerson = memberSpinner.SelectedItemPosition > -1
                        ? ViewModel.Members[memberSpinner.SelectedItemPosition]
                        : null));

            // The home phone slot is always visible. A null number renders the "none" template
            // rather than hiding the slot.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.HomePhone, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                    AddContentDetails(PaymentMode.Option2, ViewModel.HomePhone)));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.MobilePhone, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    // The SMS row is offered only while a mobile number exists. The mobile slot
                    // itself is still drawn with the "none" template when it is null.
                    smsNotificationLayout.Visibility = ViewModel.MobilePhone != null ? ViewStates.Visible : ViewStates.Gone;
                    AddContentDetails(PaymentMode.Option1, ViewModel.MobilePhone);
                }));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AlternatePhone, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    // The alternate slots (phone here, address and email below) are hidden when
                    // their value is null and are only re-rendered when a value exists, so a
                    // hidden slot keeps its last content.
                    alternatePhoneLayout.Visibility = ViewModel.AlternatePhone != null ? ViewStates.Visible : ViewStates.Gone;

                    if (ViewModel.AlternatePhone != null)
                        AddContentDetails(PaymentMode.Option3, ViewModel.AlternatePhone);
                }));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PostalAddress, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                    AddContentViewAddress(PaymentMode.Option1, ViewModel.PostalAddress)));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ResidentialAddress, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                    AddContentViewAddress(PaymentMode.Option2, ViewModel.ResidentialAddress)));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AlternateAddress, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    alternateAddressLayout.Visibility = ViewModel.AlternateAddress != null ? ViewStates.Visible : ViewStates.Gone;

                    if (ViewModel.AlternateAddress != null)
                        AddContentViewAddress(PaymentMode.Option3, ViewModel.AlternateAddress);
                }));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PrimaryEmail, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                    AddContentEmailView(PaymentMode.Option1, ViewModel.PrimaryEmail)));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AlternateEmail, BindingMode.Default, null, null)
                .WhenSourceChanges(() =>
                {
                    alternateEmailLayout.Visibility = ViewModel.AlternateEmail != null ? ViewStates.Visible : ViewStates.Gone;

                    if (ViewModel.AlternateEmail != null)
                        AddContentEmailView(PaymentMode.Option3, ViewModel.AlternateEmail);
                }));

            // Two-way link between the switch's Checked state and SmsNotificationsEnabled. Tapping
            // the row toggles the switch, and this binding carries the change to the view model.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.SmsNotificationsEnabled,
                () => smsNotificationToggle.Checked, BindingMode.TwoWay, false, false));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.HasNoAddress, BindingMode.Default, false, false)
                .WhenSourceChanges(() =>
                {
                    // Chooses between the "no contact info" and "no address" messages. This
                    // binding does not change the text's visibility.
                    noAddressText.Text = ViewModel.HasNoAddress
                        ? GetString(Resource.String.MyDetails_ContactInfo_NoContactInfo)
                        : GetString(Resource.String.MyDetails_ContactInfo_NoAddressAlert);
                }));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.HasNoPhone, () => noPhoneText.Visibility,
                    BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowAuthorityMessage,
                    () => unauthorityMessage.Visibility,
                    BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.HasEmailAction, () => primaryEmailActionImage.Visibility,
                    BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.HasPhoneAction, () => primaryPhoneActionImage.Visibility,
                    BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.HasAddressAction, () => primaryAddressActionImage.Visibility,
                    BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.MobilePhoneNumberHasChanged, () =>
                    updateSignInMobileView.Visibility,
                    BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.EmailHasChanged, () => updateSignInEmailView.Visibility,
                    BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
        }

        /// <summary>
        /// Disposes each cached Java peer and nulls the field so the managed wrappers stop
        /// referencing views that no longer exist. The null-conditional calls allow this to run
        /// even if some views were never found.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            toolbar?.Dispose();
            toolbar = null;
            memberSpinner?.Dispose();
            memberSpinner = null;
            collapsingToolbarLayout?.Dispose();
            collapsingToolbarLayout = null;
            appbarLayout?.Dispose();
            appbarLayout = null;
            postalAddressLayout?.Dispose();
            postalAddressLayout = null;
            alternateAddressLayout?.Dispose();
            alternateAddressLayout = null;
            residentialAddressLayout?.Dispose();
            residentialAddressLayout = null;
            mobilePhoneLayout?.Dispose();
            mobilePhoneLayout = null;
            homePhoneLayout?.Dispose();
            homePhoneLayout = null;
            alternatePhoneLayout?.Dispose();
            alternatePhoneLayout = null;
            smsNotificationLayout?.Dispose();
            smsNotificationLayout = null;
            primaryEmailLayout?.Dispose();
            primaryEmailLayout = null;
            alternateEmailLayout?.Dispose();
            alternateEmailLayout = null;
            rootView?.Dispose();
            rootView = null;
            smsNotificationToggle?.Dispose();
            smsNotificationToggle = null;
            mainScrollView?.Dispose();
            mainScrollView = null;

            if (adapter != null)
            {
                // The data source is cleared before disposal so the adapter no longer holds the
                // view model's Members list.
                adapter.DataSource = null;
                adapter.Dispose();
                adapter = null;
            }

            noPhoneText?.Dispose();
            noPhoneText = null;
            noAddressText?.Dispose();
            noAddressText = null;
            noEmailText?.Dispose();
            noEmailText = null;
            unauthorityMessage?.Dispose();
            unauthorityMessage = null;
            updateSignInEmailView?.Dispose();
            updateSignInEmailView = null;
            updateSignInMobileView?.Dispose();
            updateSignInMobileView = null;
            signInEmailConfirmView?.Dispose();
            signInEmailConfirmView = null;
            signInMobileConfirmView?.Dispose();
            signInMobileConfirmView = null;
            updateSignInEmailDismissView?.Dispose();
            updateSignInEmailDismissView = null;
            updateSignInMobileDismissView?.Dispose();
            updateSignInMobileDismissView = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tapping the whole row toggles the switch, and the two-way binding then updates
        /// SmsNotificationsEnabled.
        /// </summary>
        private void ToggleSmsNotificationOption(object sender, EventArgs e)
        {
            smsNotificationToggle.Toggle();
        }

        private void ToolbarOnNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.BackCommand.Execute(null);
        }

        /// <summary>
        /// Maps the tapped address slot to the option used when it was rendered: postal Option1,
        /// residential Option2, alternate Option3. Senders that are not FrameLayouts and unknown
        /// ids are ignored.
        /// </summary>
        private void PrimaryAddressClick(object sender, EventArgs e)
        {
            if (sender is FrameLayout layout)
            {
                switch (layout.Id)
                {
                    case Resource.Id.LayoutPostalAddress:
                        ViewModel.OnAddressNavigationCommand.Execute(PaymentMode.Option1);
                        break;
                    case Resource.Id.LayoutResidentialAddress:
                        ViewModel.OnAddressNavigationCommand.Execute(PaymentMode.Option2);
                        break;
                    case Resource.Id.LayoutAlternateAddress:
                        ViewModel.OnAddressNavigationCommand.Execute(PaymentMode.Option3);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the tapped phone slot to its option: mobile Option1, home Option2, alternate
        /// Option3. This matches the mapping in AddContentDetails.
        /// </summary>
        private void PrimaryPhoneClick(object sender, EventArgs e)
        {
            if (sender is FrameLayout layout)
            {
                var layoutId = layout.Id;

                switch (layoutId)
                {
                    case Resource.Id.LayoutHomePhone:
                        ViewModel.OnPhoneNavigationCommand.Execute(PaymentMode.Option2);
                        break;
                    case Resource.Id.LayoutMobilePhone:
                        ViewModel.OnPhoneNavigationCommand.Execute(PaymentMode.Option1);
                        break;
                    case Resource.Id.LayoutAlternatePhone:
                        ViewModel.OnPhoneNavigationCommand.Execute(PaymentMode.Option3);
                        break;
                }
            }
        }

        /// <summary>
        /// Both the primary and the alternate email slots open the same ContactEditDialog. Any
        /// fragment already registered under the dialog's tag is removed in the same transaction,
        /// so only one copy is shown. The transaction is added to the back stack, so the back
        /// button closes the dialog.
        /// </summary>
        private void PrimaryEmailClick(object sender, EventArgs args)
        {
            ViewModel.LogPrimaryEmailEvent();
            var transaction = Activity?.SupportFragmentManager.BeginTransaction();
            var previousInstance = Activity?.SupportFragmentManager.FindFragmentByTag("ToggleSignInMobile");

            if (previousInstance != null)
            {
                transaction?.Remove(previousInstance);
            }

            transaction?.AddToBackStack(null);
            var dialog = new ContactEditDialog(ViewModel);
            // Unsubscribed again in ContactEditDialog_OnDismiss, so the dialog does not keep this
            // fragment referenced after it closes.
            dialog.OnDismissOrOnSuccess += ContactEditDialog_OnDismiss;
            dialog.Show(transaction, "ToggleSignInMobile");
        }

        /// <summary>
        /// Runs when the dialog is dismissed or succeeds. It unhooks itself, broadcasts a
        /// ContactChangedMessage through the shared messenger, and then hides the keyboard.
        /// </summary>
        private void ContactEditDialog_OnDismiss(object sender, EventArgs e)
        {
            if (sender is ContactEditDialog view)
                view.OnDismissOrOnSuccess -= ContactEditDialog_OnDismiss;

            messenger.Value.Send(new ContactChangedMessage(this, true));
            try
            {
                // The keyboard is hidden 100 ms later rather than at once. Any exception from
                // posting is swallowed, so a detached view cannot break the dismiss path.
                View?.PostDelayed(HideKeyboard, 100);
            }
            catch (System.Exception) { }
        }

        private void HideKeyboard()
        {
            // Uses the first context available, from the fragment's Context through its Activity
            // to the application context. A null WindowToken is passed through when the view is
            // already gone.
            var imm = (Context ?? Activity ?? Android.App.Application.Context)
                .GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>();

            imm?.HideSoftInputFromWindow(View?.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Renders one phone slot. Option2 is home, Option3 is alternate, and any other value, such
        /// as Option1, falls back to the mobile layout and mobile strings. The alternate slot gets
        /// the primary title but keeps the mobile "none" text.
        /// </summary>
        private void AddContentDetails(PaymentMode type, PhoneDetails viewModel)
        {
            var title = GetString(Resource.String.MyDetails_Phone_Mobile);
            var noNumberTitle = GetString(Resource.String.MyDetails_Phone_Mobile_None);

            FrameLayout layout = mobilePhoneLayout;
            switch (type)
            {
                case PaymentMode.Option2:
                    layout = homePhoneLayout;
                    title = GetString(Resource.String.MyDetails_Phone_Home);
                    noNumberTitle = GetString(Resource.String.MyDetails_Phone_Home_None);
                    break;
                case PaymentMode.Option3:
                    layout = alternatePhoneLayout;
                    title = GetString(Resource.String.MyDetails_Phone_Primary);
                    break;
            }

            View itemView;
            // The slot holds at most one template as child 0. Its id shows which template is
            // present, so a template is inflated only when the wanted one is missing. For example,
            // a home number becoming null swaps PhoneContainer for the NoContactLayout template.
            var childView = layout.GetChildAt(0);

            if (viewModel != null)
            {
                if (childView == null || childView.Id != Resource.Id.PhoneContainer)
                {
                    itemView = LayoutInflater.Inflate(Resource.Layout.ContactPhoneFrame,
                        layout.Parent as ViewGroup, false);
                    AddView(childView, layout, itemView);
                }

                SetTextView(layout, Resource.Id.TextType, title);
                SetTextView(layout, Resource.Id.PhoneText, viewModel.DisplayFormattedNumber);

                var phoneActionImage = layout.FindViewById<ImageView>(Resource.Id.HomeActionImage);

                // The action image is present only in the phone template, and it is shown when the
                // number is flagged unknown.
                if (phoneActionImage != null)
                    phoneActionImage.Visibility = viewModel.IsUnknown ? ViewStates.Visible : ViewStates.Gone;

                // Only the alternate slot (Option3) goes on to update the SMS-change indicator.
                // Every other phone slot stops here.
                if (type != PaymentMode.Option3)
                    return;

                var smsOverrideIndicator =
                    layout.FindViewById<TextView>(Resource.Id.TextMobileNumberChange);

                if (smsOverrideIndicator != null)
                    smsOverrideIndicator.Visibility =
                        viewModel.IsSmsOptIn ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                if (childView == null || childView.Id != Resource.Id.NoContactLayout)
                {
                    itemView = LayoutInflater.Inflate(Resource.Layout.ContactPhoneNumberNoneFrame,
                        layout.Parent as ViewGroup, false);
                    AddView(childView, layout, itemView);
                }

                SetTextView(layout, Resource.Id.TextTitleNoContact, noNumberTitle);
            }
        }

        /// <summary>
        /// Option1 renders the primary email slot, and any other option renders the alternate slot.
        /// An empty or null address counts as missing and shows the "none" template.
        /// </summary>
        private void AddContentEmailView(PaymentMode type, string content)
        {
            FrameLayout layout;
            View itemView;

            layout = type == PaymentMode.Option1 ? primaryEmailLayout : alternateEmailLayout;
            var title = type == PaymentMode.Option1
                ? GetString(Resource.String.MyDetails_MyEmail_Primary)
                : GetString(Resource.String.MyDetails_MyEmail_Alternate);
            var childView = layout.GetChildAt(0);

            if (!string.IsNullOrEmpty(content))
            {
                if (childView == null || !(childView.Id == Resource.Id.EmailLayout))
                {
                    itemView = LayoutInflater.Inflate(Resource.Layout.ContactEmailFrame,
                        layout.Parent as ViewGroup, false);
                    AddView(childView, layout, itemView);
                }

                SetTextView(layout, Resource.Id.TextTitleWithIcon, title);
                SetTextView(layout, Resource.Id.TextContent, content);
            }
            else
            {
                if (childView == null || !(childView.Id == Resource.Id.NoContactLayout))
                {
                    itemView = LayoutInflater.Inflate(Resource.Layout.ContactPhoneNumberNoneFrame,
                        layout.Parent as ViewGroup, false);
                    AddView(childView, layout, itemView);
                }

                SetTextView(layout, Resource.Id.TextTitleNoContact, GetString(Resource.String.MyDetails_MyEmail_None));
            }

            // Recomputed after every email update, whichever slot changed. HasNoEmail gives the
            // no-email alert in the first colour. Otherwise a primary email flagged unknown gives
            // the email alert in the second colour. In all other cases the text is hidden.
            if (ViewModel.HasNoEmail || (ViewModel.PrimaryEmailViewModel?.IsUnknown ?? false))
            {
                noEmailText.Visibility = ViewStates.Visible;

                noEmailText.Text = ViewModel.HasNoEmail
                    ? GetString(Resource.String.MyDetails_ContactInfo_NoEmailAlert)
                    : GetString(Resource.String.MyDetails_ContactInfo_EmailAlert);

                noEmailText.SetTextColor(new Color(ContextCompat.GetColor(Activity ?? Android.App.Application.Context,
                    ViewModel.HasNoEmail
                        ? Resource.Color.color_322639EE
                        : Resource.Color.color_08225c)));
            }
            else
            {
                noEmailText.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Renders one address slot. Option2 is residential, Option3 is alternate, and any other
        /// value is postal. Only the postal and residential slots count as having a checkbox, which
        /// affects both the heading and the shield icon.
        /// </summary>
        private void AddContentViewAddress(PaymentMode type, PostalAddress2 viewModel)
        {
            var HasCheckBox = type != PaymentMode.Option3;
            var primaryTitle = GetString(Resource.String.MyDetails_MyAddress_Primary);

            // The heading comes from the address itself, or from an empty PostalAddress2 when the
            // address is null. Both take the option, the online-authority flag and the checkbox
            // flag.
            var text = viewModel?.BuildHeading(type, ViewModel.HasOnlineAuthority, HasCheckBox) 
                       ?? new PostalAddress2().BuildHeading(type, ViewModel.HasOnlineAuthority, HasCheckBox);

            FrameLayout layout;
            switch (type)
            {
                case PaymentMode.Option2:
                    layout = residentialAddressLayout;
                    primaryTitle = GetString(Resource.String.MyDetails_MyAddress_Residential);
                    break;
                case PaymentMode.Option3:
                    layout = alternateAddressLayout;
                    break;
                default:
                    layout = postalAddressLayout;
                    break;
            }

            var childView = layout.GetChildAt(0);
            if (viewModel != null)
            {
                if (childView == null || childView.Id != Resource.Id.AddressLayout)
                {
                    var itemView = LayoutInflater.Inflate(Resource.Layout.ContactAddressFrame,
                        layout.Parent as ViewGroup, false);
                    AddView(childView, layout, itemView);
                }

                SetTextView(layout, Resource.Id.AddressTitleText, text);
                SetTextView(layout, Resource.Id.AddressText, viewModel.FormattedAddress);

                var RiskShield = layout.FindViewById<ImageView>(Resource.Id.imgRiskShield);

                // The shield is shown only for postal or residential addresses whose
                // NeedsAttention check returns true for the current online-authority flag.
                if (RiskShield != null)
                    RiskShield.Visibility = HasCheckBox && viewModel.NeedsAttention(ViewModel.HasOnlineAuthority) ?
                        ViewStates.Visible :
                        ViewStates.Gone;
            }
            else
            {
                if (childView == null || childView.Id != Resource.Id.NoContactLayout)
                {
                    var itemView = LayoutInflater.Inflate(Resource.Layout.ContactPhoneNumberNoneFrame,
                        layout.Parent as ViewGroup, false);
                    AddView(childView, layout, itemView);
                }

                // The alternate slot keeps the primary address title here, because only Option2
                // replaces it.
                SetTextView(layout, Resource.Id.TextTitleNoContact, primaryTitle);
            }
        }

        /// <summary>
        /// Installs a freshly inflated template. With no current child it is added, and otherwise
        /// ViewMarginExtensions.ReplaceView swaps it in for the existing child. RequestLayout makes
        /// the slot measure again for the new content.
        /// </summary>
        private static void AddView(View currentView, ViewGroup layout, View itemView)
        {
            if (currentView == null)
            {
                layout.AddView(itemView);
            }
            else
            {
                ViewMarginExtensions.ReplaceView(currentView, itemView);
            }

            layout.RequestLayout();
        }

        /// <summary>
        /// A missing id is skipped silently, so templates that lack a field, such as the "none"
        /// frame without a content text, need no special case.
        /// </summary>
        private static void SetTextView(View layout, int resourceId, string contain)
        {
            var childText = layout?.FindViewById<TextView>(resourceId);
            if (childText != null)
                childText.Text = contain;
        }

        /// <summary>
        /// Centres the whole unauthority message and makes bold its first N characters, where N is
        /// the length of the action-text string. For example, an action text of 12 characters bolds
        /// characters 0 to 11. The message must be at least that long, or SetSpan rejects the
        /// range.
        /// </summary>
        private void SetUnauthorityTextStyle(TextView textView)
        {
            var target = textView;

            if (target == null)
                return;

            var rawText = GetString(Resource.String.MyDetails_UnauthorityMessage);

            var coloredPart = GetString(Resource.String.MyAuthorities_ActionText).Length;

            var spannable = new SpannableString(rawText);
            var center = new AlignmentSpanStandard(Layout.Alignment.AlignCenter);
            var bold = new StyleSpan(TypefaceStyle.Bold);
            spannable.SetSpan(center, 0, rawText.Length, SpanTypes.ExclusiveExclusive);
            spannable.SetSpan(bold, 0, coloredPart, SpanTypes.ExclusiveExclusive);

            target.TextFormatted = spannable;
        }

        /// <summary>
        /// Passes true when the confirm view was tapped and false for the dismiss view, the only
        /// other view this handler is attached to.
        /// </summary>
        private void SignInEmailOnClick(object sender, EventArgs e)
        {
            bool isEmail = sender == signInEmailConfirmView;
            ViewModel.UpdateSignInEmailCommand.Execute(isEmail);
        }

        /// <summary>
        /// Same rule as the email handler: true for the mobile confirm view and false for its
        /// dismiss view.
        /// </summary>
        void SignInMobileOnClick(object sender, EventArgs e)
        {
            bool isMobile = sender == signInMobileConfirmView;
            ViewModel.UpdateSignInMobileCommand.Execute(isMobile);
        }

        #endregion
    }
}
