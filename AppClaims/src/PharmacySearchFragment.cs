/*
 * Shows a pharmacy provider search form with postcode and name inputs, bound two-way to the search
 * method held by a ProviderViewModel. The view model comes from the constructor or, if still
 * absent when the activity is created, from the app container. OnCreateView fills the four widget
 * fields that the bindings and validation handling rely on. OnResume subscribes to the search
 * method's FieldValidated event and OnPause unsubscribes, and each event is routed into
 * OnFieldValidated, which sets or clears the error on the matching input layout. The postcode and
 * pharmacy name are written to the instance state bundle and restored from a saved bundle in
 * OnActivityCreated.
 */
using Google.Android.Material.TextField;

namespace App.Claims;

/// <summary>
/// Fragment for searching a pharmacy provider by postcode and name.
/// </summary>
internal class PharmacySearchFragment : ViewModelFragment3<ProviderViewModel>
{
    private const string PostcodeKey = "provider.postcode";
    private const string PharmacyKey = "provider.pharmacy";

    /// <summary>
    /// Set by the view-model constructor or resolved in OnActivityCreated; the parameterless and
    /// JNI constructors leave it null until then.
    /// </summary>
    private ProviderViewModel viewModel;
    /// <summary>
    /// Filled by OnCreateView and disposed and nulled by ReleaseAndroidReferences; the bindings and
    /// OnFieldValidated read these four fields.
    /// </summary>
    private TextInputEditText postcodeEditText;
    private TextInputEditText nameEditText;
    private TextInputLayout postcodeLayout;
    private TextInputLayout nameLayout;

    /// <summary>
    /// Initializes a new instance of the <see cref="PharmacySearchFragment"/> class.
    /// </summary>
    public PharmacySearchFragment()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PharmacySearchFragment"/> class.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    public PharmacySearchFragment(ProviderViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PharmacySearchFragment"/> class.
    /// </summary>
    /// <param name="javaReference">The Java reference.</param>
    /// <param name="transfer">The handle ownership.</param>
    public PharmacySearchFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
     : base(javaReference, transfer)
    {
    }

    /// <inheritdoc/>
    protected override ProviderViewModel ViewModel => this.viewModel;

    /// <inheritdoc/>
    public override void OnSaveInstanceState(Android.OS.Bundle outState)
    {
        base.OnSaveInstanceState(outState);

        // The postcode and pharmacy name are stored as strings under resource-string keys so they
        // survive fragment recreation.
        outState.PutString(ResourceStrings.GetString(27655), this.ViewModel.PostCode);
        outState.PutString(ResourceStrings.GetString(25587), this.ViewModel.ProviderPharmacy);
    }

    /// <inheritdoc/>
    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
        var view = inflater.Inflate(Bravavel.Mobile.MyBravavel.Droid.Resource.Layout.fragment_pharmacy_provider_search, container, false);

        // The null-conditional lookups leave each field null if inflation returned null.
        this.postcodeLayout = view?.FindViewById<TextInputLayout>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.textinputlayout_pharmacy_provider_search_postcode);

        this.nameLayout = view?.FindViewById<TextInputLayout>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.textinputlayout_pharmacy_provider_search_name);

        this.postcodeEditText = view?.FindViewById<TextInputEditText>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.textinputedittext_pharmacy_provider_search_postcode);

        this.nameEditText = view?.FindViewById<TextInputEditText>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.textinputedittext_pharmacy_provider_search_name);

        return view;
    }

    /// <inheritdoc/>
    public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);

        // A fragment built through the parameterless or JNI constructor arrives here without a
        // view model, so one is resolved from the app container with the default scope before
        // anything uses it.
        if (this.ViewModel == null)
        {
            this.viewModel = AppContainer.Current.Resolve<ProviderViewModel>(ScopeProvider.Default);
        }

        this.ScreenTitle = this.GetString(Bravavel.Mobile.MyBravavel.Droid.Resource.String.AddClaimToolbarTitle);

        // A non-null bundle means the fragment is being recreated; the saved strings are pushed
        // back into the view model, and a missing key yields null.
        if (savedInstanceState is not null)
        {
            string pharmacy = savedInstanceState.GetString(ResourceStrings.GetString(27713));
            string postCode = savedInstanceState.GetString(ResourceStrings.GetString(27750));

            this.ViewModel.PostCode = postCode;
            this.ViewModel.ProviderPharmacy = pharmacy;
        }
    }

    /// <inheritdoc/>
    public override void OnResume()
    {
        base.OnResume();
        this.View.RequestLayout();
        // Subscribing here and unsubscribing in OnPause keeps one handler attached while the
        // fragment is visible, so repeated resume and pause cycles don't stack handlers.
        this.ViewModel.PharmacyProviderSearchMethod.FieldValidated += this.OnPharmacyFieldValidated;
    }

    /// <inheritdoc/>
    public override void OnPause()
    {
        // Removed before base.OnPause so no validation callback reaches the fragment once it has
        // paused.
        this.ViewModel.PharmacyProviderSearchMethod.FieldValidated -= this.OnPharmacyFieldValidated;
        base.OnPause();
    }

    /// <inheritdoc/>
    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();

        // Each widget is disposed and then nulled; the null checks make a second release a no-op,
        // and the nulls make OnFieldValidated return early afterwards.
        if (this.postcodeEditText is not null)
        {
            this.postcodeEditText.Dispose();
            this.postcodeEditText = null;
        }

        if (this.nameEditText is not null)
        {
            this.nameEditText.Dispose();
            this.nameEditText = null;
        }

        if (this.nameLayout is not null)
        {
            this.nameLayout.Dispose();
            this.nameLayout = null;
        }

        if (this.postcodeLayout is not null)
        {
            this.postcodeLayout.Dispose();
            this.postcodeLayout = null;
        }
    }

    /// <inheritdoc/>
    protected override void AttachBindings()
    {
        base.AttachBindings();

        // Two-way bindings keep each edit text and the search method's postcode or pharmacy name
        // in step in both directions.
        this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.PharmacyProviderSearchMethod.PostCode, () => this.postcodeEditText.Text, BindingMode.TwoWay));
        this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.PharmacyProviderSearchMethod.ProviderPharmacy, () => this.nameEditText.Text, BindingMode.TwoWay));
    }

    /// <inheritdoc/>
    protected override void OnFieldValidated(string fieldName, string errorMessage, bool showError, ref bool isValid)
    {
        // Validation can arrive before the view exists or after release, when the layouts are
        // null, and is then ignored.
        if (this.postcodeLayout == null || this.nameLayout == null)
        {
            return;
        }

        // The field name picks the input: a match on the first resource string updates the
        // postcode layout, a match on the second updates the name layout, and any other name is
        // dropped. A null error clears the message, so a valid result removes an earlier error.
        if (fieldName == ResourceStrings.GetString(27764))
        {
            this.postcodeLayout.Error = isValid ? null : errorMessage;
            this.UpdateFieldState(isValid, showError, this.postcodeEditText);
            return;
        }

        if (fieldName != ResourceStrings.GetString(27773))
        {
            return;
        }

        this.nameLayout.Error = isValid ? null : errorMessage;
        this.UpdateFieldState(isValid, showError, this.nameEditText);
    }

    private void OnPharmacyFieldValidated(object sender, EmailValidationEventArgs e)
    {
        // The event's IsSelected, Title, Message and IsCancelable are passed as the validity,
        // field name, error message and show-error flag; the local copy is needed because
        // OnFieldValidated takes the validity by ref.
        bool isValid = e.IsSelected;
        this.OnFieldValidated(e.Title, e.Message, e.IsCancelable, ref isValid);
    }
}
