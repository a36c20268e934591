/*
 * Hosts a change-PIN screen that inflates the PIN layout, puts its toolbar in place as the support
 * action bar, and two-way binds the existing, new and confirm fields to ChangePinViewModel's
 * ExistingPin, NewPin and ConfirmNewPin. Handlers for the update button and the view model events
 * are attached in OnResume and detached in OnPause. Tapping update runs UpdatePinCommand with a
 * callback that goes back when the view model passes true. Errors reach the input layouts through
 * two routes: MessageRaised results and base-class field validation. FieldsCleared wipes all three
 * error texts.
 */
using System;
using System.Linq.Expressions;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
   public class ChangePinFragment2 : ViewModelFragment<ChangePinViewModel>, INavigationButtonTitles, ITitleProvider, View.IOnClickListener
    {
        public const string SettingKey = "settings.changepin";
        private TextInputLayout existingPinLayout;
        private TextInputEditText existingPinEditText;
        private TextInputLayout newPinLayout;
        private TextInputEditText newPinEditText;
        private TextInputLayout confirmNewPinLayout;
        private TextInputEditText confirmNewPinEditText;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private Button updatePinButton;

        public ChangePinFragment2()
        {
        }

        /// <summary>
        /// JNI constructor used by the Xamarin runtime when it wraps an existing Java fragment
        /// instance.
        /// </summary>
        public ChangePinFragment2(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            this.ScreenName = StringTable.Text055;

            // Inflating with a null parent means the root layout parameters are not applied
            // against any container.
            var view = inflater.Inflate(Resource.Layout.pin_settings_fragment, null);
            this.toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.existingPinLayout = view.FindViewById<TextInputLayout>(Resource.Id.textinput_existing_pin);
            this.newPinLayout = view.FindViewById<TextInputLayout>(Resource.Id.textinput_new_pin);
            this.confirmNewPinLayout = view.FindViewById<TextInputLayout>(Resource.Id.textinput_confirm_new_pin);
            this.existingPinEditText = view.FindViewById<TextInputEditText>(Resource.Id.edittext_existing_pin);
            this.newPinEditText = view.FindViewById<TextInputEditText>(Resource.Id.edittext_new_pin);
            this.confirmNewPinEditText = view.FindViewById<TextInputEditText>(Resource.Id.edittext_confirm_new_pin);
            this.updatePinButton = view.FindViewById<Button>(Resource.Id.button_continue);

            ((AppCompatActivity)this.Activity).Title = this.GetString(Resource.String.settings_change_pin);

            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                // Once the toolbar is the support action bar, SupportActionBar further down refers
                // to it.
                appCompatActivity.SetSupportActionBar(this.toolbar);
            }

            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back);
            this.toolbar.SetNavigationContentDescription(Resource.String.material_drawer_close);
            // Navigation taps go to OnClick, which performs a back press.
            this.toolbar.SetNavigationOnClickListener(this);
            this.toolbar.SetCollapsible(false);

            if (this.Activity is AppCompatActivity demographicsActivity)
            {
                demographicsActivity.SupportActionBar.SetDisplayShowTitleEnabled(true);
            }

            return view;
        }

        /// <summary>
        /// Shared by the toolbar's back arrow and by a successful PIN update; the view argument is
        /// ignored.
        /// </summary>
        public void OnClick(View v)
        {
            ((AppCompatActivity)this.Activity).OnBackPressed();
        }

        /// <summary>
        /// Runs the base release first, then disposes each view wrapper and nulls it so a second
        /// call skips it.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (this.existingPinLayout != null)
            {
                this.existingPinLayout.Dispose();
                this.existingPinLayout = null;
            }

            if (this.existingPinEditText != null)
            {
                this.existingPinEditText.Dispose();
                this.existingPinEditText = null;
            }

            if (this.newPinLayout != null)
            {
                this.newPinLayout.Dispose();
                this.newPinLayout = null;
            }

            if (this.newPinEditText != null)
            {
                this.newPinEditText.Dispose();
                this.newPinEditText = null;
            }

            if (this.confirmNewPinLayout != null)
            {
                this.confirmNewPinLayout.Dispose();
                this.confirmNewPinLayout = null;
            }

            if (this.confirmNewPinEditText != null)
            {
                this.confirmNewPinEditText.Dispose();
                this.confirmNewPinEditText = null;
            }

            this.toolbar?.Dispose();
            this.toolbar = null;

            this.updatePinButton?.Dispose();
            this.updatePinButton = null;
        }

        /// <summary>
        /// Only drops the view references without disposing them, so the views can be collected
        /// once the view hierarchy is gone.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            this.updatePinButton = null;
            this.existingPinLayout = null;
            this.newPinLayout = null;
            this.existingPinEditText = null;
            this.confirmNewPinEditText = null;
            this.toolbar = null;
            this.newPinEditText = null;
            this.confirmNewPinLayout = null;
        }

        public string GetNextButtonTitle()
        {
            return this.GetString(Resource.String.continue_mobileapp);
        }

        /// <summary>
        /// An empty string is returned for the previous-button title.
        /// </summary>
        public string GetPreviousButtonTitle()
        {
            return string.Empty;
        }

        /// <summary>
        /// Subscribed here and removed in OnPause, so repeated resume and pause cycles never stack
        /// duplicate handlers.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            this.updatePinButton.Click += this.UpdatePinButton_Click;
            this.ViewModel.MessageRaised += this.ViewModel_PinValidation;
            this.ViewModel.FieldsCleared += this.ViewModel_InformationRequest;
        }

        public override void OnPause()
        {
            base.OnPause();

            this.ViewModel.FieldsCleared -= this.ViewModel_InformationRequest;
            this.updatePinButton.Click -= this.UpdatePinButton_Click;
            this.ViewModel.MessageRaised -= this.ViewModel_PinValidation;
        }

        /// <summary>
        /// On FieldsCleared, all three error texts are cleared; the field contents are left alone.
        /// </summary>
        private void ViewModel_InformationRequest(object sender, EventArgs e)
        {
            this.existingPinLayout.Error = null;
            this.newPinLayout.Error = null;
            this.confirmNewPinLayout.Error = null;
        }

        /// <summary>
        /// The view model decides whether to navigate: it calls the callback with true to trigger a
        /// back press through OnClick, and with false to stay.
        /// </summary>
        private void UpdatePinButton_Click(object sender, EventArgs e)
        {
            Action<bool> navigateAction = (shouldNavigate) =>
            {
                if (shouldNavigate)
                {
                    this.OnClick(this.updatePinButton);
                }
            };

            this.ViewModel.UpdatePinCommand.Execute(navigateAction);
        }

        /// <summary>
        /// PinType First targets the existing-PIN field; any other value targets the new-PIN field,
        /// so the confirm field is never flagged here. Focus moves to the targeted field whether or
        /// not the check passed.
        /// </summary>
        private void ViewModel_PinValidation(object sender, PinResultEventArgs e)
        {
            if (e.PinType == YesNoChoice.First)
            {
                this.existingPinLayout.Error = e.Success ? null : e.Message;
                // Here the layout is passed to SetFieldValidationState with visible forced to
                // true, while OnFieldValidated passes the edit text instead.
                this.SetFieldValidationState(e.Success, true, this.existingPinLayout);
                this.existingPinEditText.RequestFocus();
            }
            else
            {
                this.newPinLayout.Error = e.Success ? null : e.Message;
                this.SetFieldValidationState(e.Success, true, this.newPinLayout);
                this.newPinEditText.RequestFocus();
            }
        }

        /// <summary>
        /// The field type is compared with three resource strings; a type matching none of them
        /// leaves every field unchanged. isValid is only read here, never reassigned.
        /// </summary>
        protected override void OnFieldValidated(string fieldType, string message, bool visible, ref bool isValid)
        {
            if (fieldType == ResourceStrings.GetString(20449))
            {
                this.existingPinLayout.Error = isValid ? null : message;
                this.SetFieldValidationState(isValid, visible, existingPinEditText);
            }
            else if (fieldType == ResourceStrings.GetString(20461))
            {
                this.newPinLayout.Error = isValid ? null : message;
                this.SetFieldValidationState(isValid, visible, newPinEditText);
            }
            else if (fieldType == ResourceStrings.GetString(20468))
            {
                this.confirmNewPinLayout.Error = isValid ? null : message;
                this.SetFieldValidationState(isValid, visible, confirmNewPinEditText);
            }
        }

        /// <summary>
        /// Two-way bindings keep the view model PIN properties and the edit-text contents in step
        /// in both directions.
        /// </summary>
        protected override void AttachBindings()
        {
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ExistingPin, () => this.existingPinEditText.Text, BindingMode.TwoWay, null, null));
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.NewPin, () => this.newPinEditText.Text, BindingMode.TwoWay, null, null));
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ConfirmNewPin, () => this.confirmNewPinEditText.Text, BindingMode.TwoWay, null, null));
        }

        public string GetTitle()
        {
            return this.GetString(Resource.String.settings_change_pin);
        }
    }
}
