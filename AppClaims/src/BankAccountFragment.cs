/*
 * Runs an Android screen where the user enters a bank account's name, BSB and number, and shows
 * the bank name. The three text fields stay in two-way sync with the view model. OnCreateView
 * looks up the views and AttachBindings binds them. OnActivityCreated hooks the view model's
 * BankDetailsChanged event before asking it to load. Validation results come back through
 * OnFieldValidated, which turns each field name into an error on its input layout. The
 * editor-action handler is attached in OnResume and detached in OnPause, and the view references
 * are dropped when the view is destroyed or released.
 */
namespace App.Claims;

using System;

using Android.Runtime;
using Android.OS;
using Android.Views;
using Android.Widget;

using Google.Android.Material.TextField;

/// <summary>
/// The ViewModel property, AddBinding and the overridden hooks come from the generic base, which is
/// typed to BankAccountViewModel2.
/// </summary>
public class BankAccountFragment : ViewModelFragment3<BankAccountViewModel2>
{
    private TextInputEditText accountNameEditText;
    private TextInputEditText bsbEditText;
    private TextInputEditText accountNumberEditText;
    private TextInputLayout accountNameInputLayout;
    private TextInputLayout bsbInputLayout;
    private TextInputLayout accountNumberInputLayout;

    private TextView bankNameTextView;
    private TextView bankNameTitleTextView;

    public BankAccountFragment() : base()
    {
        // Empty constructor.
    }

