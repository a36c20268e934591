/*
 * Shows a dialog for editing the primary email of a shared ContactSettingsViewModel, and shows or
 * hides an alternate-email row as that view model's alternate email changes. OnViewCreated looks
 * up the views and captures the starting primary email, which cancelling or the alternate-email
 * button writes back. OnResume attaches the click handlers and the validation subscription, and
 * OnPause removes them, so they are live only while the dialog is resumed. Cancel, dismiss and
 * Close each raise Dismissed to weak subscribers. isDismissed keeps a late alternate-email refresh
 * from touching the views once the dialog has been dismissed.
 */
using Android.OS;
using Android.Views;
using Google.Android.Material.TextField;
using System;
using WeakEvent;

namespace App.Claims
{
    public class EmailDialogFragment : BaseDialogFragment<ContactSettingsViewModel>
    {
        public const string EmailDialogTag = "email.dialog";
        private TextInputLayout emailInputLayout;
        private TextInputEditText emailEditText;
        private Android.Widget.RelativeLayout alternateEmailLayout;
        private Android.Widget.TextView alternateEmailTextView;
        private Android.Widget.TextView alternateEmailTitleTextView;
        private Android.Widget.Button addAlternateEmailButton;
        private Android.Widget.Button saveButton;
        private Android.Views.View separatorView;
        private Android.Widget.ImageButton deleteAlternateEmailButton;
        /// <summary>
        /// Primary email as it was when the view was created. It is compared with the edit box on
        /// save, and written back to the view model on cancel or when the alternate-email button is
        /// pressed.
        /// </summary>
        private string originalEmail;
        /// <summary>
        /// Set in OnDismiss. UpdateAlternateEmailView checks it because that method is posted to
        /// the UI thread and can run after the dialog is gone.
        /// </summary>
        private bool isDismissed = false;
        /// <summary>
        /// The Dismissed event only forwards add and remove to this source, which holds its
        /// subscribers weakly.
        /// </summary>
        private readonly WeakEventSource<System.EventArgs> dismissedSource =
            new WeakEventSource<System.EventArgs>();
        public EmailDialogFragment()
        {
        }
        public EmailDialogFragment(ContactSettingsViewModel viewModel) :
            base(viewModel)
        {
        }
        public EmailDialogFragment(System.IntPtr javaReference,
                           Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
        public event System.EventHandler<System.EventArgs> Dismissed
        {
            add => dismissedSource.Subscribe(value);
            remove => dismissedSource.Unsubscribe(value);
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(AndroidX.Fragment.App.DialogFragment.StyleNormal,
                   2132017493);
        }
        public override Android.Views.View OnCreateView(LayoutInflater inflater,
                                                     ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.EmailDialogFragment, container, false);
        }
        public override void OnViewCreated(Android.Views.View view,
                                         Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            emailEditText =
            view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.email_input);
            alternateEmailLayout = view.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.alternate_email_container);
            alternateEmailTextView =
            view.FindViewById<Android.Widget.TextView>(Resource.Id.alternate_email_text);
            alternateEmailTitleTextView =
            view.FindViewById<Android.Widget.TextView>(Resource.Id.alternate_remove_label);
            addAlternateEmailButton = view.FindViewById<Android.Widget.Button>(Resource.Id.email_cancel_button);
            saveButton = view.FindViewById<Android.Widget.Button>(Resource.Id.email_done_button);
            deleteAlternateEmailButton = view.FindViewById<Android.Widget.ImageButton>(Resource.Id.email_delete_alternate_button);
            separatorView = view.FindViewById<Android.Views.View>(Resource.Id.email_separator);
            emailInputLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.email_layout);
            // Read after the base call, so ViewModel must already be set. It is captured again
            // whenever the view is recreated.
            originalEmail = ViewModel.PrimaryEmail;
        }
        public override void OnResume()
        {
            base.OnResume();
            // Because handlers are added here and removed in OnPause, repeated pause and resume
            // cycles never attach a handler twice.
            addAlternateEmailButton.Click += OnAddAlternateEmailClick;
            saveButton.Click += OnSaveButtonClick;
            deleteAlternateEmailButton.Click += OnDeleteAlternateEmailClick;
            ViewModel.EmailFieldValidation +=
                OnEmailFieldValidation;
        }
        void OnEmailFieldValidation(object sender,
                         PromptEventArgs e)
        {
            // Only validation results whose title matches this string are handled. A failing
            // result (IsSelected false) shows its message under the input and moves focus there,
            // while a passing one clears the error.
            if (e.Title ==
                StringTable3.Get(8905))
            {
                emailInputLayout.Error = e.IsSelected ? null : e.Message;
                if (e.IsSelected is false)
                {
                    emailEditText.RequestFocus();
                }
            }
        }
        public override void OnPause()
        {
            addAlternateEmailButton.Click -= OnAddAlternateEmailClick;
            saveButton.Click -= OnSaveButtonClick;
            deleteAlternateEmailButton.Click -= OnDeleteAlternateEmailClick;
            ViewModel.EmailFieldValidation -= OnEmailFieldValidation;
            base.OnPause();
        }
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            var window = dialog.Window;
            // A dialog without a window is returned unchanged; otherwise the soft keyboard starts
            // hidden.
            if (window is null)
            {
                return dialog;
            }
            window.SetSoftInputMode(Android.Views.SoftInput.StateHidden);
            return dialog;
        }
        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            // Drops any unsaved edit by restoring the captured email before listeners hear that
            // the dialog is gone.
            ViewModel.PrimaryEmail = originalEmail;
            dismissedSource.Raise(this, System.EventArgs.Empty);
            base.OnCancel(dialog);
        }
        public override void OnDismiss(Android.Content.IDialogInterface dialog)
        {
            dismissedSource.Raise(this, System.EventArgs.Empty);
            // Set after Dismissed is raised, so any refresh still queued on the UI thread returns
            // early.
            isDismissed = true;
            base.OnDismiss(dialog);
        }
        protected override void ReleaseAndroidReferences()
        {
            // Each view wrapper is disposed and nulled before the base release. The
            // null-conditional calls let this run even if OnViewCreated never did.
            emailEditText?.Dispose();
            emailEditText = null;
            alternateEmailLayout?.Dispose();
            alternateEmailLayout = null;
            alternateEmailTextView?.Dispose();
            alternateEmailTextView = null;
            alternateEmailTitleTextView?.Dispose();
            alternateEmailTitleTextView = null;
            addAlternateEmailButton?.Dispose();
            addAlternateEmailButton = null;
            saveButton?.Dispose();
            saveButton = null;
            deleteAlternateEmailButton?.Dispose();
            deleteAlternateEmailButton = null;
            separatorView?.Dispose();
            separatorView = null;
            emailInputLayout?.Dispose();
            emailInputLayout = null;
            base.ReleaseAndroidReferences();
        }
        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Links the view model's primary email to the edit box text.
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this,
                                  () => ViewModel.PrimaryEmail, () => emailEditText.Text,
                                  ListStyle.Fourth, null, null));
            // This binding is used for its change callback, which refreshes the alternate-email
            // row.
            this.RegisterBinding(BindingFactory.SetBinding<RegisterEmailViewModel>(this,
                                  () => ViewModel.AlternateEmailViewModel,
                                  ListStyle.First, null, null).WhenSourceChanges(OnAlternateEmailViewModelChanged));
        }
        void OnAlternateEmailViewModelChanged()
        {
            // The refresh runs through the activity's UI thread; when Activity is null, nothing
            // runs.
            Activity?.RunOnUiThread(UpdateAlternateEmailView);
        }
        void OnAddAlternateEmailClick(object sender, System.EventArgs e)
        {
            // Discards any unsaved edit, records the alternate-email event and closes.
            ViewModel.PrimaryEmail = originalEmail;
            ViewModel.LogAlternateEmailEvent();
            Close();
        }
        void OnSaveButtonClick(object sender, System.EventArgs e)
        {
            if (originalEmail != emailEditText.Text)
            {
                ViewModel.PrimaryEmail = emailEditText.Text;
                if (ViewModel.PrimaryEmailViewModel is not null)
                {
                    ViewModel.PrimaryEmailViewModel.SaveCommand.
                                                   Execute(new Action(Close));
                    return;
                }
                Close();
                return;
            }

            Close();
        }
        void Close()
        {
            // Listeners are told before Dismiss runs.
            dismissedSource.Raise(this, System.EventArgs.Empty);
            Dismiss();
        }
        void OnDeleteAlternateEmailClick(object sender, System.EventArgs e)
        {
            // Deletion is handed to the view model's command with no parameter; the row is
            // refreshed through the binding callback, not here.
            ViewModel.OnAlternateEmailDeleteDialogCommand.Execute(null);
        }
        void UpdateAlternateEmailView()
        {
            if (isDismissed)
            {
                return;
            }

            // The row, its title and the separator show only when an alternate view model exists
            // and its address is non-empty. A null view model, or a null or empty address, hides
            // all three.
            if (ViewModel.AlternateEmailViewModel is not null)
            {
                if (string.IsNullOrEmpty(ViewModel.AlternateEmailViewModel
                                              .EmailAddress) is false)
                {
                    alternateEmailLayout.Visibility = Android.Views.ViewStates.Visible;
                    alternateEmailTitleTextView.Visibility = Android.Views.ViewStates.Visible;
                    separatorView.Visibility = Android.Views.ViewStates.Visible;
                    alternateEmailTextView.Text = ViewModel.AlternateEmailViewModel.EmailAddress;
                    return;
                }
            }
            alternateEmailLayout.Visibility = Android.Views.ViewStates.Gone;
            alternateEmailTitleTextView.Visibility = Android.Views.ViewStates.Gone;
            separatorView.Visibility = Android.Views.ViewStates.Gone;
        }
    }
}
