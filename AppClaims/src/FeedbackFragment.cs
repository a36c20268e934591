/*
 * Runs an Android feedback form that lets the user pick a feedback type and feature, write a
 * description, and optionally share contact details, all kept in sync with a FeedbackViewModel.
 * OnCreate fills the view model, either from arguments taken once from the parameter store or from
 * the saved bundle. OnCreateView then looks up every widget, and AttachBindings links the widgets
 * to view-model properties in both directions. OnResume and OnPause attach and detach the click
 * and Submitted handlers as a pair. OnFieldValidated shows each field's error label, announces it
 * for accessibility, and scrolls to the field. ReleaseAndroidReferences disposes and nulls every
 * cached widget.
 */
using System;
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public partial class FeedbackFragment : FormFragment<FeedbackViewModel>
    {
        /// <summary>
        /// Bundle keys used by OnSaveInstanceState to write form state and by OnCreate to read it
        /// back. Both sides must use the same constant, or a restored screen comes back with that
        /// field empty.
        /// </summary>
        private const string TYPE_SELETED = "TYPE_SELETED";
        private const string FEATURE_SELETED = "FEATURE_SELETED";
        private const string DESCRIPTION_TEXT = "DESCRIPTION_TEXT";
        private const string INCLUDE_SYSTEM_DATA = "INCLUDE_SYSTEM_DATA";
        private const string SHARE_CONTACT_DETAILS = "SHARE_CONTACT_DETAILS";
        private const string CONTACT_NAME = "CONTACT_NAME";
        private const string IS_CONTACT_DETAILS_LOADED = "IS_CONTACT_DETAILS_LOADED";
        private const string CONTACT_NUMBER = "CONTACT_NUMBER";
        private const string CONTACT_EMAIL_ADDRESS = "CONTACT_EMAIL_ADDRESS";

        /// <summary>
        /// Resolved from the Autofac container on first access only. Only the fresh-start branch of
        /// OnCreate touches it, so a restored fragment never resolves the store.
        /// </summary>
        readonly Lazy<IParameterStore> parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        private Toolbar toolbar;
        private ScrollView scrollView;
        private ViewGroup linearBackground;
        private Button buttonSend;
        private OptionRadioGroup radioGroupType;
        private OptionRadioGroup radioGroupFeature;
        private EditText editTextDescription;
        private CheckBox checkBoxContactDetails;
        private TextView textViewType;
        private TextView textViewTypeLabel;
        private TextView textViewFeature;
        private TextView textViewFeatureLabel;
        private TextView textViewDescription;
        private TextView textViewDescriptionLabel;
        private Switch switchContactDetails;
        private TextView buttonSendLabel;
        private TextView textViewContactDetailsLabel;
        private TextView textViewContactNameLabel;
        private TextView textViewContactName;
        private TextView textViewContactNumberLabel;
        private TextView textViewContactNumber;
        private TextView textViewContactEmailAddressLabel;
        private TextView textViewContactEmailAddress;
        private EditText editContactName;
        private EditText editContactNumber;
        private EditText editContactEmailAddress;
        private View viewDescription;
        private View viewContactName;
        private View viewContactNumber;
        private View viewContactEmailAddress;
        private Button buttonPrivacy;
        private Button buttonClose;
        /// <summary>
        /// Created in OnCreateView with the Changing type enabled. SetVisibility uses it to animate
        /// the contact-detail views as they are shown or hidden; if it is null, visibility changes
        /// happen without animation.
        /// </summary>
        private LayoutTransition transitions;

        public FeedbackFragment()
        {
        }

        /// <summary>
        /// The JNI-handle constructor that Xamarin.Android calls when it needs a managed wrapper
        /// for an existing Java fragment instance.
        /// </summary>
        public FeedbackFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The toolbar is installed as the action bar only when the host is MainActivity. Under
            // any other host, the toolbar keeps its XML defaults and gets no back icon or title.
            // OnCreateView has already run at this point in the lifecycle, so the toolbar field is
            // set.
            if (Activity is MainActivity activity)
            {
                activity.SetSupportActionBar(toolbar);
                toolbar.SetNavigationContentDescription(Resource.String.global_back);
                toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
                toolbar.SetTitle(Resource.String.mob_021_give_feedback);
            }

            BindingFactory.SetCommand(buttonPrivacy, ViewModel.MessageCommand);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A null bundle means a fresh start. The prefilled arguments are taken from the
            // parameter store using the activity intent. Because the call is get-and-remove, they
            // are applied once and not again if the fragment is recreated. A result that is not
            // FeedbackArguments leaves the view model as it is.
            if (savedInstanceState is null)
            {
                var result = parameterStore.Value
                    .GetAndRemoveParameter(Activity!.Intent) as FeedbackArguments;

                if (result != null)
                {
                    ViewModel.ApplyPrefilledInput(result);
                }
            }
            else
            {
                // On restore, every form field is read back under the same keys
                // OnSaveInstanceState wrote. A missing string key yields null and a missing
                // boolean yields false.
                ViewModel.TypeSelected = savedInstanceState.GetString(TYPE_SELETED);
                ViewModel.FeatureSelected = savedInstanceState.GetString(FEATURE_SELETED);
                ViewModel.DescriptionText = savedInstanceState.GetString(DESCRIPTION_TEXT);
                ViewModel.IncludeSystemData = savedInstanceState.GetBoolean(INCLUDE_SYSTEM_DATA);
                ViewModel.ShareContactDetails = savedInstanceState.GetBoolean(SHARE_CONTACT_DETAILS);
                ViewModel.ContactName = savedInstanceState.GetString(CONTACT_NAME);
                ViewModel.ContactNumber = savedInstanceState.GetString(CONTACT_NUMBER);
                ViewModel.ContactEmailAddress = savedInstanceState.GetString(CONTACT_EMAIL_ADDRESS);
            }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Feedback_Fragment, container, false);
            ScreenName = StringTable2.Text066;
            // Each widget is found by layout id and cast with "as", so a missing id or a wrong
            // type leaves the field null rather than throwing here. The later event and binding
            // code uses these fields without null checks.
            toolbar = view?.FindViewById<Android.Views.View>(Resource.Id.toolbar) as Toolbar;
            scrollView = view?.FindViewById<Android.Views.View>(Resource.Id.scrollView) as Android.Widget.ScrollView;
            linearBackground = view?.FindViewById<Android.Views.View>(Resource.Id.linear_background) as ViewGroup;
            buttonSend = view?.FindViewById<Android.Views.View>(Resource.Id.button_send) as Android.Widget.Button;
            radioGroupType = view?.FindViewById<Android.Views.View>(Resource.Id.radioGroupType) as OptionRadioGroup;
            radioGroupFeature = view?.FindViewById<Android.Views.View>(Resource.Id.radioGroupFeature) as OptionRadioGroup;
            editTextDescription = view?.FindViewById<Android.Views.View>(Resource.Id.editTextDescription) as Android.Widget.EditText;
            checkBoxContactDetails = view?.FindViewById<Android.Views.View>(Resource.Id.checkBox) as Android.Widget.CheckBox;
            textViewType = view?.FindViewById<Android.Views.View>(Resource.Id.textViewType) as Android.Widget.TextView;
            textViewTypeLabel = view?.FindViewById<Android.Views.View>(Resource.Id.textViewTypeLabel) as Android.Widget.TextView;
            textViewFeature = view?.FindViewById<Android.Views.View>(Resource.Id.textViewFeature) as Android.Widget.TextView;
            textViewFeatureLabel = view?.FindViewById<Android.Views.View>(Resource.Id.textViewFeatureLabel) as Android.Widget.TextView;
            textViewDescription = view?.FindViewById<Android.Views.View>(Resource.Id.textViewDescription) as Android.Widget.TextView;
            textViewDescriptionLabel = view?.FindViewById<Android.Views.View>(Resource.Id.textViewDescriptionLabel) as Android.Widget.TextView;
            switchContactDetails = view?.FindViewById<Android.Views.View>(Resource.Id.switchContactDetails) as Android.Widget.Switch;
            viewDescription = view?.FindViewById<Android.Views.View>(Resource.Id.viewDescription);
            // In this contact block, each field ending in Label is looked up by the id without
            // that suffix, and the other way round. Throughout this class, textViewContactName,
            // textViewContactNumber and textViewContactEmailAddress are the views that receive
            // validation messages.
            textViewContactNameLabel = view?.FindViewById<Android.Views.View>(Resource.Id.textViewContactName) as Android.Widget.TextView;
            editContactName = view?.FindViewById<Android.Views.View>(Resource.Id.editTextContactName) as Android.Widget.EditText;
            textViewContactName = view?.FindViewById<Android.Views.View>(Resource.Id.textViewContactNameLabel) as Android.Widget.TextView;
            viewContactName = view?.FindViewById<Android.Views.View>(Resource.Id.viewContactName);
            textViewContactNumberLabel = view?.FindViewById<Android.Views.View>(Resource.Id.textViewContactNumber) as Android.Widget.TextView;
            editContactNumber = view?.FindViewById<Android.Views.View>(Resource.Id.editTextContactNumber) as Android.Widget.EditText;
            textViewContactNumber = view?.FindViewById<Android.Views.View>(Resource.Id.textViewContactNumberLabel) as Android.Widget.TextView;
            viewContactNumber = view?.FindViewById<Android.Views.View>(Resource.Id.viewContactNumber);
            textViewContactEmailAddressLabel = view?.FindViewById<Android.Views.View>(Resource.Id.textViewContactEmailAddress) as Android.Widget.TextView;
            editContactEmailAddress = view?.FindViewById<Android.Views.View>(Resource.Id.editTextContactEmailAddress) as Android.Widget.EditText;
            textViewContactEmailAddress = view?.FindViewById<Android.Views.View>(Resource.Id.textViewContactEmailAddressLabel) as Android.Widget.TextView;
            viewContactEmailAddress = view?.FindViewById<Android.Views.View>(Resource.Id.viewContactEmailAddress);
            buttonSendLabel = view?.FindViewById<Android.Views.View>(Resource.Id.buttonSendLabel) as Android.Widget.TextView;
            textViewContactDetailsLabel = view?.FindViewById<Android.Views.View>(Resource.Id.textViewContactDetailsLabel) as Android.Widget.TextView;
            buttonClose = view?.FindViewById<Android.Views.View>(Resource.Id.buttonClose) as Android.Widget.Button;
            buttonPrivacy = view?.FindViewById<Android.Views.View>(Resource.Id.buttonPrivacy) as Android.Widget.Button;

            // Enabling Changing makes the transition also animate layout changes that are not
            // caused by adding or removing views. SetVisibility drives HideChild and ShowChild on
            // it explicitly.
            transitions = new LayoutTransition();
            transitions.EnableTransitionType(LayoutTransitionType.Changing);

            // Must come after the lookups above, because it uses the radio groups and their
            // labels.
            EditFeedbackReason();
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are added here and removed in OnPause, so each resume adds exactly one
            // subscription. Adding them in OnCreateView instead would stack duplicates every time
            // the view is rebuilt.
            buttonSend.Click += ButtonSend_Click;
            buttonClose.Click += ButtonClose_Click;
            ViewModel.Submitted += ClosePage;
            toolbar.NavigationClick += Toolbar_NavigationClick;
        }

        public override void OnPause()
        {
            buttonSend.Click -= ButtonSend_Click;
            buttonClose.Click -= ButtonClose_Click;
            ViewModel.Submitted -= ClosePage;
            toolbar.NavigationClick -= Toolbar_NavigationClick;
            base.OnPause();
        }

        /// <summary>
        /// Writes under the keys that OnCreate reads back. IS_CONTACT_DETAILS_LOADED is also
        /// written here.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(TYPE_SELETED, ViewModel.TypeSelected);
            outState.PutString(FEATURE_SELETED, ViewModel.FeatureSelected);
            outState.PutString(DESCRIPTION_TEXT, ViewModel.DescriptionText);
            outState.PutBoolean(SHARE_CONTACT_DETAILS, ViewModel.ShareContactDetails);
            outState.PutString(CONTACT_NAME, ViewModel.ContactName);
            outState.PutBoolean(INCLUDE_SYSTEM_DATA, ViewModel.IncludeSystemData);
            outState.PutBoolean(IS_CONTACT_DETAILS_LOADED, ViewModel.IsContactDetailsLoaded);
            outState.PutString(CONTACT_NUMBER, ViewModel.ContactNumber);
            outState.PutString(CONTACT_EMAIL_ADDRESS, ViewModel.ContactEmailAddress);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// The value parameter is true when the field passed validation. For example, TypeSelected
        /// with value false puts radioGroupType into its error state and may scroll to it; value
        /// true clears the error state. When isFop is set, the error text, a global error string
        /// and the field label are joined and announced for accessibility. Field names not listed
        /// here are ignored.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string validationMessage, bool isFop, ref bool value)
        {
            switch (fieldName)
            {
                case "TypeSelected":
                    radioGroupType.SetErrorState(!value);
                    WhereHandlerErrorLabelIsFocusable(value, isFop, textViewType, radioGroupType, true);
                    if (isFop)
                    {
                        textViewTypeLabel.AnnounceForAccessibility(textViewType.Text + Context?.GetString(Resource.String.global_error) + textViewTypeLabel.Text);
                    }
                    break;
                case "FeatureSelected":
                    radioGroupFeature.SetErrorState(!value);
                    WhereHandlerErrorLabelIsFocusable(value, isFop, textViewFeature, radioGroupFeature, true);
                    if (isFop)
                    {
                        textViewFeature.AnnounceForAccessibility(textViewFeature.Text + Context?.GetString(Resource.String.global_error) + textViewFeatureLabel.Text);
                    }
                    break;
                case "DescriptionText":
                    // The description error label is shown only while the field is invalid. Its
                    // text is set to the message every time, even when it is hidden.
                    textViewDescription.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
                    WhereHandlerErrorLabelIsFocusable(value, isFop, textViewDescription, editTextDescription, true);
                    textViewDescription.Text = validationMessage;
                    if (isFop)
                    {
                        textViewDescription.AnnounceForAccessibility(textViewDescription.Text + Context?.GetString(Resource.String.global_error) + textViewDescriptionLabel.Text);
                    }
                    break;
                case "ContactName":
                    // The contact inputs can be hidden by the share switch. An error label is
                    // therefore shown only if its edit field is visible and the value is invalid.
                    // For example, with the edit field Gone the label is Gone whatever the result.
                    // With the field Visible and value false, the label becomes Visible. The same
                    // visibility flag also stops the scroll-to-error step.
                    bool isErrorLabelNameVisible = editContactName.Visibility == ViewStates.Visible;
                    textViewContactName.Visibility = !isErrorLabelNameVisible ? ViewStates.Gone : value ? ViewStates.Gone : ViewStates.Visible;
                    textViewContactName.Text = validationMessage;
                    WhereHandlerErrorLabelIsFocusable(value, isFop, textViewContactName, editContactName, isErrorLabelNameVisible);
                    if (isFop)
                    {
                        textViewDescription.AnnounceForAccessibility(textViewContactName.Text + Context?.GetString(Resource.String.global_error) + textViewContactNameLabel.Text);
                    }
                    break;
                case "ContactNumber":
                    bool isErrorNumberLabelVisible = editContactNumber.Visibility == ViewStates.Visible;
                    textViewContactNumber.Visibility = !isErrorNumberLabelVisible ? ViewStates.Gone : value ? ViewStates.Gone : ViewStates.Visible;
                    textViewContactNumber.Text = validationMessage;
                    WhereHandlerErrorLabelIsFocusable(value, isFop, textViewContactNumber, editContactNumber, isErrorNumberLabelVisible);
                    if (isFop)
                    {
                        textViewDescription.AnnounceForAccessibility(textViewContactNumber.Text + Context?.GetString(Resource.String.global_error) + textViewContactNumberLabel.Text);
                    }
                    break;
                case "ContactEmailAddress":
                    bool isErrorLabelEmailVisible = editContactEmailAddress.Visibility == ViewStates.Visible;
                    textViewContactEmailAddress.Visibility = !isErrorLabelEmailVisible ? ViewStates.Gone : value ? ViewStates.Gone : ViewStates.Visible;
                    textViewContactEmailAddress.Text = validationMessage;
                    WhereHandlerErrorLabelIsFocusable(value, isFop, textViewContactEmailAddress, editContactEmailAddress, isErrorLabelEmailVisible);
                    if (isFop)
                    {
                        textViewDescription.AnnounceForAccessibility(textViewContactEmailAddress.Text + Context?.GetString(Resource.String.global_error) + textViewContactEmailAddressLabel.Text);
                    }
                    break;
            }
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // The view model stores the selected radio button's text, and the view stores the
            // button's id. The converter overloads translate between the two, and CheckedChange
            // pushes user selections back into TypeSelected.
            RegisterBinding(BindingFactory.Bind<string, int>(this, () => ViewModel.TypeSelected, () => radioGroupType.SelectedId, ListStyle.Fourth, null, null)
                .UpdateSourceOn<RadioGroup.CheckedChangeEventArgs>("CheckedChange")
                .WithTargetConverter(ConvertTypeCheckedChanged)
                .WithSourceConverter(ConvertTypeCheckedChanged));
            RegisterBinding(BindingFactory.Bind<string, int>(this, () => ViewModel.FeatureSelected, () => radioGroupFeature.SelectedId, ListStyle.Fourth, null, null)
                .UpdateSourceOn<RadioGroup.CheckedChangeEventArgs>("CheckedChange")
                .WithTargetConverter(ConvertFeatureCheckedChagned)
                .WithSourceConverter(ConvertFeatureCheckedChagned));
            RegisterBinding(BindingFactory.Bind<string, string>(this, () => ViewModel.DescriptionText, () => editTextDescription.Text, ListStyle.Fourth, null, null));
            // This checkbox is bound to IncludeSystemData, not to the contact-sharing flag. The
            // switch below is what drives ShareContactDetails.
            RegisterBinding(BindingFactory.Bind<bool, bool>(this, () => ViewModel.IncludeSystemData, () => checkBoxContactDetails.Checked, ListStyle.Fourth, false, false)
                .UpdateSourceOn<CompoundButton.CheckedChangeEventArgs>("CheckedChange"));
            RegisterBinding(BindingFactory.Bind<bool, bool>(this, () => ViewModel.ShareContactDetails, () => switchContactDetails.Checked, ListStyle.Fourth, false, false)
                .UpdateSourceOn<CompoundButton.CheckedChangeEventArgs>("CheckedChange"));
            // A source-only binding whose OnChanged callback shows or hides the contact block
            // whenever ShareContactDetails changes. This covers both the user flipping the switch
            // and values set in OnCreate.
            RegisterBinding(BindingFactory.BindSource<bool>(this, () => ViewModel.ShareContactDetails, ListStyle.First, false, false)
                .OnChanged(ShareContactDetailsChanged));
            RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.ContactName, () => editContactName.Text, ListStyle.Fourth, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.ContactNumber, () => editContactNumber.Text, ListStyle.Fourth, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.ContactEmailAddress, () => editContactEmailAddress.Text, ListStyle.Fourth, null, null));
        }

        /// <summary>
        /// Each cached widget's Java peer is disposed and its field nulled, so no handle outlives
        /// the view. The support action bar is cleared because the toolbar it pointed to has just
        /// been disposed. Base cleanup runs last.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            scrollView?.Dispose();
            scrollView = null;
            linearBackground?.Dispose();
            linearBackground = null;
            toolbar?.Dispose();
            toolbar = null;
            buttonSend?.Dispose();
            buttonSend = null;
            radioGroupType?.Dispose();
            radioGroupType = null;
            radioGroupFeature?.Dispose();
            radioGroupFeature = null;
            editTextDescription?.Dispose();
            editTextDescription = null;
            checkBoxContactDetails?.Dispose();
            checkBoxContactDetails = null;
            textViewType?.Dispose();
            textViewType = null;
            textViewTypeLabel?.Dispose();
            textViewTypeLabel = null;
            textViewFeature?.Dispose();
            textViewFeature = null;
            textViewFeatureLabel?.Dispose();
            textViewFeatureLabel = null;
            textViewDescription?.Dispose();
            textViewDescription = null;
            textViewDescriptionLabel?.Dispose();
            textViewDescriptionLabel = null;
            buttonClose?.Dispose();
            buttonClose = null;
            switchContactDetails?.Dispose();
            switchContactDetails = null;
            textViewContactDetailsLabel?.Dispose();
            textViewContactDetailsLabel = null;
            buttonPrivacy?.Dispose();
            buttonPrivacy = null;
            buttonSendLabel?.Dispose();
            buttonSendLabel = null;
            textViewContactNameLabel?.Dispose();
            textViewContactNameLabel = null;
            editContactName?.Dispose();
            editContactName = null;
            textViewContactName?.Dispose();
            textViewContactName = null;
            textViewContactNumberLabel?.Dispose();
            textViewContactNumberLabel = null;
            editContactNumber?.Dispose();
            editContactNumber = null;
            textViewContactNumber?.Dispose();
            textViewContactNumber = null;
            textViewContactEmailAddressLabel?.Dispose();
            textViewContactEmailAddressLabel = null;
            editContactEmailAddress?.Dispose();
            editContactEmailAddress = null;
            textViewContactEmailAddress?.Dispose();
            textViewContactEmailAddress = null;
            viewDescription?.Dispose();
            viewDescription = null;
            viewContactName?.Dispose();
            viewContactName = null;
            viewContactNumber?.Dispose();
            viewContactNumber = null;
            viewContactEmailAddress?.Dispose();
            viewContactEmailAddress = null;
            transitions?.Dispose();
            transitions = null;
            if (Activity is MainActivity activity)
            {
                activity.SetSupportActionBar(null);
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Looks up the radio button with the given id under the fragment's root view and returns
        /// its text. It returns null when the view is not created yet or no view has that id, so an
        /// empty selection maps to a null string in the view model.
        /// </summary>
        private string GetSelectedStringValue(int radioGroupId)
        {
            var rootView = View;
            if (rootView == null)
                return null;

            var selectedRadioButton = rootView.FindViewById<RadioButton>(radioGroupId);
            if (selectedRadioButton == null)
                return null;

            return selectedRadioButton.Text;
        }

        /// <summary>
        /// Scans only the direct children of the group and returns the id of the first RadioButton
        /// whose text equals the value. It returns 0 when nothing matches, including a null value
        /// whenever every button has text. So a view-model string that matches no label selects no
        /// id.
        /// </summary>
        private int findIdByValue(OptionRadioGroup radioGroup, string value)
        {

            for (int i = 0; i < radioGroup.ChildCount; i++)
            {
                View view = radioGroup.GetChildAt(i);

                if (view is RadioButton radioButton)
                {
                    if (radioButton.Text == value)
                    {
                        return view.Id;
                    }
                }
            }
            return 0;
        }

        private void Toolbar_NavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            Activity.OnBackPressed();
        }

        /// <summary>
        /// Links each radio group to the label that shows its error. It also extends the type and
        /// feature labels' content descriptions with a status string, so screen readers read the
        /// added phrase after the label text.
        /// </summary>
        private void EditFeedbackReason()
        {
            this.radioGroupType.ErrorLabel = textViewType;
            this.radioGroupFeature.ErrorLabel = textViewFeature;
            this.textViewTypeLabel.ContentDescription = textViewTypeLabel.Text + GetString(Resource.String.global_status_part2);
            this.textViewFeatureLabel.ContentDescription = textViewFeatureLabel.Text + GetString(Resource.String.global_status_part2);
        }

        /// <summary>
        /// The send button forwards to the view model's diagnostic-info navigation. It does not
        /// submit anything itself.
        /// </summary>
        private void ButtonSend_Click(object sender, EventArgs e)
        {
            ViewModel.NavigateToDiagnosticInfo();
        }

        /// <summary>
        /// The close button runs SendFeedbackCommand. When the view model later raises Submitted,
        /// ClosePage leaves the screen.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            ViewModel.SendFeedbackCommand.Execute(null);
        }
        
        private void ClosePage(object sender, EventArgs e)
        {
            Activity.OnBackPressed();
        }

        private void ShareContactDetailsChanged()
        {
            ShowOrHideContactDetails(ViewModel.ShareContactDetails);
        }

        /// <summary>
        /// Every contact-related view is first switched together. The error labels are then
        /// re-evaluated, so a label appears only if it already holds a message and sharing is on.
        /// For example, with sharing on and an empty email message, the email error label stays
        /// Gone while its input shows.
        /// </summary>
        private void ShowOrHideContactDetails(bool shareContactDetails)
        {
            var visibilityValue = shareContactDetails
                ? ViewStates.Visible
                : ViewStates.Gone;

            View[] contactDetailsViews =
            {
                buttonSendLabel,
                textViewContactDetailsLabel,
                textViewContactNameLabel,
                textViewContactName,
                textViewContactEmailAddressLabel,
                textViewContactEmailAddress,
                textViewContactNumberLabel,
                textViewContactNumber,
                editContactName,
                editContactEmailAddress,
                editContactNumber,
                viewContactName,
                viewContactEmailAddress,
                viewDescription
            };

            SetVisibility(visibilityValue, contactDetailsViews);

            textViewContactEmailAddress.Visibility = !string.IsNullOrEmpty(textViewContactEmailAddress.Text) && shareContactDetails
                ? ViewStates.Visible
                : ViewStates.Gone;

            textViewContactName.Visibility = !string.IsNullOrEmpty(textViewContactName.Text) && shareContactDetails
                ? ViewStates.Visible
                : ViewStates.Gone;

            textViewContactNumber.Visibility = !string.IsNullOrEmpty(textViewContactNumber.Text) && shareContactDetails
                ? ViewStates.Visible
                : ViewStates.Gone;

            // viewContactNumber is not in the toggled list. It stays visible, and only its left
            // margin changes: 0 while sharing, and the global_16 dimension in pixels while hidden.
            // Application resources are used when the fragment has no context, and the margin
            // falls back to 0 if neither is available. The layout params are assigned back so the
            // change takes effect.
            if (viewContactNumber.LayoutParameters is RelativeLayout.LayoutParams layoutParams)
            {
                int leftMargin = 0;

                if (!shareContactDetails)
                {
                    var resources = Context?.Resources ?? Android.App.Application.Context.Resources;
                    leftMargin = resources?.GetDimensionPixelSize(Resource.Dimension.global_16) ?? 0;
                }

                layoutParams.LeftMargin = leftMargin;
                viewContactNumber.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// When a transition exists, each view's pending animation is cleared, and the view is
        /// handed to HideChild or ShowChild with linearBackground as the parent. ShowChild receives
        /// the view's current visibility as the old state. The final loop then sets Visibility
        /// directly on every view, so the end state holds with or without animation.
        /// </summary>
        private void SetVisibility(ViewStates viewState, params View[] views)
        {
            if (transitions != null)
            {
                if (viewState == ViewStates.Gone)
                {

                    foreach (var view in views)
                    {
                        view.ClearAnimation();
                        transitions.HideChild(linearBackground, view, viewState);
                    }
                }
                else
                {
                    foreach (var view in views)
                    {
                        view.ClearAnimation();
                        transitions.ShowChild(linearBackground, view, view.Visibility);
                    }
                }
            }

            foreach (var view in views)
            {
                view.Visibility = viewState;
            }
        }

        /// <summary>
        /// Scrolls to an invalid field only when isFop is set, the value is invalid, the error
        /// label can be shown, the label is not focused, and the scroll view exists. It also does
        /// nothing when the error label is already fully on screen, or when the input is focused
        /// and fully on screen.
        /// </summary>
        private void WhereHandlerErrorLabelIsFocusable(bool isValid, bool isFop, View errorView, View editTextView, bool isErrorLabelVisible = true)
        {
            if (!isFop || isValid || !isErrorLabelVisible || errorView.IsFocused || scrollView == null)
            {
                return;
            }

            if (IsInView(errorView, scrollView) ||
                (editTextView.IsFocused && IsInView(editTextView, scrollView)))
            {
                return;
            }

            // A view that has not been laid out yet has no valid bounds, so the scroll is posted
            // to run after the next layout pass.
            if (errorView.IsLaidOut)
            {
                ScrollAbleView();
            }
            else
            {
                errorView.Post(ScrollAbleView);
            }

            void ScrollAbleView()
            {
                // The scroll target's x stays 0. Its y is the error view's visible top, converted
                // into its direct parent's coordinates. If the parent is not a ViewGroup, y stays
                // 0 and the view scrolls to the top. The input takes focus only if it is
                // focusable.
                int[] point = new int[2];
                var bounds = new Rect();
                errorView.GetLocalVisibleRect(bounds);
                if (errorView.Parent is ViewGroup scrollableView)
                {
                    scrollableView.OffsetDescendantRectToMyCoords(errorView, bounds);
                    point[1] = bounds.Top;
                }

                scrollView.SmoothScrollTo(point[0], point[1]);

                if (editTextView.Focusable)
                {
                    editTextView.RequestFocus();
                }
            }
        }

        /// <summary>
        /// GetDrawingRect includes the current scroll offset, so rect is the visible window in
        /// content coordinates. The view must lie strictly inside it. For example, with rect 200 to
        /// 1000, a view at Top 300 with Height 100 gives 300 to 400, which counts as in view. A
        /// view at Top 200 does not, because its top equals the window top.
        /// </summary>
        private bool IsInView(View view, ScrollView scrollView)
        {
            var rect = new Rect();
            scrollView.GetDrawingRect(rect);
            var viewLocScrollView = view.Top;
            var viewLocBottomScrollView = viewLocScrollView + view.Height;
            if (rect.Top >= viewLocScrollView)
            {
                return false;
            }
            return rect.Bottom > viewLocBottomScrollView;
        }

        /// <summary>
        /// Ignores the id argument and reads the group's current SelectedId directly, which returns
        /// the selected button's text. The string overload below is the reverse mapping, chosen by
        /// parameter type when the binding is configured.
        /// </summary>
        private string ConvertFeatureCheckedChagned(int id)
        {
            return GetSelectedStringValue(radioGroupFeature.SelectedId);
        }

        private int ConvertFeatureCheckedChagned(string value)
        {
            return findIdByValue(radioGroupFeature, value);
        }

        /// <summary>
        /// Works the same way as the feature converters, but for the type radio group.
        /// </summary>
        private string ConvertTypeCheckedChanged(int id)
        {
            return GetSelectedStringValue(radioGroupType.SelectedId);
        }

        private int ConvertTypeCheckedChanged(string value)
        {
            return findIdByValue(radioGroupType, value);
        }
    }
}