    public BankAccountFragment(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        // Constructor for Xamarin Android.
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // With a null root the layout is not attached to container here; the returned view is what
        // the fragment shows.
        var view = inflater.Inflate(Resource.Layout.fragment_bank_account, null);
        accountNameEditText = view.FindViewById<TextInputEditText>(Resource.Id.account_name_edit_text);
        bsbEditText = view.FindViewById<TextInputEditText>(Resource.Id.bsb_edit_text);
        accountNumberEditText = view.FindViewById<TextInputEditText>(Resource.Id.account_number_edit_text);
        accountNameInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.account_name_input_layout);
        bsbInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.bsb_input_layout);
        bankNameTextView = view.FindViewById<TextView>(Resource.Id.bank_name_text_view);
        accountNumberInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.account_number_input_layout);
        bankNameTitleTextView = view.FindViewById<TextView>(Resource.Id.bank_name_title);
        return view;
    }

    public override void OnResume()
    {
        base.OnResume();
        // Pairing this with the removal in OnPause keeps one handler attached while visible, so
        // repeated resume and pause cycles don't stack handlers.
        accountNameEditText.EditorAction += OnAccountNameEditorAction;
    }

    public override void OnPause()
    {
        base.OnPause();
        accountNameEditText.EditorAction -= OnAccountNameEditorAction;
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();

        if (accountNameEditText is object)
        {
            // Removing a handler that is not attached does nothing, so this is harmless if OnPause
            // already detached it.
            accountNameEditText.EditorAction -= OnAccountNameEditorAction;
            accountNameEditText.Dispose();
            accountNameEditText = null;
        }
        if (bsbEditText is object)
        {
            bsbEditText.Dispose();
            bsbEditText = null;
        }
        if (accountNumberEditText is object)
        {
            accountNumberEditText.Dispose();
            accountNumberEditText = null;
        }
        if (accountNameInputLayout is object)
        {
            accountNameInputLayout.Dispose();
            accountNameInputLayout = null;
        }
        if (bsbInputLayout is object)
        {
            bsbInputLayout.Dispose();
            bsbInputLayout = null;
        }
        if (accountNumberInputLayout is object)
        {
            accountNumberInputLayout.Dispose();
            accountNumberInputLayout = null;
        }
        if (bankNameTextView is object)
        {
            bankNameTextView.Dispose();
            bankNameTextView = null;
        }
        if (bankNameTitleTextView is object)
        {
            bankNameTitleTextView.Dispose();
            bankNameTitleTextView = null;
        }
    }

    public override void OnDestroy()
    {
        // Undoes the subscription made in OnActivityCreated, so the view model stops calling into
        // this fragment once it is destroyed.
        if (ViewModel is object)
        {
            ViewModel.BankDetailsChanged -= OnViewModelFieldValidated;
        }
        base.OnDestroy();
    }

    protected override void AttachBindings()
    {
        // Two-way, so typing updates the view model and view-model changes rewrite the field.
        this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => ViewModel.AccountName, () => accountNameEditText.Text, BindingMode.TwoWay, null, null));
        this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => ViewModel.AccountBsb, () => bsbEditText.Text, BindingMode.TwoWay, null, null));
        this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => ViewModel.AccountNumber, () => accountNumberEditText.Text, BindingMode.TwoWay, null, null));
        // One-way because the bank name is only displayed, never edited.
        this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => ViewModel.BankName, () => bankNameTextView.Text, BindingMode.OneWay, null, null));
    }

    public override void OnActivityCreated(Bundle savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);
        // Removing before adding keeps a single subscription if this runs more than once against
        // the same view model; otherwise each event would reach the handler twice.
        ViewModel.BankDetailsChanged -= OnViewModelFieldValidated;
        ViewModel.BankDetailsChanged += OnViewModelFieldValidated;

        // Subscribing first means any BankDetailsChanged raised while loading reaches the handler.
        ViewModel.LoadFromClaimFlow();
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();

        // Unlike ReleaseAndroidReferences these are only nulled, not disposed. A null
        // accountNameEditText is what OnFieldValidated reads as "no view".
        accountNameEditText = null;
        bsbEditText = null;
        accountNumberEditText = null;
        accountNameInputLayout = null;
        bsbInputLayout = null;
        accountNumberInputLayout = null;

        bankNameTitleTextView = null;
        bankNameTextView = null;
    }

    protected override void OnFieldValidated(string fieldName, string errorMessage, bool fieldsValid, ref bool valid)
    {
        // All view fields are set and cleared together, so this one check stands for all of them
        // when validation arrives without a view.
        if (accountNameEditText == null)
        {
            return;
        }

        switch (fieldName)
        {
            // Field names are compared with resource strings fetched on each call. The first match
            // wins, and an unmatched name changes nothing.
            case string n when n == ResourceStrings.GetString(25270):
                // An invalid result shows errorMessage, and a valid one clears the error by
                // setting null.
                accountNameInputLayout.Error = !valid ? errorMessage : null;
                TryUpdateEditTextErrorState(valid, fieldsValid, accountNameEditText);
                break;
            case string n when n == ResourceStrings.GetString(25282):
                bsbInputLayout.Error = !valid ? errorMessage : null;
                TryUpdateEditTextErrorState(valid, fieldsValid, bsbEditText);
                break;
            case string n when n == ResourceStrings.GetString(25289):
                accountNumberInputLayout.Error = !valid ? errorMessage : null;
                TryUpdateEditTextErrorState(valid, fieldsValid, accountNumberEditText);
                break;
            case string n when n == ResourceStrings.GetString(25307):
                // This case shares the BSB layout but writes only when it shows no error. So a
                // message already set by the BSB case stays, and a valid result here does not
                // clear it.
                if (bsbInputLayout.Error is null)
                {
                    bsbInputLayout.Error = !valid ? errorMessage : null;
                }
                TryUpdateEditTextErrorState(valid, fieldsValid, bsbEditText);
                break;
        }
    }

    private void OnViewModelFieldValidated(object sender, FieldValidatedEventArgs e)
    {
        // Step 0 starts the icon animation on the BSB field; every other step hides it.
        if (e.SelectedStep == 0)
        {
            DatePickerBinding.StartIconAnimation(bsbEditText, Activity);
        }
        else
        {
            DatePickerBinding.HideIconTransition(bsbEditText, Activity);
        }
    }

    private void OnAccountNameEditorAction(object sender, TextView.EditorActionEventArgs e)
    {
        // Only the Next action moves focus on to the BSB field; other actions are ignored.
        if (e.ActionId == Android.Views.InputMethods.ImeAction.Next)
        {
            bsbEditText.RequestFocus();
        }
    }
}
