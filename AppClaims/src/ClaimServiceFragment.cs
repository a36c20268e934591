/*
 * Runs the first step of a claim wizard: it shows the chosen claim service, that service's HTML
 * description and a criteria checkbox, and runs the view model's start-claim command on Next. On
 * activity creation it takes a member id from saved state, or else from a parameter attached to
 * the activity intent, and passes it to the view model. It then restores the current service from
 * JSON that OnSaveInstanceState wrote, and OnSaveInstanceState writes both values back. Each
 * OnResume inflates a new toolbar header, binds the service name into it and subscribes click and
 * URL handlers. OnPause undoes those subscriptions and the title binding.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using Google.Android.Material.AppBar;
using Newtonsoft.Json;

namespace App.Claims;

public class ClaimServiceFragment : FormStepFragment<StartClaimViewModel>, IToolbarTitled
{
    /// <summary>
    /// Bundle key for the member id; it is written only when an id is held.
    /// </summary>
    private const string ServiceMemberIdKey = "preselected.member.id";
    /// <summary>
    /// Bundle key for the current service, which is stored as JSON.
    /// </summary>
    private const string ViewModelKey = "startClaim.currentService";
    /// <summary>
    /// Lazy, so the container is first resolved when OnActivityCreated reads the store; every
    /// constructor builds this the same way.
    /// </summary>
    private readonly Lazy<IParameterStore> parameterStore;
    private string? toolbarTitle;
    private StartClaimViewModel? viewModel;
    private long? serviceMemberId;
    private CheckBox? termsCheckBox;
    private TextView? serviceTitle;
    private TextView? claimCriteriaError;
    private TextView? claimDesciption;
    private DynamicSizedWebView? serviceDescriptionHtml;
    private Binding3<ClaimForm, string>? serviceTitleBinding;

    public ClaimServiceFragment()
    {
        this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
    }

    public ClaimServiceFragment(ClaimForm service)
    {
        this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        // Reading ViewModel resolves and caches the view model here, so the service lands on the
        // instance the bindings will use later.
        this.SetCurrentService(service);
    }

    /// <summary>
    /// Runtime constructor for wrapping an existing Java peer; the base class receives the handle
    /// and ownership.
    /// </summary>
    public ClaimServiceFragment(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
        this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
    }

    /// <summary>
    /// Cached after the first read; Context must be non-null, so read this only while the fragment
    /// is attached.
    /// </summary>
    public string ToolbarTitle => this.toolbarTitle ??= this.Context.GetString(Resource.String.offers_claimsandinsurance);

    protected override StartClaimViewModel ViewModel
    {
        // Resolved once from the locator and kept for the life of this fragment object.
        get { return this.viewModel ??= ViewModelLocator.Instance.Resolve<StartClaimViewModel>(); }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        this.ScreenName = StringTable2.Text031;
        // The null root means the layout root's XML layout parameters are not resolved against a
        // parent here.
        return inflater.Inflate(Resource.Layout.fragment_start_claim, null);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        this.termsCheckBox = view.FindViewById<CheckBox>(Resource.Id.termsCheckBox);
        this.claimCriteriaError = view.FindViewById<TextView>(Resource.Id.claimCriteriaError);
        this.claimDesciption = view.FindViewById<TextView>(Resource.Id.claimDescription);
        this.serviceDescriptionHtml = view.FindViewById<DynamicSizedWebView>(Resource.Id.serviceDescriptionHtmlTextView);
        // Looked up in the activity, not in this view; UpdateTooltipPositions later replaces it
        // with the header's own title view.
        this.serviceTitle = this.Activity.FindViewById<TextView>(Resource.Id.serviceTitle);
    }

    public override void OnActivityCreated(Bundle? savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);

        // Saved state wins over the intent, so a recreated fragment does not read the parameter
        // store again.
        if (savedInstanceState is not null && savedInstanceState.ContainsKey(ServiceMemberIdKey))
        {
            // Recreating fragment, get the member id stored in the saved state.
            this.serviceMemberId = savedInstanceState.GetLong(ServiceMemberIdKey, 0);
        }
        else
        {
            // Creating a new instance, look for a server member id that was passed in.
            this.serviceMemberId = this.parameterStore.Value.GetAndRemoveParameter<long?>(this.Activity.Intent);
        }

        // If we have a member id from either source, set it on the view model.
        if (this.serviceMemberId.HasValue)
        {
            // With no id from either source, the view model's existing selection is left
            // unchanged.
            this.ViewModel.SelectedMemberId = this.serviceMemberId;
        }

        if (this.Activity is IWizardHost actvity)
        {
            // The saved claim is restored only when the host is not waiting for a callback or
            // result; the returned task is not awaited, so the steps below run without waiting for
            // it.
            if (!actvity.WaitingForCallbackOrResult)
            {
                this.ViewModel.RestoreSavedClaimAsync();
            }
        }

        if (savedInstanceState is not null)
        {
            // Runs after the member id is applied and can overwrite any CurrentService set
            // earlier.
            this.RestoreInstanceState(savedInstanceState);
        }
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        base.OnSaveInstanceState(outState);

        // Save the current service as serialised json in the outState bundle
        outState.PutString(ViewModelKey, JsonConvert.SerializeObject(this.ViewModel.CurrentService));

        if (this.serviceMemberId.HasValue)
        {
            // Save the member id passed in as a parameter. This needs to be put onto
            // the NavigationService from OnActivityCreated, it can't be passed as
            // an argument to the fragment.
            outState.PutLong(ServiceMemberIdKey, this.serviceMemberId.Value);
        }
    }

    public override void OnResume()
    {
        base.OnResume();
        this.UpdateTooltipPositions();
        // The header title only exists once UpdateTooltipPositions has run, so it must be called
        // first; if it returns early, the handler goes on the activity's title view instead.
        this.serviceTitle.Click += this.TermsLabelTextViewClick;
        this.claimDesciption.Click += this.ClickableTextListener_Click;
        this.serviceDescriptionHtml.UrlTapped += this.OnServiceDescriptionHtmlUrlTapped;
    }

    public override void OnPause()
    {
        this.claimDesciption.Click -= this.ClickableTextListener_Click;
        this.serviceTitle.Click -= this.TermsLabelTextViewClick;
        this.serviceDescriptionHtml.UrlTapped -= this.OnServiceDescriptionHtmlUrlTapped;
        // UpdateTooltipPositions makes a new title binding on every resume, so the old one is
        // detached here to avoid stacking bindings.
        this.DetachServiceTitleBinding();
        base.OnPause();
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();
        // The fragment can outlive its view, so the view references are dropped here.
        this.serviceTitle = null;
        this.serviceDescriptionHtml = null;
        this.termsCheckBox = null;
        this.claimDesciption = null;
        this.claimCriteriaError = null;
    }

    public override void OnNextPressed()
    {
        this.HideKeyboard();
        this.ViewModel.StartClaimCommand.Execute(null);
    }

    private void OnServiceDescriptionHtmlUrlTapped(object sender, string url)
    {
        this.ViewModel.DescriptionUrlOpenedCommand.Execute(url);
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();

        // Any change of service hides the criteria error through ClearErrors.
        this.RegisterBinding(
            this.SetBinding(() => this.ViewModel.CurrentService, ListStyle.First)
                .WhenSourceChanges(this.ClearErrors));

        this.RegisterBinding(
            this.SetBinding(() => this.ViewModel.CurrentServiceDescriptionHtml, () => this.serviceDescriptionHtml.HtmlContent, ListStyle.Third));

        // Two-way binding: a null IsClaimingCriteriaMet shows as unchecked, and the checkbox state
        // is written back unchanged.
        this.RegisterBinding(
            this.SetBinding(() => this.ViewModel.IsClaimingCriteriaMet, () => this.termsCheckBox.Checked, ListStyle.Fourth)
                .ConvertTo(isChecked => isChecked.GetValueOrDefault())
                .ConvertBack(isChecked => isChecked));

        // The checkbox and the description are visible only when a service is set and it has
        // criteria; see PerformServiceCriteriaWatcherConvert.
        this.RegisterBinding(
           this.SetBinding(() => this.ViewModel.CurrentService, () => this.termsCheckBox.Visibility, ListStyle.Third).ConvertTo(
               this.PerformServiceCriteriaWatcherConvert));

        this.RegisterBinding(
            this.SetBinding(() => this.ViewModel.CurrentService, () => this.claimDesciption.Visibility, ListStyle.Third).ConvertTo(
                this.PerformServiceCriteriaWatcherConvert));

        // Keeps the footer text in step with the view model's NextText.
        this.RegisterBinding(
            this.BindPropertyPair(
                () => this.ViewModel.NextText,
                () => this.FooterText,
                ListStyle.First));
    }

    protected override void SetNextPrevButtonState(IWizardHost host)
    {
        base.SetNextPrevButtonState(host);

        var previousButton = host.PreviousButton;
        if (previousButton != null)
        {
            // Invisible rather than Gone, so the button still takes up its space in the layout.
            previousButton.Visibility = ViewStates.Invisible;
        }

        var nextButton = host.NextButton;
        if (nextButton != null)
        {
            nextButton.Visibility = ViewStates.Visible;
            nextButton.Text = this.GetString(Resource.String.claims_start_claim);
        }
    }

    // Release as many Android resources as possible.
    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();
        // Null-conditional calls, because OnDestroyView may already have cleared these fields.
        this.serviceTitle?.Dispose();
        this.serviceTitle = null;
        this.serviceDescriptionHtml?.Dispose();
        this.serviceDescriptionHtml = null;
        this.termsCheckBox?.Dispose();
        this.termsCheckBox = null;
        this.claimDesciption?.Dispose();
        this.claimDesciption = null;
        this.claimCriteriaError?.Dispose();
        this.claimCriteriaError = null;
    }

    private ViewStates PerformServiceCriteriaWatcherConvert(ClaimForm currentService)
    {
        // Example: a null service gives Gone, a service whose HasCriteria is false gives Gone, and
        // one whose HasCriteria is true gives Visible.
        return (currentService == null || currentService.HasCriteria == false) ? ViewStates.Gone : ViewStates.Visible;
    }

    protected override void OnFieldValidated(
        string propertyName,
        string message,
        bool hasPropertyError,
        ref bool overrideMetadata)
    {
        if (propertyName == nameof(this.ViewModel.IsClaimingCriteriaMet))
        {
            // When overrideMetadata is true the error stays Invisible; otherwise it is shown, and
            // ScrollWhenLaidOut receives the error view and both flags.
            this.claimCriteriaError.Visibility = overrideMetadata ? ViewStates.Invisible : ViewStates.Visible;
            this.ScrollWhenLaidOut(overrideMetadata, hasPropertyError, this.claimCriteriaError);
        }
    }

    private void BindToolbarTitle()
    {
        var currentServiceBinding = this.SetBinding(() => this.ViewModel.CurrentService, () => this.serviceTitle.Text, ListStyle.Third);
        // The name is copied into the header title, and a null service shows empty text.
        this.serviceTitleBinding = currentServiceBinding.ConvertTo(currentService => currentService?.Name ?? string.Empty);
    }

    private void DetachServiceTitleBinding()
    {
        // Safe to call twice; a second call finds null and returns.
        if (this.serviceTitleBinding == null)
        {
            return;
        }

        this.serviceTitleBinding.Detach();
        this.serviceTitleBinding = null;
    }

    private void SetCurrentService(ClaimForm service)
    {
        this.ViewModel.CurrentService = service;
    }

    private void RestoreInstanceState(Bundle? savedInstanceState)
    {
        if (savedInstanceState is null)
        {
            return;
        }

        try
        {
            // A missing or empty string skips deserialising, and any exception is swallowed, so
            // the view model keeps whatever service it already had.
            var json = savedInstanceState.GetString(ViewModelKey);
            if (!string.IsNullOrEmpty(json))
            {
                this.ViewModel.CurrentService = JsonConvert.DeserializeObject<ClaimForm>(json);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Show the service picker to the user
    /// </summary>
    private void TermsLabelTextViewClick(object sender, EventArgs e)
    {
        // An earlier dialog with the same tag is removed in the same transaction, so only one
        // picker is shown at a time.
        var chatFragment = this.Activity.SupportFragmentManager.BeginTransaction();
        var prev = this.Activity.SupportFragmentManager.FindFragmentByTag("Dialog_Fragment");

        if (prev != null)
        {
            chatFragment.Remove(prev);
        }

        // Adding to the back stack lets the back button close the picker.
        chatFragment.AddToBackStack(null);
        var dialogFrag = new ServicePickerDialog(this.ViewModel);
        // OnDialogFragDismissed removes this subscription when the dialog closes.
        dialogFrag.DialogCloseEvent += this.OnDialogFragDismissed;

        dialogFrag.Show(chatFragment, "Dialog_Fragment");
    }

    private void OnDialogFragDismissed(object sender, EventArgs e)
    {
        if (sender is ServicePickerDialog dialogFragment)
        {
            dialogFragment.DialogCloseEvent -= this.OnDialogFragDismissed;
        }
    }

    private void ClickableTextListener_Click(object sender, EventArgs e)
    {
        // Tapping the description toggles the checkbox, and the two-way binding passes the new
        // value to IsClaimingCriteriaMet.
        this.termsCheckBox.Checked = !this.termsCheckBox.Checked;
    }

    private void UpdateTooltipPositions()
    {
        var mergeContainer = this.Activity.FindViewById<FrameLayout>(Resource.Id.merge_container);
        var appBarLayout = this.Activity.FindViewById<AppBarLayout>(Resource.Id.main_app_bar_layout);

        // If either container is missing, no header is added and no title binding is made.
        if (mergeContainer == null || appBarLayout == null)
        {
            return;
        }

        // Inflated without attaching; the view is added by hand after the container has been
        // emptied.
        Android.Views.View customView = LayoutInflater.From(this.Context).Inflate(Resource.Layout.StartClaimToolbarHeader, mergeContainer, false);
        
        this.serviceTitle = customView != null ? customView.FindViewById<TextView>(Resource.Id.serviceTitle) : null;
        
        this.BindToolbarTitle();

        mergeContainer.RemoveAllViews();
        mergeContainer.AddView(customView);
        // Expands the app bar at once, without animation, so the new header is in view.
        appBarLayout.SetExpanded(true, false);

        // Reset the scroll flags to none to keep the toolbar title visible during scrolling.
        var toolbarLayout = this.Activity.FindViewById<CollapsingToolbarLayout>(Resource.Id.app_bar_scroll_container_toolbar);
        if (toolbarLayout?.LayoutParameters is AppBarLayout.LayoutParams layoutParams)
        {
            // Only applied when the collapsing toolbar's layout parameters are AppBarLayout
            // parameters.
            layoutParams.ScrollFlags = AppBarLayout.LayoutParams.ScrollFlagNoScroll;
        }
    }

    private void ClearErrors()
    {
        // Gone rather than Invisible, so the error frees its space until a validation shows it
        // again.
        this.claimCriteriaError.Visibility = ViewStates.Gone;
    }
}
